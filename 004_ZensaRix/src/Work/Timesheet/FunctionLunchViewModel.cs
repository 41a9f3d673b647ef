/*
 * Edits and stores the two automatic-lunch settings: a minimum number of worked hours, and a lunch
 * length held in hours but shown in minutes. Values come from the user config at construction or
 * Load, and every text edit is reparsed, reformatted and passed to raise(). raise() refreshes the
 * bound text and re-evaluates SaveCommand. Saving writes both values back, shows a timed status
 * message and then emits true on Saved. The static CookLunch applies a lunch length to qualifying
 * timesheet rows and builds the command that lists them.
 */
using Prism.Commands;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Linq;
using Yummy.Work;
using Yummy.App;
using Yummy.Types;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZensaRix.Work.Timesheet
{
    public class FunctionLunchViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Config keys used both to read the values in setDefaults and to write them in
        /// ExecuteSave; the lunch value is stored in hours.
        /// </summary>
        public const string AutoLunchMinimumHours = "AutoLunch.MinimumHours";
        public const string AutoLunchLunchTime = "AutoLunch.LunchTime";

        // data
        private readonly FarmAppSettings appSettings;
        private readonly IMessageStream messageStream;

        private readonly IAppConfig localUserConfig;

        /// <summary>
        /// Set once by Dispose; ExecuteSave checks it after its delays so it does not publish on a
        /// disposed subject.
        /// </summary>
        private bool isDisposed;
        private string minimumHoursText;
        private string lunchText;
        private double? minimumHours;
        private double? lunchTime;
        private string message;
        private bool isSaving;

        // subjects
        private Subject<bool> savedSubject = new Subject<bool>();

        #region Constructors and destructor

        /// <summary>
        /// Use this constructor when the view model is used in the WPF designer
        /// </summary>
        public FunctionLunchViewModel()
        {
            // SaveCommand must exist before setDefaults runs, because setDefaults reaches raise(),
            // which calls SaveCommand.RaiseCanExecuteChanged. With no config service, the
            // null-conditional reads give null and the 7.0 and 0.5 defaults apply.
            SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
            setDefaults(DateTime.Today);
            message = "Error: An error occured while sending the request. If you want to send the request properly, you should get serious about it.";
        }
        /// <summary>
        /// Use this constructor when the view model is created with its services
        /// </summary>
        public FunctionLunchViewModel(IMessageStream stream, FarmAppSettings appSettings, IAppConfig localUserConfig)
        {
            messageStream = stream;
            this.appSettings = appSettings;
            this.localUserConfig = localUserConfig;

            SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
            // Cancel throws away unsaved edits by reloading the stored values.
            CancelCommand = new DelegateCommand(() => Load(DateTime.Today));
            setDefaults(DateTime.Today);
            raise();
        }

        #endregion

        #region Public properties

        public string MinimumHoursText
        {
            get { return minimumHoursText; }            
            set { setMinimumHoursText(value); }
        }
        public string LunchText
        {
            get { return lunchText; }
            set { setLunchText(value); }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
                RaisePropertyChanged(nameof(GotMessage));                                
            }
        }
        public bool GotMessage
        {
            get { return !string.IsNullOrEmpty(message); }
        }

        public bool IsSaving
        {
            get { return isSaving; }
            // Does not call raise(), so a change here is followed by raise() to refresh whether
            // SaveCommand can run.
            set { isSaving = value; RaisePropertyChanged(nameof(IsSaving)); }
        }
        #endregion

        #region Observables

        public IObservable<bool> Saved
        {
            get { return savedSubject.AsObservable(); }
        }
        #endregion

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        /// <summary>
        /// An unparsable text box leaves its value null, which disables saving until valid text is
        /// entered.
        /// </summary>
        private bool CanSave()
        {
            if (IsSaving)
                return false;
            if (!minimumHours.HasValue)
                return false;
            if (!lunchTime.HasValue) 
                return false;

            return true;
        }
        /// <summary>
        /// The raise() after IsSaving is set disables SaveCommand for the whole save. The method
        /// shows the saving message for 800 ms, then shows Saved for 500 ms. Only the final raise()
        /// re-enables the command, so it stays disabled through both delays.
        /// </summary>
        private async void ExecuteSave()
        {
            Message = "Saving settings...";
            IsSaving = true;

            if (!minimumHours.HasValue)
                return;
            if (!lunchTime.HasValue)
                return;
            raise();

            localUserConfig.Set(AutoLunchMinimumHours, minimumHours.Value);
            localUserConfig.Set(AutoLunchLunchTime, lunchTime.Value);

            await Task.Delay(800);

            Message = "Saved";
            IsSaving = false;
            await Task.Delay(500);
            Message = null;
            raise();

            // Dispose can run during the delays, and a disposed subject cannot take OnNext.
            if (isDisposed)
                return;
            savedSubject.OnNext(true);
        }

        public void Load(DateTime workDate)
        {
            setDefaults(workDate);
            raise();
        }

        /// <summary>
        /// A missing setting, or a null config service, falls back to 7.0 hours and 0.5 hours (30
        /// minutes).
        /// </summary>
        private void setDefaults(DateTime day)
        {
            // get the automatic lunch parameters
            double? minHours = localUserConfig?.GetDouble(AutoLunchMinimumHours);
            double? lunch = localUserConfig?.GetDouble(AutoLunchLunchTime);

            setMinimumHours(minHours ?? 7.0);
            setLunchTime(lunch ?? 0.5);
        }

        private void setMinimumHours(double? time)
        {
            minimumHours = time;

            minimumHoursText = minimumHours.HasValue ? minimumHours.Value.ToString("0.0") : "";
            raise();
        }
        private void setLunchTime(double? lunch)
        {
            lunchTime = lunch;

            // 0.5 hours displays as 30.
            lunchText = lunchTime.HasValue ? (lunchTime.Value * 60.0).ToString("0") : "";
            raise();
        }

        /// <summary>
        /// Attempt to parse text into a number of hours. If failure then clear the value.
        /// </summary>
        private void setMinimumHoursText(string stime)
        {
            float time;
            // Parsing uses the current culture. Failure clears the value and disables saving.
            // Success is reformatted to one decimal, so typing 8 shows 8.0.
            if (float.TryParse(stime, out time))
                minimumHours = time;
            else
                minimumHours = null;

            minimumHoursText = minimumHours == null ? null : minimumHours.Value.ToString("0.0");
            raise();
        }
        /// <summary>
        /// Attempt to parse text into number, and interpret as hours or minutes.
        /// </summary>
        private void setLunchText(string stime)
        {
            float lunch;
            if (float.TryParse(stime, out lunch))
            {
                // Numbers below 5 are read as hours and 5 or more as minutes. Both 0.5 and 30
                // store 0.5 hours and redisplay as 30, while 4 stores 4 hours and redisplays as
                // 240.
                if (lunch < 5.0)
                    lunchTime = lunch;
                else
                    lunchTime = lunch / 60f;
            }
            else
                lunchTime = null;

            lunchText = lunchTime.HasValue ? (lunchTime.Value * 60.0).ToString("0") : "";
            raise();
        }
        private void raise()
        {
            RaisePropertyChanged(nameof(MinimumHoursText));
            RaisePropertyChanged(nameof(LunchText));
            SaveCommand.RaiseCanExecuteChanged();            
        }

        /// <summary>
        /// Return true, setting the command parameters for setting the nominated lunch hours to timesheet records with
        /// no lunchbreak and hours worked at least some nominated value.
        /// </summary>
        public static bool CookLunch(IEnumerable<TimesheetRecordVM> workSheet, double lunch, double minHours, out SetLunchTimeCommand cmd)
        {
            // A row qualifies only if it has both start and finish, a lunch of exactly zero, and
            // at least minHours worked. With minHours 7, an 8-hour row with no lunch qualifies,
            // but a 6-hour row or an 8-hour row that already has a lunch does not.
            var olunch =
                workSheet
                .Where(a => a.StartTime.HasValue && a.FinishTime.HasValue)
                .Where(a => a.LunchTime == 0 && a.HoursWorked >= minHours)
                .ToArray();

            var n = olunch.Length;
            int[] ids = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Each qualifying row is changed in place, and its consolidated id is collected
                // for the command.
                olunch[i].SetLunch((float)lunch);
                ids[i] = olunch[i].TimesheetConsolidatedId;
            }
            
            // With no qualifying rows, cmd is null and the method returns false. Otherwise the
            // command carries a new Guid, the lunch length and every collected id.
            if (ids.Length > 0)
                cmd = new SetLunchTimeCommand(
                    Guid.NewGuid(),
                    (float)lunch,
                    ids
                );
            else
                cmd = null;

            return cmd != null;
        }
        /// <summary>
        /// Repeat calls do nothing. The first call completes Saved for subscribers before disposing
        /// the subject.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            savedSubject.OnCompleted();
            savedSubject.Dispose();
        }
    }
}
