/*
 * Wraps one piecework batch for display and editing, and builds a record view model for each of
 * its records. Approve, delete, save and lunch actions are only published as observables carrying
 * the batch id, so a subscriber must do the actual work. Each record's change and delete events
 * are forwarded through the batch's own observables. These subscriptions are rebuilt whenever
 * Records changes and released on Dispose. The totals stay at their defaults until
 * RecalculateStatistics is called with an OrgConfig, and ToPieceworkBatch rebuilds a batch from
 * the stored fields plus the current records, lunch and approval.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Central;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work
{
	/// <summary>
	/// One piecework batch of the week with its records. Approve, delete, delete-record and lunch
	/// are only published as requests (with the batch id); the screen sends them. Record edits are
	/// published on DataChanged.
	/// </summary>
	public class PieceworkBatchVM : BindableBase, IDisposable
	{
		private readonly PieceworkBatch batch;
		private readonly Subject<Guid> dataChangedSubject = new();
		private readonly Subject<(Guid batchId, bool columnWidths, List<int> otRules)> saveEditedSubject = new();
		private readonly Subject<Guid> approvalSubject = new();
		private readonly Subject<Guid> deleteSubject = new();
		private readonly Subject<(Guid batchId, CustomPieceworkRecord record)> deleteRecordSubject = new();
		private readonly Subject<(Guid batchId, float lunchTime)> setLunchSubject = new();
		private readonly List<IDisposable> recordSubscriptions = new();
		private bool isApproved;
		private bool isBeingEdited;
		private decimal lunchTimeMinutes;
		private string lunchText;

		public PieceworkBatchVM(PieceworkBatch batch, IEnumerable<TimesheetActivity> activities, IEnumerable<Location> locations)
		{
			this.batch = batch;
			// Activity is null when no activity matches the batch's ActivityId.
			Activity = activities.FirstOrDefault(a => a.Id == batch.ActivityId);
			Location = batch.LocationId.HasValue ? locations.FirstOrDefault(a => a.Id == batch.LocationId.Value) : null;
			isApproved = batch.IsApproved;
			// The batch stores lunch in hours and the view model in minutes, so 0.5 hours becomes
			// 30 minutes.
			lunchTimeMinutes = batch.LunchHours * 60m;
			Records = new ObservableCollection<PiecemealRecordVM>(batch.Records.Select(a => new PiecemealRecordVM(a)));
			// Every change to the collection re-subscribes all records, so added records are
			// forwarded and removed ones stop being forwarded.
			Records.CollectionChanged += (s, e) => subscribeRecords();
			subscribeRecords();

			// Approve, delete and save-edit are all disabled once the batch is approved; the
			// IsApproved setter re-evaluates them through raise().
			ApproveCommand = new DelegateCommand(() => approvalSubject.OnNext(BatchId), () => !IsApproved);
			DeleteCommand = new DelegateCommand(() => deleteSubject.OnNext(BatchId), () => !IsApproved);
			// Save-edit always publishes false and an empty list alongside the batch id.
			SaveEditCommand = new DelegateCommand(() => saveEditedSubject.OnNext((BatchId, false, new List<int>())), () => !IsApproved);
			SetLunchCommand = new DelegateCommand(ExecuteSetLunch, CanSetLunch);
		}

		public Guid BatchId => batch.BatchId;
		public string Description => batch.Description;
		public DateTime WorkDate => batch.WorkDate;
		public string Unit => batch.Unit;
		public decimal Rate => batch.Rate;
		public DateTimeOffset StartedAt => batch.StartedAt;
		public DateTimeOffset FinishedAt => batch.FinishedAt;
		public TimesheetActivity Activity { get; }
		public Location Location { get; }
		public ObservableCollection<PiecemealRecordVM> Records { get; }

		public bool IsApproved
		{
			get => isApproved;
			set { isApproved = value; OnPropertyChanged(nameof(IsApproved)); raise(); }
		}

		public bool IsBeingEdited
		{
			get => isBeingEdited;
			set
			{
				isBeingEdited = value;
				OnPropertyChanged(nameof(IsBeingEdited));
				// Every record's edit state follows the batch's, including records shown when the
				// flag is set.
				foreach (var rec in Records) rec.SwitchEditState(value);
			}
		}

		/// <summary>
		/// The batch lunch in minutes; a record's own lunch (in hours) overrides it.
		/// </summary>
		public decimal LunchTimeMinutes
		{
			get => lunchTimeMinutes;
			set { lunchTimeMinutes = value; OnPropertyChanged(nameof(LunchTimeMinutes)); }
		}

		/// <summary>
		/// Lunch in hours, typed for SetLunchCommand.
		/// </summary>
		public string LunchText
		{
			get => lunchText;
			// Whether the lunch can be set depends on LunchText parsing, so the command is
			// re-evaluated on every edit.
			set { lunchText = value; OnPropertyChanged(nameof(LunchText)); SetLunchCommand.RaiseCanExecuteChanged(); }
		}

		public decimal TotalQuantity { get; private set; }
		public decimal TotalAmount { get; private set; }
		public decimal? AverageHourlyRate { get; private set; }
		/// <summary>
		/// Records whose hourly rate falls below the organisation's minimum pay rate.
		/// </summary>
		public int BelowMinimumCount { get; private set; }

		public IObservable<Guid> DataChanged => dataChangedSubject.AsObservable();
		public IObservable<(Guid batchId, bool columnWidths, List<int> otRules)> SaveEditedRequested => saveEditedSubject.AsObservable();
		public IObservable<Guid> ApprovalRequested => approvalSubject.AsObservable();
		public IObservable<Guid> DeleteRequested => deleteSubject.AsObservable();
		public IObservable<(Guid batchId, CustomPieceworkRecord record)> DeleteRecordRequested => deleteRecordSubject.AsObservable();
		public IObservable<(Guid batchId, float lunchTime)> SetLunchTimeRequested => setLunchSubject.AsObservable();

		public DelegateCommand ApproveCommand { get; }
		public DelegateCommand DeleteCommand { get; }
		public DelegateCommand SaveEditCommand { get; }
		public DelegateCommand SetLunchCommand { get; }

		/// <summary>
		/// Works out each record's hourly rate and the batch totals; hours count only where they
		/// are above zero.
		/// </summary>
		public void RecalculateStatistics(OrgConfig config)
		{
			double hours = 0;
			foreach (var rec in Records)
			{
				// Each record is handed this batch, and its hourly rate is recalculated before its
				// hours are read.
				rec.RecalculateHourlyRate(this);
				var h = rec.CalculateHoursWorked(this);
				// Hours of zero or below are skipped, so a negative figure cannot reduce the
				// total.
				if (h > 0) hours += h;
			}
			TotalQuantity = Records.Sum(a => a.Quantity);
			TotalAmount = TotalQuantity * Rate;
			// For example, a quantity of 120 at a rate of 0.5 gives 60; over 8 hours that is 7.5
			// an hour. With no positive hours the result is null instead of a division by zero.
			AverageHourlyRate = hours > 0 ? TotalAmount / (decimal)hours : null;
			// Records without an hourly rate are never counted.
			BelowMinimumCount = Records.Count(a => a.HourlyRate.HasValue && a.HourlyRate.Value < config.MinimumPayRate);
			OnPropertyChanged(nameof(TotalQuantity));
			OnPropertyChanged(nameof(TotalAmount));
			OnPropertyChanged(nameof(AverageHourlyRate));
			OnPropertyChanged(nameof(BelowMinimumCount));
		}

		/// <summary>
		/// The batch as it stands, with the records as now shown and the lunch in hours.
		/// </summary>
		public PieceworkBatch ToPieceworkBatch()
		{
			// Minutes are turned back into hours, so 30 becomes 0.5. The isApproved field is used,
			// so a local approval is carried over.
			return new PieceworkBatch(batch.BatchId, batch.Description, batch.WorkDate, batch.Unit, batch.Rate, lunchTimeMinutes / 60m,
				batch.ActivityId, batch.IsPiecework, batch.StartedAt, batch.FinishedAt, batch.Modifier, batch.StationName, batch.ModifiedAt,
				Records.Select(a => a.ToPiecemealRecord()), batch.LocationId, isApproved);
		}

		private void ExecuteSetLunch()
		{
			// The text is parsed again because the command passes no parameter; text that cannot
			// be parsed publishes nothing.
			if (float.TryParse(LunchText, out var lunch))
			{
				setLunchSubject.OnNext((BatchId, lunch));
			}
		}

		private bool CanSetLunch()
		{
			// Parsing uses the current culture, and a negative lunch disables the command.
			return !IsApproved && float.TryParse(LunchText, out var lunch) && lunch >= 0;
		}

		private void subscribeRecords()
		{
			// Old subscriptions are disposed before resubscribing, so that no record is forwarded
			// twice.
			foreach (var s in recordSubscriptions) s.Dispose();
			recordSubscriptions.Clear();
			foreach (var rec in Records)
			{
				recordSubscriptions.Add(rec.DataChanged.Subscribe(_ => dataChangedSubject.OnNext(BatchId)));
				recordSubscriptions.Add(rec.DeleteRequested.Subscribe(r => deleteRecordSubject.OnNext((BatchId, r))));
			}
		}

		private void raise()
		{
			// The null checks cover a call made before the constructor has assigned the commands.
			ApproveCommand?.RaiseCanExecuteChanged();
			DeleteCommand?.RaiseCanExecuteChanged();
			SaveEditCommand?.RaiseCanExecuteChanged();
			SetLunchCommand?.RaiseCanExecuteChanged();
		}

		public void Dispose()
		{
			// Releasing the record subscriptions stops the records from publishing through this
			// batch.
			foreach (var s in recordSubscriptions) s.Dispose();
			recordSubscriptions.Clear();
		}
	}
}

namespace ZensaRix.Work
{
	/// <summary>
	/// Orders batches by work date, then description.
	/// </summary>
	public class BatchComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			// Anything that is not a batch, including null, sorts before a batch; for example,
			// null against a batch gives -1. Two non-batches compare as equal.
			if (x is not PieceworkBatchVM a) return y is PieceworkBatchVM ? -1 : 0;
			if (y is not PieceworkBatchVM b) return 1;
			int byDate = a.WorkDate.CompareTo(b.WorkDate);
			// Batches on the same work date are ordered by description, compared in the current
			// culture.
			return byDate != 0 ? byDate : string.Compare(a.Description, b.Description, StringComparison.CurrentCulture);
		}
	}
}
