/*
 * Holds one day's work entry: the start, finish, lunch break and worked hours, each kept both as a
 * parsed value and as display text, plus the current activity and location choices. Each text
 * setter parses its input and then recomputes a dependent value. Start, finish and lunch recompute
 * work hours. Work hours recompute the finish time. Every change ends in raise, which refreshes
 * the bound texts and the Save command's enabled state. Load resets the default times and refills
 * the activity and location lists. Save shows a status message for two seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.App;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work.Hosts
{
	public class FunctionWeekViewModel : Yummy.Types.BindableBase
	{
		private readonly FarmAppSettings appSettings;
		private readonly IMessageStream messageStream;
		private Subject<bool> savedSubject = new Subject<bool>();
		/// <summary>
		/// Receives true each time the four-argument Load finishes refilling its lists; Loaded
		/// exposes it read-only.
		/// </summary>
		private Subject<bool> loadedSubject = new Subject<bool>();
		public List<System.IDisposable> workItemSubscriptions;
		private string startText;
		private string finishText;
		private string lunchText;
		private string workHoursText;
		/// <summary>
		/// Parsed values; null means the matching text was empty or failed to parse, and CanSave
		/// then stays false.
		/// </summary>
		private DateTime? startTime;
		private DateTime? finishTime;
		/// <summary>
		/// Lunch is held in hours, so 0.5 means thirty minutes.
		/// </summary>
		private float? lunchTime;
		private double? workHours;
		private string message;
		private bool isSaving;
		private ObservableCollection<TimesheetActivity> activities;
		private ObservableCollection<Location> locations;
		private EmployeeSummary[] employees;
		/// <summary>
		/// Parameterless constructor for XAML compatibility
		/// Commands will only work after DataContext is set to parameterized instance
		/// </summary>
		public FunctionWeekViewModel()
		{
		}

		public FunctionWeekViewModel(IMessageStream stream, FarmAppSettings appSettings)
		{
			messageStream = stream;
			this.appSettings = appSettings;
			CancelCommand = new Prism.Commands.DelegateCommand(ExecuteCancel);
			SaveWorkCommand = new Prism.Commands.DelegateCommand(ExecuteSave, CanSave);

			activities = new ObservableCollection<TimesheetActivity>();
			Activities = new ListCollectionView(activities);
			Activities.CurrentChanged += Activities_CurrentChanged;
			locations = new ObservableCollection<Location>();
			Locations = new ListCollectionView(locations);
			// Both views share one handler, so a new activity or location selection re-runs
			// CanSave through raise.
			Locations.CurrentChanged += Activities_CurrentChanged;
			workItemSubscriptions = new List<System.IDisposable>();
			ExecuteCancel();
			// Defaults are today 07:00 to 16:00 with a 0.5 hour lunch, which gives work hours of 9
			// - 0.5 = 8.50.
			setDefaults(DateTime.Today);
			raise();
		}

		private void Activities_CurrentChanged(object? sender, EventArgs e)
		{
			raise();
		}

		public ListCollectionView Activities { get; private set; }
		public ListCollectionView Locations { get; private set; }
		public ListCollectionView Jobs { get; private set; }
		public string StartText 
		{ 
			get => startText; 
			set => setStartText(value); 
		}

		public string FinishText
		{
			get => finishText;
			set => setFinishText(value);
		}
		public string LunchText 
		{
			get => lunchText;
			set => setLunchText(value);
		}

		public string WorkHoursText
		{
			get => workHoursText;
			set => setWorkHoursText(value);
		}

		public string Message 
		{ 
			get => message;
			set 
			{
				message = value;
				RaisePropertyChanged(nameof(Message));
				RaisePropertyChanged(nameof(GotMessage));

			}
		}

		/// <summary>
		/// Derived from message; the Message setter raises it alongside Message because nothing
		/// else notifies it.
		/// </summary>
		public bool GotMessage { get => !string.IsNullOrEmpty(message); }

		public bool IsSaving
		{
			get => isSaving;
			set
			{
				isSaving = value;
				RaisePropertyChanged(nameof(IsSaving));
			}
		}

		public IObservable<bool> Saved => savedSubject.AsObservable();
		public IObservable<bool> Loaded => loadedSubject.AsObservable();

		public Prism.Commands.DelegateCommand SaveWorkCommand { get; private set; }
		public Prism.Commands.DelegateCommand CancelCommand { get; private set; }

		private void ExecuteCancel()
		{
		}

		/// <summary>
		/// Save is enabled only when nothing is saving, an activity and a location are both
		/// selected, and start, finish and lunch all parsed.
		/// </summary>
		private bool CanSave()
		{
			if (IsSaving) return false;
			if (Activities.CurrentItem is not TimesheetActivity) return false;
			if (Locations.CurrentItem is not Location) return false;
			if (!startTime.HasValue) return false;
			if (!finishTime.HasValue) return false;
			if (!lunchTime.HasValue) return false;
			return true;
		}

		/// <summary>
		/// Repeats the CanSave checks, clears IsSaving, then waits two seconds on the calling
		/// context before clearing the status message.
		/// </summary>
		private async void ExecuteSave()
		{
			Message = "Saving...";
			IsSaving = true;
			if (Activities.CurrentItem is not TimesheetActivity activity) return;
			if (Locations.CurrentItem is not Location location) return;
			if (!startTime.HasValue) return;
			if (!finishTime.HasValue) return;
			if (!lunchTime.HasValue) return;
			raise();
			IsSaving = false;
			await Task.Delay(2000);
			Message = null;

			raise();
		}

		public void Load
			(
			DateTime workDate,
			TimesheetActivity[] activities, 
			EmployeeSummary[] employees, 
			Location[] locs
			)
		{
			// Runs first, so the times are reset before the lists are replaced; its
			// MoveCurrentToFirst still acts on the old locations.
			Load(workDate);
			this.activities.Clear();
			// After refilling, MoveCurrentToFirst selects the first location, or none when locs is
			// empty.
			Locations.MoveCurrentTo(null);
			locations.Clear();
            // Clock-off activities are left out; the parameter shadows the field, hence
            // this.activities.
            foreach (var item in activities.Where(a => !a.IsClockOff))
            {
				 this.activities.Add(item);
			}
			foreach (var loc in locs)
			{
				locations.Add(loc);
			}
			Locations.MoveCurrentToFirst();
			this.employees = employees;
			this.loadedSubject.OnNext(true);
		}

		public void Load(DateTime workDate)
		{
			// Clearing the activity selection means the user must pick one before Save enables.
			Activities.MoveCurrentTo(null);
			Locations.MoveCurrentToFirst();
			setDefaults(workDate);
			ExecuteCancel();
			raise();
		}

		private void setDefaults(DateTime day)
		{
			// Only the date parts of day are used, so any time of day in workDate is dropped.
			setStartTime(new DateTime(day.Year, day.Month, day.Day, 7, 0, 0));
			setFinishTime(new DateTime(day.Year, day.Month, day.Day, 16, 0, 0));
			setLunchTime(0.5f);
		}

		private void setStartTime(DateTime? time)
		{
			startTime = time;
			// Times are shown in a fixed day/month/year format, while the text setters parse with
			// DateTime.TryParse under the current culture.
			startText = startTime.HasValue ? startTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
			setWorkHours();
			raise();
		}

		private void setFinishTime(DateTime? time)
		{
			finishTime = time;
			finishText = finishTime.HasValue ? finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
			setWorkHours();
			raise();
		}

		private void setLunchTime(float? lunch)
		{
			lunchTime = lunch;
			// Lunch is shown in minutes, so 0.5 hours becomes "30".
			lunchText = lunchTime.HasValue ? (lunchTime.Value * 60).ToString("0") : "";
			setWorkHours();
			raise();
		}

		private void setStartText(string stime)
		{
			if (DateTime.TryParse(stime, out DateTime time))
			{
				startTime = time;
			}
			else startTime = null;
			// On a failed parse startText becomes null rather than an empty string.
			startText = startTime?.ToString("dd/MM/yyyy HH:mm:ss");
			setWorkHours();
			raise();
		}
		private void setFinishText(string stime)
		{
			if (DateTime.TryParse(stime, out DateTime time))
			{
				finishTime = time;
			}
			else finishTime = null;
			finishText = finishTime.HasValue ? finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss") : "";
			setWorkHours();
			raise();
		}

		private void setLunchText(string stime)
		{
			if (float.TryParse(stime, out float brktime))
			{
				// Values under 5 are read as hours and others as minutes: "1.5" gives 1.5 hours
				// (shown as 90), while "45" gives 0.75 hours (shown as 45).
				if (brktime < 5f) lunchTime = brktime;
				else lunchTime = brktime / 60;
			}
			else lunchTime = null;
			lunchText = lunchTime.HasValue ? (lunchTime.Value * 60).ToString("0") : "";
			setWorkHours();
			raise();
		}

		private void setWorkHoursText(string hrs)
		{
			if (double.TryParse(hrs, out double whrs))
			{
				workHours = whrs;
			}
			else workHours = null;
			workHoursText = workHours.HasValue ? workHours.Value.ToString("0.00") : "";
			// Editing hours moves the finish time instead of recomputing hours. Start 07:00, lunch
			// 0.5 and hours 8 give a finish of 15:30. setFinishTime does not call setWorkHours, so
			// the two never loop.
			setFinishTime();
			raise();
		}
		private void setWorkHours()
		{
			workHours = null;
			if (startTime.HasValue && finishTime.HasValue)
			{
				// A missing lunch counts as zero; a finish before the start yields negative hours.
				workHours = ((finishTime.Value - startTime.Value).TotalHours - lunchTime.GetValueOrDefault());
			}
			workHoursText = workHours.HasValue ? workHours.Value.ToString("0.00") : "";
			RaisePropertyChanged(nameof(WorkHoursText));
		}
		private void setFinishTime()
		{
			finishTime = null;
			// Finish stays null unless both start and hours are known.
			if (startTime.HasValue && workHours.HasValue)
			{
				var date = startTime.Value;
				date = date.AddHours(lunchTime.GetValueOrDefault());
				finishTime = date.AddHours(workHours.Value);
			}
			finishText = finishTime == null ? "" : finishTime.Value.ToString("dd/MM/yyyy HH:mm:ss");
			RaisePropertyChanged(nameof(FinishText));
		}

		/// <summary>
		/// Notifies all four texts, because one edit can change several of them, and re-evaluates
		/// CanSave.
		/// </summary>
		private void raise()
		{
			RaisePropertyChanged(nameof(StartText));
			RaisePropertyChanged(nameof(LunchText));
			RaisePropertyChanged(nameof(FinishText));
			RaisePropertyChanged(nameof(WorkHoursText));
			SaveWorkCommand.RaiseCanExecuteChanged();
		}
	}
}
