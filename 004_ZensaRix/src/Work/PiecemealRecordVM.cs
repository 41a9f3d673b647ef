/*
 * Bindable editing model for one piecework record: it copies a CustomPieceworkRecord into
 * properties and builds one back with ToPiecemealRecord. The setters of description, employee,
 * payslip, quantity, start, finish and lunch push true on DataChanged so a listener can react to
 * edits, and Id and PayslipId also re-evaluate DeleteCommand. Deleting asks for confirmation and
 * then publishes the record on DeleteRequested; the actual removal is left to subscribers. Hours
 * and hourly rate are worked out against a PieceworkBatchVM, whose times, lunch and rate fill in
 * where the record has no value.
 */
using Prism.Commands;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work
{
    public class PiecemealRecordVM: BindableBase
    {
        public int Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("Id");
                // DeleteCommand is still null while the record constructor assigns Id, so the
                // null-conditional call is needed here.
                DeleteCommand?.RaiseCanExecuteChanged();
            }
        }

        public Guid BatchId { get => batchId; set { batchId = value; OnPropertyChanged("BatchId"); } }
        public string Description
        {
            get => description; set
            {
                description = value;
                OnPropertyChanged("Description");
                // The constructor's assignments also push here, but a Subject delivers them to
                // nobody because no one can have subscribed yet.
                dataChangedSubject.OnNext(true);
            }
        }
        public int EmployeeId
        {
            get => employeeId;
            set { employeeId = value; OnPropertyChanged("EmployeeId"); dataChangedSubject.OnNext(true); }
        }
        public string Modifier { get => modifier; set { modifier = value; OnPropertyChanged("Modifier"); } }
        public DateTimeOffset? ModifiedAt { get => modifiedAt; set { modifiedAt = value; OnPropertyChanged("ModifiedAt"); } }
        public int? PayslipId
        {
            get => payslipId; set
            {
                payslipId = value; OnPropertyChanged("PayslipId");
                DeleteCommand?.RaiseCanExecuteChanged();
                dataChangedSubject.OnNext(true);
            }
        }
        public int? TimesheetRecordId { get => timesheetRecordId; set { timesheetRecordId = value; OnPropertyChanged("TimesheetRecordId"); } }
        public decimal Quantity { get => quantity; set { quantity = value; OnPropertyChanged("Quantity"); dataChangedSubject.OnNext(true); } }
        public DateTime? StartTime { get => startTime; set { startTime = value; OnPropertyChanged("StartTime"); dataChangedSubject.OnNext(true); } }
        public DateTime? FinishTime { get => finishTime; set { finishTime = value; OnPropertyChanged("FinishTime"); dataChangedSubject.OnNext(true); } }
        public float? LunchTime { get => lunchTime; set { lunchTime = value; OnPropertyChanged("LunchTime"); OnPropertyChanged("HumanReadableLunch"); dataChangedSubject.OnNext(true); } }
        public string HumanReadableLunch
        {
            get
            {
                if (LunchTime == null) return "None";
                // LunchTime is in hours: 0.5 becomes 30, formatted with no decimals as "30 min.".
                return ((double)LunchTime.Value * 60.0d).ToString("N0") + " min.";
            }
        }
        public string ModifyStation { get => modifyStation; set { modifyStation = value; OnPropertyChanged("ModifyStation"); } }
        public string ModifyAction { get => modifyAction; set { modifyAction = value; OnPropertyChanged("ModifyAction"); } }
        public string Name { get => name; set { name = value; OnPropertyChanged("Name"); } }
        public bool IsBeingEdited { get => isBeingEdited; set { isBeingEdited = value; OnPropertyChanged("IsBeingEdited"); } }
        public decimal? HourlyRate { get => hourlyRate; set { hourlyRate = value; OnPropertyChanged("HourlyRate"); } }

        /// <summary>
        /// AsObservable hides the subject, so subscribers can listen but cannot push values.
        /// </summary>
        public IObservable<bool> DataChanged => dataChangedSubject.AsObservable();
        public IObservable<CustomPieceworkRecord> DeleteRequested => deleteRecordSubject.AsObservable();

        public PiecemealRecordVM()
        {
            if (DeleteCommand is null)
            {
                DeleteCommand = new DelegateCommand(ExecuteDelete, CanDelete);
            }
        }
        /// <summary>
        /// Fields are copied through the setters, so notifications fire; Name and HourlyRate are
        /// not taken from the record.
        /// </summary>
        public PiecemealRecordVM(CustomPieceworkRecord record)
        {
            BatchId = record.BatchId;
            Description = record.Description;
            EmployeeId = record.EmployeeId;
            Id = record.Id;
            ModifiedAt = record.ModifiedAt;
            Modifier = record.Modifier;
            ModifyAction = record.ModifyAction;
            ModifyStation = record.ModifyStation;
            PayslipId = record.PayslipId;
            Quantity = record.Quantity;
            TimesheetRecordId = record.TimesheetRecordId;
            StartTime = record.StartTime;
            FinishTime = record.FinishTime;
            LunchTime = record.LunchTime;
            if (DeleteCommand is null)
            {
                DeleteCommand = new DelegateCommand(ExecuteDelete, CanDelete);
            }
        }

        public void SwitchEditState(bool state)
        {
            IsBeingEdited = state;
        }

        private int id; private Guid batchId;
        private string description;
        private int employeeId;
        private string modifier;
        private DateTimeOffset? modifiedAt;
        private int? payslipId;
        private int? timesheetRecordId;
        private decimal quantity;
        private DateTime? startTime;
        private DateTime? finishTime;
        private float? lunchTime;
        private string modifyStation;
        private string modifyAction;
        private readonly Subject<bool> dataChangedSubject = new();
        private readonly Subject<CustomPieceworkRecord> deleteRecordSubject = new();
        private string name;
        private bool isBeingEdited;
        private decimal? hourlyRate;

        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// Ids 0 and -1 mean an unsaved record; the guard repeats CanDelete's check because the
        /// command can be executed without asking CanExecute.
        /// </summary>
        private void ExecuteDelete()
        {
            if (id == -1 || id == 0)
                return;

            if (MessageBox.Show("Are you sure you want to delete this record?", "Important decision", MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
            {
                deleteRecordSubject.OnNext(ToPiecemealRecord());
            }
        }
        /// <summary>
        /// Deleting is refused for unsaved records and for any record already linked to a payslip.
        /// </summary>
        private bool CanDelete()
        {
            if (id == 0 || id == -1)
                return false;
            if (PayslipId != null)
                return false;
            return true;
        }

        public CustomPieceworkRecord ToPiecemealRecord()
        {
            // Name and HourlyRate are not carried into the record.
            return new CustomPieceworkRecord(Id, batchId, timesheetRecordId, employeeId, description, quantity,
                 payslipId, modifier, modifiedAt, modifyStation, modifyAction, startTime, finishTime, lunchTime, null);
        }

        /// <summary>
        /// Record values win and batch values fill gaps; record lunch is in hours, batch lunch in
        /// minutes. Batch 08:00 to 17:00 with 30 lunch minutes and no record values gives 9 - 0.5 =
        /// 8.5 hours.
        /// </summary>
        public double CalculateHoursWorked(PieceworkBatchVM batch)
        {
            DateTimeOffset start = this.StartTime.HasValue ? this.StartTime.Value : batch.StartedAt;
            DateTimeOffset finish = this.FinishTime.HasValue ? this.FinishTime.Value : batch.FinishedAt;
            decimal lunch = this.LunchTime.HasValue ? (decimal)this.LunchTime.Value : (batch.LunchTimeMinutes / 60.0m);
            return (finish - start).TotalHours - (double)lunch;
        }
        public void RecalculateHourlyRate(PieceworkBatchVM batch)
        {
            var hours = CalculateHoursWorked(batch);
            // Continuing the example, 170 units at a batch rate of 0.5 over 8.5 hours gives 10;
            // zero hours yields 0 instead of dividing by zero.
            HourlyRate = hours == 0 ? 0.0m : quantity * batch.Rate / (decimal)hours;
        }
    }
}
