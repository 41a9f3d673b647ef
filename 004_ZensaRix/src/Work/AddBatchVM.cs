/*
 * Collects a piecework batch from the form fields and a growing list of worker rows, checks it,
 * and publishes it as a PieceworkBatch. Every field setter, every row edit and every change of the
 * current activity or location calls raise. That makes the save command re-run CanSave, which runs
 * validate and writes its first failing message to ErrorMessage. Whenever Entries changes,
 * resubscribe re-subscribes to every row's DataChanged, and checkEntries then names the rows and
 * appends a blank one when none is left. Rows whose EmployeeId is 0 count as blank and are skipped
 * by validation and by save.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Yummy.App;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work
{
	/// <summary>
	/// The form for a new piecework batch: activity, location, day, unit, rate, times, lunch, and one
	/// row a worker (id and quantity). Save only publishes the batch on Saved; the subscriber sends
	/// it. Cancel clears the form.
	/// </summary>
	public class AddBatchVM : BindableBase
	{
		private readonly FarmAppSettings appSettings;
		/// <summary>
		/// Feeds Saved: each successful save pushes one batch, and the form is left as it is
		/// afterwards.
		/// </summary>
		private readonly Subject<PieceworkBatch> savedSubject = new();
		/// <summary>
		/// Holds one subscription per row in Entries; resubscribe replaces them all on each change
		/// of the collection.
		/// </summary>
		private readonly List<IDisposable> entrySubscriptions = new();
		private List<EmployeeSummary> employees = new();
		private DateTime? workDate = DateTime.Today;
		private string unit;
		private decimal rate;
		private string startTime;
		private string finishTime;
		private decimal lunchTimeMinutes;
		private string errorMessage;

		public AddBatchVM()
		{
			Activities = new ListCollectionView(new ObservableCollection<TimesheetActivity>());
			Locations = new ListCollectionView(new ObservableCollection<Location>());
			SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
			CancelCommand = new DelegateCommand(ExecuteCancel);
			// Hooked before ExecuteCancel, so the first blank row that ExecuteCancel adds is
			// already watched for edits.
			Entries.CollectionChanged += (s, e) => resubscribe();
			ExecuteCancel();
		}

		public AddBatchVM(List<EmployeeSummary> employees, ObservableCollection<TimesheetActivity> activities, FarmAppSettings appSettings, ObservableCollection<Location> locations)
			: this()
		{
			// Only this constructor sets the settings. With the parameterless one they stay null,
			// which ExecuteSave allows through its null-conditional access to user and station.
			this.appSettings = appSettings;
			UpdateLists(employees, activities, locations);
		}

		public ObservableCollection<PiecemealRecordVM> Entries { get; } = new();
		public ListCollectionView Activities { get; private set; }
		public ListCollectionView Locations { get; private set; }

		public DateTime? WorkDate { get => workDate; set { workDate = value; OnPropertyChanged(nameof(WorkDate)); raise(); } }
		public string Unit { get => unit; set { unit = value; OnPropertyChanged(nameof(Unit)); raise(); } }
		public decimal Rate { get => rate; set { rate = value; OnPropertyChanged(nameof(Rate)); raise(); } }
		public string StartTime { get => startTime; set { startTime = value; OnPropertyChanged(nameof(StartTime)); raise(); } }
		public string FinishTime { get => finishTime; set { finishTime = value; OnPropertyChanged(nameof(FinishTime)); raise(); } }
		/// <summary>
		/// In minutes.
		/// </summary>
		public decimal LunchTime { get => lunchTimeMinutes; set { lunchTimeMinutes = value; OnPropertyChanged(nameof(LunchTime)); raise(); } }
		public string ErrorMessage { get => errorMessage; private set { errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); } }

		public IObservable<PieceworkBatch> Saved => savedSubject.AsObservable();
		public DelegateCommand SaveCommand { get; }
		public DelegateCommand CancelCommand { get; }

		/// <summary>
		/// Takes fresh lists, keeping what is typed in the form.
		/// </summary>
		public void UpdateLists(List<EmployeeSummary> employees, ObservableCollection<TimesheetActivity> activities, ObservableCollection<Location> locations)
		{
			this.employees = employees ?? new();
			// New views replace the old ones, so the CurrentChanged handlers are attached to these
			// new views, and the property change events let bindings pick them up.
			Activities = new ListCollectionView(activities);
			Locations = new ListCollectionView(locations);
			Activities.CurrentChanged += (s, e) => raise();
			Locations.CurrentChanged += (s, e) => raise();
			OnPropertyChanged(nameof(Activities));
			OnPropertyChanged(nameof(Locations));
			checkEntries(true);
		}

		private void ExecuteCancel()
		{
			Entries.Clear();
			// Leaves one blank row; the date, activity and location are not reset.
			addEntry();
			Unit = "";
			Rate = 0m;
			StartTime = null;
			FinishTime = null;
			LunchTime = 0m;
		}

		private void ExecuteSave()
		{
			// Validation runs again here because the start and finish times it parses are needed
			// to build the batch.
			var check = validate();
			if (!check.ok) return;
			var activity = (TimesheetActivity)Activities.CurrentItem;
			var location = Locations.CurrentItem as Location;
			// For example, activity Picking with unit bin gives "Picking (per bin)", which is also
			// written onto each row.
			var description = activity.Description + " (per " + Unit + ")";
			var batchId = Guid.NewGuid();
			var records = new List<CustomPieceworkRecord>();
			// Only filled rows become records, and each is given the shared batch id and
			// description before it is converted.
			foreach (var entry in Entries.Where(a => a.EmployeeId != 0))
			{
				entry.BatchId = batchId;
				entry.Description = description;
				records.Add(entry.ToPiecemealRecord());
			}
			// Lunch goes out in hours: 30 minutes becomes 0.5.
			var batch = new PieceworkBatch(batchId, description, WorkDate.Value, Unit, Rate, lunchTimeMinutes / 60m, activity.Id, true,
				new DateTimeOffset(check.start), new DateTimeOffset(check.finish),
				appSettings?.FarmUser?.Username, appSettings?.StationName, DateTimeOffset.Now, records, location?.Id);
			savedSubject.OnNext(batch);
		}

		private bool CanSave()
		{
			var check = validate();
			// Each re-query of the command refreshes the error text on the form, or clears it to
			// null once every check passes.
			ErrorMessage = check.error;
			return check.ok;
		}

		private (bool ok, string error, DateTime start, DateTime finish) validate()
		{
			// Checks run in order and the first failure is returned, so only one message shows at
			// a time.
			if (!WorkDate.HasValue) return (false, "Enter date", default, default);
			if (Activities.CurrentItem is not TimesheetActivity) return (false, "Enter activity", default, default);
			if (Locations.CurrentItem is not Location) return (false, "Choose location", default, default);
			if (string.IsNullOrWhiteSpace(Unit)) return (false, "Enter unit", default, default);
			// Each time is parsed as the work date's text plus the typed time, so "7:30" becomes
			// that day at 07:30.
			var day = WorkDate.Value.ToString("yyyy-MM-dd") + " ";
			if (string.IsNullOrWhiteSpace(StartTime) || !DateTime.TryParse(day + StartTime, out var start)) return (false, "Bad start", default, default);
			if (string.IsNullOrWhiteSpace(FinishTime) || !DateTime.TryParse(day + FinishTime, out var finish)) return (false, "Bad finish", default, default);
			if (lunchTimeMinutes < 0) return (false, "bad lunch", default, default);
			if (Rate <= 0) return (false, "bad rate", default, default);
			var filled = Entries.Where(a => a.EmployeeId != 0).ToArray();
			if (filled.Length == 0) return (false, "enter data", default, default);
			if (filled.Any(a => a.Quantity == 0)) return (false, "zero quantity", default, default);
			// Two rows with id 12 give "ID 12 appears more than once"; only the first duplicated
			// id is reported.
			var dup = filled.GroupBy(a => a.EmployeeId).FirstOrDefault(a => a.Count() > 1);
			if (dup != null) return (false, $"ID {dup.Key} appears more than once", default, default);
			return (true, null, start, finish);
		}

		private void addEntry()
		{
			// The new row counts as blank while its EmployeeId is 0.
			Entries.Add(new PiecemealRecordVM { Id = -1, Quantity = 0m });
		}

		private void resubscribe()
		{
			// Old subscriptions are disposed first, so a removed row no longer triggers checks.
			foreach (var s in entrySubscriptions) s.Dispose();
			entrySubscriptions.Clear();
			foreach (var entry in Entries) entrySubscriptions.Add(entry.DataChanged.Subscribe(checkEntries));
		}

		/// <summary>
		/// Names each row from the employee list and keeps an empty row at the end.
		/// </summary>
		private void checkEntries(bool changed)
		{
			foreach (var entry in Entries.Where(a => a.EmployeeId != 0))
			{
				var emp = employees.FirstOrDefault(a => a.EmployeeId == entry.EmployeeId);
				entry.Name = emp == null ? "Not found" : emp.DisplayName;
			}
			// Typing an id into the last blank row leaves no blank row, so one is appended. That
			// Add fires CollectionChanged, and resubscribe then watches the new row too.
			if (Entries.All(a => a.EmployeeId != 0)) addEntry();
			raise();
		}

		private void raise()
		{
			// Makes the command re-run CanSave, which also refreshes ErrorMessage.
			SaveCommand?.RaiseCanExecuteChanged();
		}
	}
}
