/*
 * Backs a form that records one shift for several employees at once: an activity, a location,
 * start, finish and lunch times, and rows of employee ids. Each text setter parses its input into
 * a nullable value and recomputes the derived hours or finish time. It then calls raise, which
 * refreshes bindings and re-checks CanSave. Per-row subscriptions resolve names from the array
 * given to Load and keep spare blank rows. Saving sends one submit command for all matched
 * employees and then resets the rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Prism.Commands;
using System.Windows.Data;
using Yummy.Types;
using System.Windows;
using System.Threading.Tasks;
using Yummy.Work;
using Yummy.Employees;
using Yummy.List;
using Yummy.Work.Timesheet;

namespace ZensaRix.Work.Timesheet {

    public class FunctionBatchViewModel : BindableBase, IDisposable {
        private readonly FarmAppSettings appSettings;
        private readonly IMessageStream messageStream;
        private bool isDisposed = false;
        /// <summary>
        /// Saved fires after each successful send and Loaded after the list overload of Load;
        /// Dispose completes and disposes both.
        /// </summary>
        private Subject<bool> savedSubject = new Subject<bool>();
        private Subject<bool> loadedSubject = new Subject<bool>();

        /// <summary>
        /// Holds one subscription per row added by addWorkLine; clearWorkItems disposes them along
        /// with the rows.
        /// </summary>
        public List<IDisposable> workItemSubscriptions;

        /// <summary>
        /// This constructor adds one sample row and a message, and creates neither the activity and
        /// location views, the cancel command nor the message stream.
        /// </summary>
        public FunctionBatchViewModel() {
            SaveWorkCommand = new DelegateCommand(ExecuteSave, CanSave);
            WorkItems = new ObservableCollection<HourlyWorkItemVM>();
            WorkItems.Add(new HourlyWorkItemVM { EmployeeId = 4444, EmployeeName = "Ooee" });

            workItemSubscriptions = new List<IDisposable>();
            setDefaults(DateTime.Today);

            message = "Error: An error occured while sending the request." +
                " If you want to send the request properly, you should get serious about it.";
        }

        public FunctionBatchViewModel(IMessageStream stream, FarmAppSettings appSettings) {
            this.messageStream = stream;
            this.appSettings = appSettings;

            CancelCommand = new DelegateCommand(ExecuteCancel);
            // The save command must exist before setDefaults and raise run, because raise calls
            // RaiseCanExecuteChanged on it, and CanSave reads the views created next.
            SaveWorkCommand = new DelegateCommand(ExecuteSave, CanSave);

            WorkItems = new ObservableCollection<HourlyWorkItemVM>();

            this.activities = new ObservableCollection<TimesheetActivity>();
            Activities = new ListCollectionView(this.activities);
            Activities.CurrentChanged += Activities_CurrentChanged;

            this.locations = new ObservableCollection<Location>();
            Locations = new ListCollectionView(this.locations);
            // Location changes share the activity handler, since both only need bindings and
            // CanSave refreshed.
            Locations.CurrentChanged += Activities_CurrentChanged;

            workItemSubscriptions = new List<IDisposable>();

            // Starts with three blank rows and a 07:00 to 16:00 day on today's date.
            ExecuteCancel();
            setDefaults(DateTime.Today);
            raise();
        }

        private void Activities_CurrentChanged(object sender, EventArgs e) {
            raise();
        }

        public ObservableCollection<HourlyWorkItemVM> WorkItems { get; private set; }
        public ListCollectionView Activities { get; private set; }
        public ListCollectionView Locations { get; private set; }
        public ListCollectionView Jobs { get; private set; }



        public string StartText {
            get { return startText; }
            set {
                setStartText(value);
            }
        }

        public string FinishText {
            get { return finishText; }
            set {
                setFinishText(value);
            }
        }

        public string LunchText {
            get { return lunchText; }
            set {
                setLunchText(value);
            }
        }

        public string WorkHoursText {
            get { return workHoursText; }
            set {
                setWorkHoursText(value);
            }
        }
        private string startText,
                finishText,
                lunchText,
                workHoursText;
        private DateTime? startTime,
               finishTime;
        private float? lunchTime;
        private double? workHours;

        public string Message {
            get { return message; }
            set {
                message = value;
                RaisePropertyChanged("Message");
                RaisePropertyChanged("GotMessage");
            }
        }
        private string message;

        public bool GotMessage {
            get { return !string.IsNullOrEmpty(message); }
        }

        public bool IsSaving {
            get { return isSaving; }
            set {
                isSaving = value;
                RaisePropertyChanged("IsSaving");
            }
        }
        bool isSaving;

        public IObservable<bool> Saved {
            get { return savedSubject.AsObservable(); }
        }

        public IObservable<bool> Loaded {
            get { return loadedSubject.AsObservable(); }
        }

        public DelegateCommand SaveWorkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        private void ExecuteCancel() {
            clearWorkItems();
            addWorkLines(3);
        }

        /// <summary>
        /// Enabled only when not saving, with an activity and a location selected, all three times
        /// parsed and at least one row holding an id; whether ids are known employees is checked
        /// only in ExecuteSave.
        /// </summary>
        private bool CanSave() {
            if (IsSaving) {
                return false;
            }
            if ((Activities.CurrentItem as TimesheetActivity) == null) {
                return false;
            }
            if ((Locations.CurrentItem as Location) == null) {
                return false;
            }
            if (startTime == null) {
                return false;
            }
            if (finishTime == null) {
                return false;
            }
            if (lunchTime == null) {
                return false;
            }
            if (WorkItems.Where(a => a.EmployeeId != null).Count() == 0) {
                return false;
            }
            return true;
        }

        async private void ExecuteSave() {


            TimesheetActivity currentActivity = (Activities.CurrentItem as TimesheetActivity);
            if (currentActivity == null) {
                return;
            }

            Location location = (Locations.CurrentItem as Location);
            if (location == null) {
                return;
            }

            if (startTime == null) {
                return;
            }
            if (finishTime == null) {
                return;
            }
            if (lunchTime == null) {
                return;
            }
            if (WorkItems.Where(a => a.EmployeeId != null).Count() == 0) {
                return;
            }

            Message = "Saving...";
            // IsSaving disables the command, through raise, until the status display ends.
            IsSaving = true;
            raise();

            DateTime time = startTime.Value,
                fTime = finishTime.Value;
            // A DateTime whose Kind is not Utc gets the machine's local offset here.
            DateTimeOffset startTimeOffsest = new DateTimeOffset(time);
            DateTimeOffset finishTimeOffsest = new DateTimeOffset(fTime);

            List<int> employeeIds = new List<int>();

            // The query is deferred and re-evaluated each time it is enumerated; after the loop
            // below it yields the rows left in WorkItems.
            var good = WorkItems.Where(a => a.EmployeeId != null)
                .Where(b => employees.Any(e => e.EmployeeId == b.EmployeeId.Value));

            // Copying to an array first lets rows be removed from WorkItems during the loop.
            HourlyWorkItemVM[] vms = WorkItems.ToArray();
            foreach (HourlyWorkItemVM vm in vms) {
                if (vm.EmployeeId == null || !employees.Any(e => e.EmployeeId == vm.EmployeeId.Value)) {
                    WorkItems.Remove(vm);
                }
            }

            // If no row matches a known employee, the status is cleared and nothing is sent.
            if (good.Count() == 0) {
                IsSaving = false;
                Message = null;
                raise();
                return;
            }
            foreach (var vm in good) {
                employeeIds.Add(vm.EmployeeId.Value);
            }

            // One command carries the shared times, lunch in hours, every matched employee id and
            // a fresh Guid for each send.
            SubmitTimesheetRecordsCommand command = new SubmitTimesheetRecordsCommand(Guid.NewGuid(),
            currentActivity.Id, startTimeOffsest, finishTimeOffsest,
                (double)lunchTime.Value, employeeIds, location.Id);

            var result = await messageStream.SendAsync(command);

            // On success the rows reset to three blanks and "Saved" shows for 2.8 seconds. On
            // failure the rows are kept and the error shows for 6 seconds. In both cases saving is
            // re-enabled 2 seconds before the message clears.
            if (result.Success) {
                Message = "Saved";

                // Skipped after Dispose, when the subject has already been completed and disposed.
                if (!isDisposed) {
                    savedSubject.OnNext(true);
                }
                ExecuteCancel();
                await Task.Delay(800);
            } else {
                Message = "Error: " + result.Message;
                await Task.Delay(4000);
            }
            IsSaving = false;
            await Task.Delay(2000);
            Message = null;
            raise();
        }

        private ObservableCollection<TimesheetActivity> activities;
        private ObservableCollection<Location> locations;
        private EmployeeSummary[] employees;
        /// <summary>
        /// Calls the date-only overload first, which resets the selection, times and rows. It then
        /// refills the lists without clock-off activities, selects the first location and stores
        /// the employees used for name lookup and save matching. The views use the Loaded signal to
        /// set focus.
        /// </summary>
        public void Load(DateTime workDate, TimesheetActivity[] activities, EmployeeSummary[] employees, Location[] locs) {
            Load(workDate);
            this.activities.Clear();
            Locations.MoveCurrentTo(null);
            locations.Clear();
            foreach (var activity in activities.Where(a => !a.IsClockOff)) {
                this.activities.Add(activity);
            }
            foreach (var loc in locs) {
                locations.Add(loc);
            }

            // No activity is selected, so saving stays disabled until the user picks one.
            Locations.MoveCurrentToFirst();


            this.employees = employees;
            loadedSubject.OnNext(true);
        }

        public void Load(DateTime workDate) {
            Activities.MoveCurrentTo(null);
            Locations.MoveCurrentToFirst();
            setDefaults(workDate);
            ExecuteCancel();

            raise();
        }

        /// <summary>
        /// 07:00 to 16:00 with 0.5 hours of lunch gives 8.50 work hours.
        /// </summary>
        private void setDefaults(DateTime day) {
            setStartTime(new DateTime(day.Year, day.Month, day.Day, 7, 0, 0));
            setFinishTime(new DateTime(day.Year, day.Month, day.Day, 16, 0, 0));
            setLunchTime(0.5f);
        }
        private void addWorkLines(int count) {
            for (int i = 0; i < count; i++) {
                addWorkLine();
            }
        }

        private void addWorkLine() {
            HourlyWorkItemVM vm = new HourlyWorkItemVM();
            // The subscription is kept so that clearWorkItems can dispose it with the row.
            IDisposable subscription = vm.EmployeeIdChange.Subscribe(workItemEmployeeIdChange);
            workItemSubscriptions.Add(subscription);
            WorkItems.Add(vm);
        }

        /// <summary>
        /// Relies on employees, which only the list overload of Load sets, to show "[blank]", "[not
        /// found]" or the display name.
        /// </summary>
        private void workItemEmployeeIdChange(HourlyWorkItemVM wVM) {
            ensureEmptyLines();
            raise();

            if (wVM.EmployeeId == null) {
                wVM.EmployeeName = "[blank]";
                return;
            }
            EmployeeSummary emp = employees.FirstOrDefault(a => a.EmployeeId == wVM.EmployeeId.Value);
            if (emp == null) {
                wVM.EmployeeName = "[not found]";
                return;
            }
            (wVM).EmployeeName = emp.DisplayName;
            raise();
        }

        private void clearWorkItems() {
            foreach (var item in workItemSubscriptions) {
                item.Dispose();
            }
            workItemSubscriptions.Clear();
            WorkItems.Clear();
        }

        /// <summary>
        /// Keeps at least two rows without an id. With 3 rows and 2 filled, 2 &gt; 1, so a fourth
        /// row is added. Each call adds at most one row.
        /// </summary>
        private void ensureEmptyLines() {
            if (WorkItems.Where(a => a.EmployeeId != null).Count() > WorkItems.Count - 2) {
                addWorkLine();
            }
        }

        private void setStartTime(DateTime? time) {
            startTime = time;
            startText = startTime.HasValue ? startTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
            setWorkHours();
            raise();
        }

        private void setFinishTime(DateTime? time) {
            finishTime = time;
            finishText = finishTime.HasValue ? finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
            setWorkHours();
            raise();
        }

        private void setLunchTime(float? lunch) {
            lunchTime = lunch;
            // Lunch is held in hours but shown in minutes, so 0.5 displays as 30.
            lunchText = lunchTime.HasValue ? (lunchTime.Value * 60).ToString("0") : "";
            setWorkHours();
            raise();
        }

        private void setStartText(string stime) {
            DateTime dt;
            if (DateTime.TryParse(stime, out dt)) {
                startTime = dt;
            } else {
                startTime = null;
            }
            // Parses with the current culture and echoes back in dd/MM/yyyy HH:mm:ss form;
            // unparsable input clears both the time and the text.
            startText = startTime?.ToString("dd/MM/yyyy HH:mm:ss");
            setWorkHours();
            raise();
        }

        private void setFinishText(string stime) {
            DateTime dt;
            if (DateTime.TryParse(stime, out dt)) {
                finishTime = dt;
            } else {
                finishTime = null;
            }
            finishText = finishTime.HasValue ? finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
            setWorkHours();
            raise();
        }

        private void setLunchText(string stime) {
            float dt;
            if (float.TryParse(stime, out dt)) {
                // Values below 5 are read as hours and others as minutes: "0.75" stays 0.75 hours
                // and shows 45, while "30" becomes 0.5 hours.
                if (dt < 5) {
                    lunchTime = dt;
                } else {
                    lunchTime = dt / 60;
                }
            } else {
                lunchTime = null;
            }
            lunchText = lunchTime.HasValue ? (lunchTime.Value * 60).ToString("0") : "";
            setWorkHours();
            raise();
        }

        /// <summary>
        /// Editing work hours recomputes the finish time and leaves start and lunch fixed.
        /// </summary>
        private void setWorkHoursText(string stime) {
            double dt;
            if (double.TryParse(stime, out dt)) {
                workHours = dt;
            } else {
                workHours = null;
            }
            workHoursText = workHours.HasValue ? workHours.Value.ToString("0.00") : "";
            setFinishTime();
            raise();
        }

        private void setWorkHours() {
            workHours = null;
            if (startTime.HasValue && finishTime.HasValue) {
                // A missing lunch counts as zero; a missing start or finish empties the result.
                workHours = (finishTime.Value - startTime.Value).TotalHours - (lunchTime ?? 0);
            }
            workHoursText = workHours.HasValue ? workHours.Value.ToString("0.00") : "";
            RaisePropertyChanged("WorkHoursText");
        }

        /// <summary>
        /// The inverse of setWorkHours: 07:00 plus 0.5 lunch plus 8 hours gives 15:30. Only
        /// FinishText is notified here; the caller's raise refreshes the rest.
        /// </summary>
        private void setFinishTime() {
            finishTime = null;
            if (startTime.HasValue && workHours.HasValue) {
                DateTime date = startTime.Value;
                date = date.AddHours((double)lunchTime.GetValueOrDefault());
                finishTime = date.AddHours(workHours.Value);
            }
            finishText = finishTime.HasValue ? finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
            RaisePropertyChanged("FinishText");
        }

        /// <summary>
        /// Refreshes all four text bindings and re-runs CanSave after a state change.
        /// </summary>
        private void raise() {
            RaisePropertyChanged("StartText");
            RaisePropertyChanged("LunchText");
            RaisePropertyChanged("FinishText");
            RaisePropertyChanged("WorkHoursText");
            SaveWorkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Repeated calls do nothing. Unhooks the view handlers, disposes the row subscriptions and
        /// completes both subjects so their subscribers see completion.
        /// </summary>
        public void Dispose() {
            if (isDisposed) {
                return;
            }
            isDisposed = true;
            if (Activities != null) {
                Activities.CurrentChanged -= Activities_CurrentChanged;
            }
            if (Locations != null) {
                Locations.CurrentChanged -= Activities_CurrentChanged;
            }
            clearWorkItems();
            savedSubject.OnCompleted();
            savedSubject.Dispose();
            loadedSubject.OnCompleted();
            loadedSubject.Dispose();
        }
    }
}
