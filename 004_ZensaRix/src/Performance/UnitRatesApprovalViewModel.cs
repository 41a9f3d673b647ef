/*
 * Shows the per-unit piece rates of one work session, lets a payroll user adjust them and submits
 * the approved rates as a command on the message stream. LoadSession fills the view from a
 * session, its worker pay records, any approved session rates and an award calculator, and
 * subscribes to each unit's RateChanged. Rate edits run through setRate, which pushes the unit
 * rates onto the saved pay records after a short delay, then publish the changed unit through
 * RateChanged. Approval takes two steps: ApproveCommand enters approving mode, and
 * SubmitRateCommand sends the rates and saves the unit ratios to local config. Clear bumps
 * sessionLoadVersion so delayed setRate calls from an earlier session drop their work.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Payroll;
using Yummy.Payroll.Sessions;
using Yummy.Performance;
using Yummy.Serialisation;
using Yummy.Types;

namespace ZensaRix.Performance
{
	public class UnitRatesApprovalViewModel : BindableBase, IPerfRateApprover, IPerfUnitPresenter
	{
		readonly IMessageStream messageStream;
		readonly FarmAppSettings app;
		readonly IAppConfig localConfig;

		bool hasStarted = false;
		private bool isApproving;
		private bool isWorking;
		private decimal? referenceRate;
		/// <summary>
		/// Guards only the creation of settingRatesTask, so units that change together share one
		/// setRate run.
		/// </summary>
		private object lockObject = new object();

		public ObservableCollection<PieceRatePayGroupDisplay> RatioedPayGroups { get; private set; } = new ObservableCollection<PieceRatePayGroupDisplay>();

		public UnitRatesApprovalViewModel()
		{
			this.WorkDate = DateTime.Today;
			this.IsApproved = true;
			this.ApprovedBy = "demo.user";
			this.ApprovedAt = DateTimeOffset.Now.AddDays(-1.2);
			this.ApprovedNotes = "Good work everybody.";
			UnitRates = new ObservableCollection<WorkSessionUnitVM>();
		}

		public UnitRatesApprovalViewModel(IMessageStream messageStream, FarmAppSettings app)
		{
			this.messageStream = messageStream;
			this.app = app;
			this.localConfig = app.LocalConfig;
			this.ApproveCommand = new DelegateCommand(ExecuteApprove, CanExecuteApprove);
			this.SubmitRateCommand = new DelegateCommand(ExecuteSubmit, CanExecuteSubmit);
			this.ChangePayByCommand = new DelegateCommand<WorkSessionUnitVM>(ExecuteChangePayBy);
			this.AdjustUpCommand = new DelegateCommand<WorkSessionUnitVM>(ExecuteAdjustUp);
			this.AdjustDownCommand = new DelegateCommand<WorkSessionUnitVM>(ExecuteAdjustDown);

			UnitRates = new ObservableCollection<WorkSessionUnitVM>();
		}

		System.Threading.Tasks.Task settingRatesTask = null;

		/// <summary>
		/// The first caller starts setRate under the lock, and later callers that arrive while it
		/// is still set await the same task. Each caller clears the task once its own await
		/// finishes.
		/// </summary>
		async void unit_RateChanged(WorkSessionUnitVM unit)
		{
			if (settingRatesTask == null)
			{
				lock (lockObject)
				{
					if (settingRatesTask == null)
					{

						settingRatesTask = setRate();
					}
				}
			}
			raise();
			await settingRatesTask;
			settingRatesTask = null;

			rateChangedSubject.OnNext(unit);
			
		}

		public System.Reactive.Subjects.Subject<WorkSessionUnitVM> rateChangedSubject = new System.Reactive.Subjects.Subject<WorkSessionUnitVM>();

		/// <summary>
		/// ExecuteApprove refuses sessions whose work date is before this cutoff and shows it in
		/// RateMessage.
		/// </summary>
		DateTime sessionsBecomeAThing = new DateTime(2022, 04, 26); // after this date, work sessions can be rated.

		public WorkSessionVM SelectedSession { get; private set; }
		public ObservableCollection<WorkSessionUnitVM> UnitRates { get; private set; }
		public PieceRateCalculation RateCalculation { get; private set; }
		public PieceRatePayGroupDisplay PrimaryPayGroup { get; private set; }
		public string PieceRateMode { get; set; }
		public decimal RelativeRate { get; private set; }
		public IObservable<WorkSessionUnitVM> RateChanged { get { return rateChangedSubject.AsObservable(); } }
		public IObservable<(string, decimal?, int)[]> RatesApproved
		{
			get
			{
				return Observable.Never<(string, decimal?, int)[]>();
			}
		}

		public DateTime WorkDate { get; private set; }
		public string ApprovedBy { get; private set; }
		public string ApprovedNotes { get; set; }
		public DateTimeOffset? ApprovedAt { get; private set; }
		public bool CanHandlePayroll { get; private set; }
		public bool IsApproved { get; private set; }

		public bool IsApproving { get => isApproving; }
		public bool IsWorking { get => isWorking; set { isWorking = value; OnPropertyChanged("IsWorking"); } }

		public String RateMessage { get; private set; }

		/// <summary>
		/// Raised by Clear, which LoadSession also calls, so a delayed setRate can tell that the
		/// session it captured has since been replaced.
		/// </summary>
		private long sessionLoadVersion;
		private IDisposable[] subscriptions;
		private List<PerfWorkerPay> perfRecords;

		public DelegateCommand ApproveCommand { get; private set; }
		public DelegateCommand SubmitRateCommand { get; private set; }
		public DelegateCommand<WorkSessionUnitVM> AdjustUpCommand { get; private set; }
		public DelegateCommand<WorkSessionUnitVM> AdjustDownCommand { get; private set; }

		public DelegateCommand<WorkSessionUnitVM> ChangePayByCommand { get; private set; }

		private async void ExecuteChangePayBy(WorkSessionUnitVM unit)
		{
			// After the pay-by toggle the recalculation runs, but RateChanged is not published
			// here, unlike the adjust commands.
			unit.TogglePayBy(2);
			raise();
			await setRate();
		}

		private async void ExecuteAdjustUp(WorkSessionUnitVM unit)
		{
			// A missing rate counts as zero, so the first step gives 0.01; an existing 2.50
			// becomes 2.51.
			decimal inc = 0.01M;
			unit.Rate = unit.Rate.GetValueOrDefault() + inc;
			SelectedSession.RecalculateRatios();
			raise();
			await setRate();
			this.rateChangedSubject.OnNext(unit);
		}

		private async void ExecuteAdjustDown(WorkSessionUnitVM unit)
		{
			decimal inc = -0.01M;
			unit.Rate = unit.Rate.GetValueOrDefault() + inc;
			SelectedSession.RecalculateRatios();
			raise();
			await setRate();
			this.rateChangedSubject.OnNext(unit);
		}

		/// <summary>
		/// Passing the checks only switches into approving mode, which makes CanExecuteSubmit true;
		/// nothing is sent until SubmitRateCommand runs. If any unit has no rate, it returns
		/// without a message.
		/// </summary>
		private void ExecuteApprove()
		{
			if (SelectedSession == null || !(SelectedSession.UnitVMs.All(a => a.Rate.HasValue)))
			{
				return;
			}
			if (SelectedSession.WorkDate < sessionsBecomeAThing)
			{
				RateMessage = $"Cannot set rates for work done before {sessionsBecomeAThing:yyyy-MM-dd}";
			}
			else
			{
				if (!SelectedSession.SessionId.HasValue)
				{
					RateMessage = "ERROR: no session ID found.";
				}
				else
				{
					this.isApproving = true;
					this.IsApproved = false;
				}
			}
			raise();
		}

		private bool CanExecuteApprove()
		{
			// Blocked while an approval is open or a submit is in flight, then limited to users
			// with the Payroll role or the SuperUser role.
			if (isApproving || isWorking)
			{
				return false;
			}

			// check rights here
			if (!app.FarmUser.IsInRole("Payroll")
				&& !app.YummyUser.IsInRole("SuperUser"))
			{
				return false;
			}

			if (SelectedSession == null || !(SelectedSession.UnitVMs.All(a => a.Rate.HasValue)))
			{
				return false;
			}

			return true;
		}

		private async void ExecuteSubmit()
		{
			bool submitted = false;

			if (SelectedSession != null)
			{
				// IsWorking is set before the send so both commands report false and cannot start
				// a second submit.
				this.IsWorking = true;
				var rates = SelectedSession.GetApprovedRates();

				ApproveCommand.RaiseCanExecuteChanged();
				SubmitRateCommand.RaiseCanExecuteChanged();

				// isApproving is only set in ExecuteApprove after SessionId was checked, so
				// SessionId.Value holds when this runs from an enabled command.
				var cmd = new SetSessionRatesCommand(
					Id: Guid.NewGuid(),
					SessionId: SelectedSession.SessionId.Value,
					ApprovedRates: rates,
					ApprovedBy: app.YummyUser.Username,
					ApprovedAt: DateTimeOffset.Now,
					Notes: ApprovedNotes);
				RateMessage = "setting rate...";
				OnPropertyChanged("RateMessage");
				var result = await messageStream.SendAsync(cmd);
				if (!result.Success)
				{
					RateMessage = result.Message;
					OnPropertyChanged("RateMessage");
				}
				else
				{
					// The approver and time come from the sent command, not from a reload, so the
					// display matches what was submitted.
					ApprovedBy = cmd.ApprovedBy;
					ApprovedAt = cmd.ApprovedAt;
					await SaveRatios(this.localConfig, SelectedSession);
					RateMessage = "";
					submitted = true;
				}

				// just wait for a bit
				await System.Threading.Tasks.Task.Delay(2000);
			}
			// Reached on success, failure and with no session. The approving mode is always left,
			// and IsApproved becomes true only when the send succeeded.
			this.isApproving = false;
			this.IsApproved = submitted;
			this.IsWorking = false;
			raise();
		}

		private bool CanExecuteSubmit()
		{
			return isApproving && !isWorking;
		}

		public void LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords, IEnumerable<SessionRate> sessionRates, Yummy.Performance.HortAward2022 calculator)
		{
			// Clear runs first, so a null session leaves the view empty, and any other
			// non-WorkSessionVM type throws below.
			Clear();
			if (session is WorkSessionVM work)
			{
				var perfRecordList = (perfRecords ?? Enumerable.Empty<PerfWorkerPay>())
					.Where(record => record is not null)
					.ToList();
				var sessionRateList = (sessionRates ?? Enumerable.Empty<SessionRate>())
					.Where(rate => rate is not null)
					.ToList();

				SelectedSession = work;

				if (subscriptions != null)
				{
					foreach (var subscription in subscriptions)
					{
						subscription.Dispose();
					}
				}
				subscriptions = SelectedSession.UnitVMs
					.Select(a => a.RateChanged.Subscribe(unit_RateChanged))
					.ToArray();

				foreach (var unit in SelectedSession.UnitVMs)
				{
					UnitRates.Add(unit);
					// Approved rates are matched to units by UnitName; with duplicate names the
					// first one wins. An approved rate fills only units that have no rate yet.
					var approvedRate = sessionRateList.FirstOrDefault(r => r.UnitName == unit.UnitName);
					var approvedBaseRate = approvedRate?.BaseRate;
					unit.SetBaseRate(approvedBaseRate);
					if (!unit.Rate.HasValue && approvedRate?.Rate is decimal approvedUnitRate)
					{
						unit.Rate = approvedUnitRate;
					}
				}
				this.perfRecords = perfRecordList; // save it for future recalculations

				// The approval details come from the first session rate only when every rate has a
				// value. An empty list passes All, but FirstOrDefault gives null, so ApprovedAt
				// stays null and IsApproved is false.
				ApprovedBy = sessionRateList.All(a => a.Rate.HasValue) ? sessionRateList.FirstOrDefault()?.ApprovedBy : null;
				ApprovedAt = sessionRateList.All(a => a.Rate.HasValue) ? sessionRateList.FirstOrDefault()?.ApprovedAt : default(DateTimeOffset?);
				ApprovedNotes = sessionRateList.All(a => a.Rate.HasValue) ? sessionRateList.FirstOrDefault()?.Notes : null;
				IsApproved = ApprovedAt.HasValue;

				// Without a calculator, referenceRate stays null, so later setRate calls return at
				// once and no pay groups are shown.
				if (calculator == null)
				{
					PieceRateMode = null;
					isApproving = false;
					raise();
					return;
				}

				// calculate the initial values.
				referenceRate = calculator.ReferenceHourlyRate;
				var selectedWorkers = perfRecordList
					.Select(a => a.Perf)
					.Where(worker => worker is not null)
					.ToList();
				var pieceRateWorkers = calculator
					.ApplyPieceRateEligibilityFilter(selectedWorkers)
					.ToList();
				IEnumerable<IPerfWorker> filteredWorkers = calculator.ApplyFilter(selectedWorkers);
				// If the calculator's filter leaves no workers, the rate is calculated over the
				// piece-rate eligible workers instead.
				if (!filteredWorkers.Any())
				{
					filteredWorkers = pieceRateWorkers;
				}

				RateCalculation = calculator.CalculateRate(filteredWorkers, payableVariantName: work.PayableVariantName);

				// update the value on the unit grids.
				var loadedReferenceRate = referenceRate.Value * HortAward2022.PieceRateFactor;
				foreach (var unit in SelectedSession.UnitVMs)
				{
					if (!unit.Rate.HasValue && RateCalculation is not null)
					{
						unit.RateInput = $"{RateCalculation.GetPricePerUnit(loadedReferenceRate):0.00}";
					}
				}
				// Use the calculated or approved session unit rates; count-only defaults need both anyway.
				var unitRates = SelectedSession.GetRates();
				
				// The pay records get the current unit rates with the unloaded reference rate.
				for (int i = 0; i < this.perfRecords.Count; i++)
				{
					this.perfRecords[i].SetPayRate(unitRates, referenceRate.Value);
				}

				// get display for pay groups
				var payGroupDisplay = calculator.GetPayGroupDisplays(pieceRateWorkers);

				// add the pay handlers
				foreach (var item in payGroupDisplay.payGroups)
				{
					RatioedPayGroups.Add(item);
				}

				this.PrimaryPayGroup = payGroupDisplay.primaryPayGroup;

				// add the pay mode
				switch (calculator.RateHandlingMode)
				{
					case HortAward2022.RateHandlingModes.StraightRates:
						PieceRateMode = "[Straight]";
						break;
					case HortAward2022.RateHandlingModes.LoadedRates:
						PieceRateMode = "[Loaded]";
						break;
					case HortAward2022.RateHandlingModes.LevelledRates:
						PieceRateMode = "[Levelled]";
						break;
					default:
						PieceRateMode = "[Straight]";
						break;
				}
			}
			else if (session is not null)
			{
				throw new NotSupportedException("UnitRatesApprovalViewModel needs a WorkSessionVM as the ISessionStats");
			}
			isApproving = false;
			raise();
		}
		/// <summary>
		/// Notifies the properties whose setters do not notify on their own and re-queries both
		/// commands, so it must follow any change to them.
		/// </summary>
		void raise()
		{
			OnPropertyChanged("RateMessage");
			OnPropertyChanged("SelectedSession");
			OnPropertyChanged("ApprovedBy");
			OnPropertyChanged("ApprovedAt");
			OnPropertyChanged("ApprovedNotes");
			OnPropertyChanged("IsApproved");
			OnPropertyChanged("IsApproving");
			OnPropertyChanged("RateCalculation");
			OnPropertyChanged("PrimaryPayGroup");
			OnPropertyChanged("PieceRateMode");
			ApproveCommand.RaiseCanExecuteChanged();
			SubmitRateCommand.RaiseCanExecuteChanged();
		}

		async Task setRate()
		{
			// The version, session, reference rate and records are captured first. After the 100
			// ms wait the work is dropped if Clear or a new load has run since.
			long version = sessionLoadVersion;
			var session = SelectedSession;
			var currentReferenceRate = referenceRate;
			var records = perfRecords ?? new List<PerfWorkerPay>();

			if (session == null || !currentReferenceRate.HasValue)
			{
				return;
			}

			await System.Threading.Tasks.Task.Delay(100);
			if (version != sessionLoadVersion || session != SelectedSession)
			{
				return;
			}

			session.RecalculateRatios();
			// While any unit lacks a rate, every worker's pay rate is cleared with a factor of 1
			// and the pay group displays are reset to the default amount.
			if (session.UnitVMs.Any(a => !a.Rate.HasValue))
			{
				// sort out the rates on the workers
				for (int i = 0; i < records.Count; i++)
				{
					records[i].SetPayRate(null, 1M);
				}

				// zero the display data
				foreach (var item in RatioedPayGroups)
				{
					item.UpdateRate(currentReferenceRate.Value, default);
				}
			}
			else
			{
				// Use the calculated or approved session unit rates; count-only defaults need both anyway.
				var unitRates = session.GetRates();
				for (int i = 0; i < records.Count; i++)
				{
					records[i].SetPayRate(unitRates, currentReferenceRate.Value);
				}

			}
		}

		/// <summary>
		/// Reads the ratios stored under the same key that SaveRatios writes. A missing or
		/// unreadable entry gives every unit a ratio of 1.
		/// </summary>
		static (string UnitName, decimal Base_rate)[] GenerateRatios(IAppConfig localConfig, WorkSessionVM work)
		{
			IYummySerializer serializer = new JsonYummySerializer();
			var ratiosJson = localConfig.Get("workrateratios-" + work.GetRatiosKey());
			if (ratiosJson is null)
			{
				return work.UnitVMs.Select(a => (a.UnitName, 1M)).ToArray();
			}
			try
			{
				return serializer.Deserialize<(string UnitName, decimal Base_rate)[]>(ratiosJson);
			}
			catch (Exception)
			{
				return work.UnitVMs.Select(a => (a.UnitName, 1M)).ToArray();
			}
		}

		static async Task SaveRatios(IAppConfig localConfig, WorkSessionVM work)
		{
			IYummySerializer serializer = new JsonYummySerializer();
			var ratios = work.GetRatios();
			var ratiosKey = "workrateratios-" + work.GetRatiosKey();
			var ratiosJson = serializer.SerializeToString(ratios);
			localConfig.Set(ratiosKey, ratiosJson);
			await localConfig.Save();
		}

		public void Clear()
		{
			// Pending setRate calls compare this version and stop, and disposing the subscriptions
			// stops the old units from triggering recalculations.
			sessionLoadVersion++;
			if (subscriptions != null)
			{
				foreach (var subscription in subscriptions)
				{
					subscription.Dispose();
				}
				subscriptions = null;
			}
			SelectedSession = null;
			referenceRate = null;
			perfRecords = new List<PerfWorkerPay>();
			UnitRates.Clear();
			RatioedPayGroups.Clear();
			RateMessage = null;
			isApproving = false;
			IsApproved = false;
			ApprovedBy = null;
			ApprovedAt = null;
			ApprovedNotes = null;
			RateCalculation = null;
			PrimaryPayGroup = null;
			PieceRateMode = null;
			raise();
		}
	}
}
