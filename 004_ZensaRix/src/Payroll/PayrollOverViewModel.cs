/*
 * Lists payroll weeks from the last 13 months, newest first, and lets the user pay the pending
 * employee pays for a chosen week. RunQuery builds one PayrunWithPendingVM per week, and it caches
 * all locations for later filtering. Moving the current week in Summaries refills the pending
 * pays, the active locations, the piece rates and the payment date from that week. The location
 * combo and the grid selection narrow which pays are shown or paid. Generate sends a whole-week or
 * partial payroll command, polls its status every three seconds until it completes, then reloads
 * everything.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.Central;
using Yummy.Types;
using Yummy.Contractors;
using Yummy.Client.UI;
using Yummy.Payroll;
using Yummy.Payroll.Sessions;
using Yummy.Performance;
using Yummy.List;
using ZensaRix.Shell.Common;
namespace ZensaRix.Payroll;

public class PayrollOverViewModel:NavigationViewModelBase
{
  private readonly FarmAppSettings farmApp;
  private readonly IMessageStream messageStream;
  private readonly IPayrunQuery payrunQuery;
  private readonly IContractorQuery contractorQuery;
  private readonly CommandWebQuery commandQuery;
  private readonly ISessionQuery sessionQuery;
  private readonly ILocationQuery locationQuery;
  /// <summary>
  /// Backing store for the Summaries view; the view's current item becomes Summary.
  /// </summary>
  private ObservableCollection<PayrunWithPendingVM> summaries;
  private PayrunWithPendingVM? summary;

  /// <summary>
  /// Sets only the title and an empty Summaries view; commands, PaysPending and LocationVM stay
  /// unassigned on this path.
  /// </summary>
  public PayrollOverViewModel()
  {
    this.Title = "Pay Run";
    summaries = new ObservableCollection<PayrunWithPendingVM>();
    this.Summaries = new ListCollectionView(summaries);
  }

  public PayrollOverViewModel(
    FarmAppSettings farmApp,
    IMessageStream messageStream,
    IPayrunQuery payrunQuery,
    IContractorQuery contractorQuery,
    CommandWebQuery commandQuery,
    ISessionQuery sessionQuery,
    ILocationQuery locationQuery)
  {
    this.farmApp = farmApp;
    this.messageStream = messageStream;
    this.payrunQuery = payrunQuery;
    this.contractorQuery = contractorQuery;
    this.commandQuery = commandQuery;
    this.sessionQuery = sessionQuery;
    this.locationQuery = locationQuery;
    this.Title = "Pay Run";
    // Prism re-queries these CanExecute predicates only when RaiseCanExecuteChanged is called,
    // which the code does after each relevant state change.
    this.UnlockPayrunCommand = new DelegateCommand(new Action(this.ExecuteUnlockPayrun), new Func<bool>(this.CanExecuteUnlockPayrun));
    this.GenerateCommand = new DelegateCommand(new Action(this.ExecuteGenerate), new Func<bool>(this.CanExecuteGenerate));
    this.ReloadCommand = new DelegateCommand(new Action(this.ExecuteReload), new Func<bool>(this.CanReload));
    this.EppsSelectedCommand = new DelegateCommand<object>(new Action<object>(this.ExecuteEppsSelected));
    this.summaries = new ObservableCollection<PayrunWithPendingVM>();
    this.Summaries = new ListCollectionView(summaries);
    // Attached before any RunQuery, so RunQuery's MoveCurrentToPosition triggers the week load
    // below.
    this.Summaries.CurrentChanged += Summaries_CurrentChanged;
    paysPending = new ObservableCollection<EmployeePayPendingLocation>();
    this.PaysPending = new ListCollectionView(paysPending);
    selectedEpps = null;
    LocationVM = new FancyLocationVM(farmApp.Org);
    LocationVM.CurrentChanged.Subscribe(LocationVM_CurrentChanged);
  }

  /// <summary>
  /// Runs on every change of selected week and awaits network loads, so later steps see whatever
  /// Summary the awaited loads left behind.
  /// </summary>
  private async void Summaries_CurrentChanged(object? sender, EventArgs e)
  {
    this.Summary = this.Summaries.CurrentItem as PayrunWithPendingVM;
    this.GenerateCommand.RaiseCanExecuteChanged();
    this.UnlockPayrunCommand.RaiseCanExecuteChanged();
    // Cleared before the null check so that deselecting a week also empties the grid.
    paysPending.Clear();

    if (Summary == null)
    {
      return;
    }

    this.ActiveLocations.Clear();

    // True while the following week's date is still ahead of now. For example, if a week's Date is
    // day D and the next week's Date is D+7, the lock stays on until D+7 passes.
    PayWeekNotEndedLock =
      Payrun!.PayrollWeek.GetNextWeek().Date > DateTime.Now;

    PaysPending.MoveCurrentTo(null);

    // Shares the summary's own collection, so rows that LoadSessions adds later show up here
    // without reassignment.
    PieceRates = Summary!.PieceRates;
    OnPropertyChanged("PieceRates");
    OnPropertyChanged("HasMissingPieceRates");

    // The payrun's stored date is kept if payslips already exist, or if the week ended more than
    // 14 days ago. Otherwise the default is two days from today. Example: today is the 20th and
    // the week ended on the 10th, which is after the 6th, so the date becomes the 22nd.
    PaymentDate = Summary.Payrun.PayslipCount > 0
      ? Summary.Payrun.PaymentDate
      : (Summary.Payrun.PayrollWeek.EndDate < DateTime.Today.AddDays(-14)) 
        ? Summary.Payrun.PaymentDate
        : DateTime.Today.AddDays(2);

    PaymentDate=DateTime.SpecifyKind(PaymentDate, DateTimeKind.Unspecified);

    RaisePropertyChanged("PaymentDate");

    // Returns at once if the pending pays are already loaded, or shares the in-flight task if
    // another caller started the load.
    await Summary.LoadPending();

    foreach (var epp in Summary.PaysPending)
    {
      paysPending.Add(epp);
    }

    // Refresh ActiveLocations from this summary's PaysPending
    var locIds = Summary.PaysPending.SelectMany(a=>a.LocationIds).Distinct().ToList();
    // allLocations is filled by RunQuery; this lookup depends on that having run first.
    var locations = allLocations
      .Where(l => locIds.Contains(l.Id));
    // Sentinel entry with Id -1 heads the list as the "ALL" choice.
    this.ActiveLocations.Add(new Location(-1, "ALL", null, null, null, null, null, false));
    foreach (var location in locations)
      this.ActiveLocations.Add(location);

    // Sync the location combo to match this summary
    if (allLocations != null)
    {
      LocationVM.SetActive(locIds.ToArray());
    }

    // The flag is false only while a session load is in progress; otherwise sessions are
    // re-fetched on each selection, and LoadSessions clears PieceRates first.
    if (Summary.CanLoadSessions)
    {
      await Summary.LoadSessions();
    }
    this.OnPropertyChanged("HasMissingPieceRates");
    this.GenerateCommand.RaiseCanExecuteChanged();
  }
  /// <summary>
  /// An empty id array means no filter, so every pending pay passes. Otherwise a pay is kept if any
  /// of its location ids is selected. Example: with [3] selected, a pay at [1,3] stays and a pay at
  /// [2] is dropped. The row selection is reset to "Pay all" because the old rows may be filtered
  /// out.
  /// </summary>
  private void LocationVM_CurrentChanged(int[] locIds)
  {
    paysPending.Clear();

    if (Summary == null)
      return;

    var filtered = Summary.PaysPending.Where(a => a.LocationIds.Any(l => locIds.Contains(l)) || locIds.Length == 0);

    foreach (var pay in filtered)
    {
      paysPending.Add(pay);
    }

    SelectedEppsMessage = $"Pay all";
    selectedEpps = null;
  }

  public ListCollectionView Summaries { get; private set; }
  public ObservableCollection<Location> ActiveLocations { get; private set; }= new ObservableCollection<Location>();

  /// <summary>
  /// Also notifies Payrun and Pending, since both read through the current summary.
  /// </summary>
  public PayrunWithPendingVM? Summary
  {
    get
    {
      return this.summary;
    }
    set
    {
      this.summary = value;
      this.OnPropertyChanged("Summary");
      this.OnPropertyChanged("Payrun");
      this.OnPropertyChanged("Pending");
    }
  }

  public PayrunSummary? Payrun
  {
    get
    {
      return summary?.Payrun;
    }
  }

  public PayrunSummary? Pending => summary?.Pending;

  private bool payWeekNotEndedLock = false;

  public bool PayWeekNotEndedLock
  {
    get
    {
      return payWeekNotEndedLock;
    }
    set
    {
      payWeekNotEndedLock = value;
      OnPropertyChanged("PayWeekNotEndedLock");
    }
  }

  private string? generationMessage;

  public string? GenerationMessage
  {
    get
    {
      return generationMessage;
    }
    set
    {
      generationMessage = value;
      OnPropertyChanged("GenerationMessage");
      OnPropertyChanged("HasGenerationMessage");
    }
  }

  public bool HasGenerationMessage => !string.IsNullOrEmpty(generationMessage);

  private bool isGenerating = false;
  /// <summary>
  /// Generate is re-evaluated on each change because CanExecuteGenerate rejects while generating.
  /// </summary>
  public bool IsGenerating
  {
    get
    {
      return isGenerating;
    }
    set
    {
      isGenerating = value;
      OnPropertyChanged("IsGenerating");
      this.GenerateCommand.RaiseCanExecuteChanged();
    }
  }

  public ListCollectionView PaysPending { get; private set; }
  private ObservableCollection<EmployeePayPendingLocation> paysPending;
  /// <summary>
  /// Null means the whole pending list is paid; otherwise only these rows are paid.
  /// </summary>
  private EmployeePayPendingLocation[]? selectedEpps;

  private string? selectedEppsMessage;
  public string? SelectedEppsMessage
  {
    get
    {
      return selectedEppsMessage;
    }
    set
    {
      selectedEppsMessage = value;
      OnPropertyChanged("SelectedEppsMessage");
      OnPropertyChanged("HasSelectedMessage");
    }
  }

  /// <summary>
  /// True if any piece rate has no rate value; an empty list gives false.
  /// </summary>
  public bool HasMissingPieceRates
  {
    get
    {
      return this.PieceRates.Any(p => !p.Rate.HasValue);
    }
  }

  public bool HasSelectedMessage => !string.IsNullOrEmpty(selectedEppsMessage);

  public ObservableCollection<PieceRate> PieceRates { get; private set; } = new ObservableCollection<PieceRate>();

  /// <summary>
  /// Internal cache of all locations — populated in RunQuery.
  /// Used to filter active locations per payrun without re-calling the DB.
  /// </summary>
  public List<Location> allLocations;


  public FancyLocationVM LocationVM { get; private set; }

  public DateTime PaymentDate { get; set; }
  /// <summary>
  /// Incremented by each RunQuery; an older run compares against it and stops its follow-up loads
  /// once a newer run has started.
  /// </summary>
  private int loadCount = 0;
  private bool isLoading = false;
  public DelegateCommand UnlockPayrunCommand { get; private set; }
  public DelegateCommand GenerateCommand { get; private set; }
  public DelegateCommand ReloadCommand { get; private set; }
  public DelegateCommand<object> EppsSelectedCommand { get; private set; }

  /// <summary>
  /// Only clears the local lock flag; nothing is sent.
  /// </summary>
  private async void ExecuteUnlockPayrun()
  {
    PayWeekNotEndedLock = false;
  }
  private bool CanExecuteUnlockPayrun()
  {
    return this.Summary != null;
  }
  /// <summary>
  /// Stops if no week is selected or a command id is still being tracked. Each pay is sent with its
  /// employee/contractor pair as an expectation. When rows are selected, only those employees go in
  /// a partial command.
  /// </summary>
  private async void ExecuteGenerate()
  {
    DateTime newPayDate = DateTime.SpecifyKind(this.PaymentDate, DateTimeKind.Unspecified);
    if (this.Summary == null)
      return;

    if (this.processingCommand != null)
      return;

    // Captured so the removal after sending targets the week the command was built for, even if
    // the selection changes during the await.
    var currentSummary = this.Summary;

    GenerationMessage = "Beginning operation...";
    IsGenerating = true;
    ResultMessage result;
    IYummyQueuedCommand sent;
    if (selectedEpps != null && selectedEpps.Length > 0)
    {
      var employeeIds = selectedEpps.Select(a => a.EmployeeId).ToArray();
      var expectations = selectedEpps.Select(a=>new PayrollEmployeeContractorExpectation(a.EmployeeId,a.ContractorId)).ToArray();
      var cmd = new ProcessSomePayslipsCommand(Guid.NewGuid(), Summary.Payrun.PayrollWeek.Date, employeeIds, newPayDate,expectations);
      sent = cmd;
      result = await messageStream.SendAsync(cmd);
    }
    else
    {
      var expectations=Summary.PaysPending.Select(a=>new PayrollEmployeeContractorExpectation(a.EmployeeId,a.ContractorId)).ToArray();
      var cmd =new ProcessPayrollCommand(Guid.NewGuid(), Summary.Payrun.PayrollWeek.Date, newPayDate,expectations);
      sent = cmd;
      result =
        await messageStream.SendAsync(cmd);
    }

    // The returned command id is tracked and polled; the paid rows are removed locally from that
    // week's pending list.
    if (result.Success)
    {
      this.processingCommand = sent.Id;
      GenerationMessage = "Beginning operation...";
      IsGenerating = true;
      this.activeCheckingTask = keepCheckingCurrentCommandUntilItsDone();

      if (selectedEpps != null)
      {
        var our=selectedEpps;
        PaysPending.MoveCurrentTo(null);
        currentSummary.GetRidOfThese(our);
      }
    }
    else
    {
      // Shows a generic notice, then the returned message, for two seconds each, then re-enables
      // Generate.
      GenerationMessage = "Something went wrong...";
      await Task.Delay(2000);
      GenerationMessage = result.Message;
      await Task.Delay(2000);
      GenerationMessage = null;
      IsGenerating = false;
    }
  }

  /// <summary>
  /// Every pay in scope, the selected rows or else the whole pending list, must report CanGenerate.
  /// All() on an empty list is true.
  /// </summary>
  private bool CanExecuteGenerate()
  {
    if (this.Summary == null)
      return false;

    if (this.processingCommand != null)
      return false;

    if(isGenerating)
      return false;
      
    if ((selectedEpps ?? this.Summary.PaysPending.ToArray()).All(employee => employee.CanGenerate))
    {
      return true;
    }

    return false;
  }
  private async void ExecuteReload()
  {
    await RunQuery();
  }

  private bool CanReload()
  {
    return !isLoading;
  }

  /// <summary>
  /// Expects an IList of EmployeePayPendingLocation, such as a grid's selected items. Cast throws
  /// if any item is another type. A non-list or an empty list reverts to "Pay all".
  /// </summary>
  private void ExecuteEppsSelected(object param)
  {
    EmployeePayPendingLocation[]? eppsToPay = null;

    var n = param as System.Collections.IList;
    if (n != null)
    {
      eppsToPay = n.Cast<EmployeePayPendingLocation>().ToArray();
    }

    if (eppsToPay == null || eppsToPay.Length == 0)
    {
      SelectedEppsMessage = $"Pay all";
      selectedEpps = null;
    }
    else
    {
      SelectedEppsMessage = $"Pay {eppsToPay.Length} selected";
      selectedEpps = eppsToPay;
    }
    this.GenerateCommand.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// Weeks missing from the query result get a zero-count summary with the default pay date, so
  /// every week in the range has an entry.
  /// </summary>
  public async Task RunQuery()
  {
    loadCount++;
    isLoading = true;
    this.ReloadCommand.RaiseCanExecuteChanged();
    int currentLoadCount = loadCount;
    var start = YummyWeek.FromDate(DateTime.Now.AddMonths(-13));
    var end = YummyWeek.FromDate(DateTime.Today);
    var lw = end.GetLastWeek();
    var weeks = start.EachWeekUpTo(end).OrderByDescending(a => a.Date);

    // Cleared before the awaits, so the list is empty while loading.
    summaries.Clear();

    // 1. Fetch all locations once — cached for filtering per payrun
    Task<IEnumerable<Location>> tLoc = locationQuery.GetAllAsync();

    Task<IEnumerable<PayrunSummary>> t = payrunQuery.GetPayrunSummariesAsync(start,end, false);

    var summs = await t;

    this.allLocations = (await tLoc).ToList();
    this.LocationVM.LoadAll(allLocations);

    foreach (var week in weeks)
    {
      var sum = summs.FirstOrDefault(a => a.PayrollWeek == week);

      if (sum == null)
        sum = new PayrunSummary(PayrunSummary.GetDefaultPayDate(week), week, 0, 0, 0);

      summaries.Add(new PayrunWithPendingVM(sum, payrunQuery,sessionQuery));
    }

    isLoading = false;

    _ = afterPageLoadsSeeWhatsGoingOn();
    this.ReloadCommand.RaiseCanExecuteChanged();
    // Index 0 is the newest week, so position 1 selects the week before it. This fires
    // Summaries_CurrentChanged.
    if (summaries.Count > 1)
      this.Summaries.MoveCurrentToPosition(1);

    if (loadCount != currentLoadCount)
      return;

    // Preloads neighbouring weeks in the order index 1, index 0, then index 2. The loop below runs
    // only for i = 2. The load count is rechecked between awaits so a newer reload can cut this
    // off.
    if (summaries.Count > 2)
    {
      await this.summaries[1].LoadPending();
    }

    if (loadCount != currentLoadCount)
      return;

    if (summaries.Count > 1)
    {
      await this.summaries[0].LoadPending();
    }
    for (int i = 2; i < summaries.Count && i < 3; i++)
    {
      if (loadCount != currentLoadCount)
        break;

      await this.summaries[i].LoadPending();
    }

  }

  /// <summary>
  /// Starts as Guid.Empty rather than null, so Generate stays disabled until
  /// checkIfThereIsAPayrollCommandRunning sets a real id or clears it.
  /// </summary>
  private Guid? processingCommand = Guid.Empty;
  private Task? activeCheckingTask;
  /// <summary>
  /// Returns true while the tracked command is still running. A missing status is treated as
  /// finished and stops tracking, and an empty log is shown as "Command queued...".
  /// </summary>
  private async Task<bool> checkCurrentCommand()
  {
    var r = await commandQuery.GetCommandStatusAsync(processingCommand!.Value);

    if (r.HasValue)
    {
      string msg = string.IsNullOrEmpty(r.Value.Log) ? "Command queued..." : r.Value.Log;
      IsGenerating = !r.Value.completed;
      GenerationMessage = msg;
      if (!isGenerating)
        processingCommand = null;
      return isGenerating;
    }
    else
    {
      processingCommand = null;
      return false;
    }
  }

  /// <summary>
  /// Polls every three seconds until the command reports completion. It then reloads without
  /// awaiting and clears the message on the thread pool ten seconds later.
  /// </summary>
  private async Task keepCheckingCurrentCommandUntilItsDone()
  {
    bool running = true;
    while (running)
    {
      await Task.Delay(3000);
      running = await checkCurrentCommand();
    }

    IsGenerating = false;
    _ = RunQuery();
    Task.Run(async () => // Run in a separate thread
      {
      await Task.Delay(10000);
      GenerationMessage = "";
    });
  }

  /// <summary>
  /// Looks only for ProcessPayrollCommand entries and adopts the first one found, restoring the
  /// generating state after a reload or navigation.
  /// </summary>
  private async Task<bool> checkIfThereIsAPayrollCommandRunning()
  {
    var peeked = await commandQuery.PeekProcessingAsync(typeof(ProcessPayrollCommand));
    var curr = peeked.FirstOrDefault();

    if (curr != null)
    {
      processingCommand = curr.CommandId;
      IsGenerating = true;
      GenerationMessage = curr.StatusMessage;
    }
    else
    {
      processingCommand = null;
      IsGenerating = false;
      GenerationMessage = "";
    }
    return isGenerating;
  }

  /// <summary>
  /// Proceeds when no polling task exists or the stored task's status is Running. Any other status
  /// returns without peeking.
  /// </summary>
  private async Task afterPageLoadsSeeWhatsGoingOn()
  {
    var task = activeCheckingTask;
    if (task != null && task.Status != TaskStatus.Running)
    {
      return;
    }

    if (await checkIfThereIsAPayrollCommandRunning())
    {
      activeCheckingTask = keepCheckingCurrentCommandUntilItsDone();
    }
  }

  void raise()
  {
    OnPropertyChanged("IsGenerating");
    this.GenerateCommand.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// Loads only on the first navigation; after that, the Reload command refreshes the data.
  /// </summary>
  public override async void OnNavigatedTo()
  {

    if (loadCount == 0)
    {
      await RunQuery();
    }
  }

}

/// <summary>
/// Wraps one week's payrun summary and loads its pending pays and piece rates on demand, keeping
/// each in its own collection.
/// </summary>
public class PayrunWithPendingVM:BindableBase
{
  IPayrunQuery payrunQuery;
  ISessionQuery sessionQuery;
  PayrunSummary payrun;
  PayrunSummary? pending;
  ObservableCollection<EmployeePayPendingLocation> paysPending;
  bool isLoading;
  bool isLoadingSessions;
  Task? loadPendingTask;

  public ObservableCollection<PieceRate> PieceRates { get; private set; } = new ObservableCollection<PieceRate>();

  public PayrunWithPendingVM(PayrunSummary payrun,IPayrunQuery payrunQuery, ISessionQuery sessionQuery)
  {
    this.payrun = payrun;
    this.payrunQuery = payrunQuery;
    this.sessionQuery = sessionQuery;
    this.paysPending = new ObservableCollection<EmployeePayPendingLocation>();
    pending = null;
  }

  public PayrunSummary Payrun
  { 
    get
    {
      return this.payrun;
    }
    private set
    {
      this.payrun = value;
      OnPropertyChanged("Payrun");
    }
   }

  public PayrunSummary? Pending
  {
    get
    {
      return this.pending;
    }
    private set
    {
      this.pending = value;
      OnPropertyChanged("Pending");
    }
  }

  public ObservableCollection<EmployeePayPendingLocation> PaysPending { 
    get
    {
      return paysPending;
    }
   }
  
  public bool IsLoading
  { get
    {
      return this.isLoading;
    }
    private set
    {
      this.isLoading = value;
      OnPropertyChanged("IsLoading");
    }
   }
  
  /// <summary>
  /// True only before the pending pays have been loaded and while no load is running.
  /// </summary>
  public bool CanLoad => !isLoading && pending == null;

  public bool IsLoadingSessions
  {
    get
    {
      return this.isLoadingSessions;
    }
    private set
    {
      this.isLoadingSessions = value;
      OnPropertyChanged("IsLoadingSessions");
    }
  }

  public bool CanLoadSessions => !isLoadingSessions;

  /// <summary>
  /// A finished load (pending not null) is never repeated. A running load's task is handed to every
  /// concurrent caller, so only one request runs at a time.
  /// </summary>
  public Task LoadPending()
  {
    if (pending != null)
      return Task.CompletedTask;

    if (isLoading)
      return loadPendingTask!;

    loadPendingTask = loadPendingInternal();
    return loadPendingTask;
  }

  /// <summary>
  /// Pays are sorted by contractor name, then employee id. The same ordering builds the Pending
  /// totals and fills the collection, so both match.
  /// </summary>
  private async Task loadPendingInternal()
  {
    this.IsLoading = true;

    this.paysPending.Clear();

    var val = await payrunQuery.GetEmployeesPayPendingLocationAsync(payrun.PayrollWeek);

    var orderedPays = val.OrderBy(a => a.ContractorName).ThenBy(b => b.EmployeeId);

    var pend= PayrunSummary.FromPaysPending(payrun.PayrollWeek, orderedPays);
    this.Pending = pend;

    foreach (var pay in orderedPays)
    {
      this.paysPending.Add(pay);
    }

    this.IsLoading = false;
  }

  /// <summary>
  /// Queries sessions one day at a time, from StartDate through EndDate inclusive; a seven-day week
  /// makes seven sequential calls. Each unit of each daily session becomes one PieceRate with id
  /// -1.
  /// </summary>
  public async Task LoadSessions()
  {
    if (!CanLoadSessions)
      return;

    IsLoadingSessions = true;
    this.PieceRates.Clear();

    var workDate = payrun.PayrollWeek.StartDate;

    while (workDate <= payrun.PayrollWeek.EndDate)
    {
      var sessions = await sessionQuery.GetSessionsAsync(workDate);
      
      var dailySessions=WorkSessionVM.GetDailySessions(sessions.Result);
      foreach (WorkSessionVM sessionVM in dailySessions)
      {
        foreach (var unit in sessionVM.UnitVMs)
        {
          PieceRate item = new PieceRate(-1, sessionVM.WorkDate, sessionVM.DivisionCode, sessionVM.DivisionName,
            sessionVM.LocationId, sessionVM.LocationName, sessionVM.ActivityId, sessionVM.ActivityName,
            sessionVM.SessionTitle,unit.UnitName, unit.PayableQty,
            unit.Rate, unit.PayBy, unit.PayableVariantName, null,null,null);

          PieceRates.Add(item);
        }
      }
      workDate=workDate.AddDays(1);
    }
    IsLoadingSessions = false;
  }

  /// <summary>
  /// Removes by equality; entries not in the list are ignored.
  /// </summary>
  public void GetRidOfThese(EmployeePayPendingLocation[] eppsToGo)
  {
    foreach (var epp in eppsToGo)
    {
      paysPending.Remove(epp);
    }
  }
}
