/*
 * Backs a weekly payroll cost screen that loads contractors and locations once, fetches pay
 * periods for the chosen date range, and turns them into grouped cost breakdowns, an ex-GST total
 * and, when one contractor is picked, a contractor report. RunQuery is the entry point and has to
 * run first, because the contractor list and Contractors view it fills are read by both generation
 * and report export. The two commands share the IsWorking flag, whose setter re-evaluates both, so
 * neither can start while the other runs. Changing the date range marks earlier results as stale.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using ZensaRix.Shell.Common;
using Yummy.Alg;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.List;
using Yummy.Payroll;
using Yummy.Types;
using Environment = System.Environment;

namespace ZensaRix.Financial;

public class PayrollCostViewModel : NavigationViewModelBase, ILoadByDate {
    private IPayrollCostQuery? payrollCostQuery;
    private IContractorQuery? contractorQuery;
    private ILocationQuery? locationQuery;

    private IEnumerable<Contractor>? contractors;
    private List<PayrollContractorWeeklyCost> payrollContractorCosts;
    private bool isWorking;
    private Organisation? org;
    private string? reportsPath;
    /// <summary>
    /// Flat cost lists kept from the last generation; each is regrouped by ExpenseCost.Combine into
    /// its matching observable collection.
    /// </summary>
    private List<BasicCost> fullActivityCosts = new List<BasicCost>();
    private List<BasicCost> detailedCosts = new List<BasicCost>();
    private ContractorPayrollReport? activeContractorReport;

    /// <summary>
    /// Sets up only the date range; the queries, organisation and commands stay null, so the
    /// commands and query methods cannot be used on an instance built this way.
    /// </summary>
    public PayrollCostViewModel() {
        DateRange = new DateRangeViewModel(DateRangeViewModel.DateRangeMode.Week, DayOfWeek.Monday);
        DateRange.SetToLastWeek();
        payrollContractorCosts = [];
    }

    public PayrollCostViewModel(IPayrollCostQuery payrollCostQuery, IContractorQuery contractorQuery, ILocationQuery locq, Organisation org) {
        this.payrollCostQuery = payrollCostQuery;
        this.contractorQuery = contractorQuery;
        this.locationQuery = locq;
        this.org = org;
        this.Title = "Costs";
        payrollContractorCosts = [];
        // %Desktop% is a token, not a real folder; ExecuteOpenReports swaps it for the user's
        // desktop directory before opening.
        reportsPath = @"%Desktop%\Reports\";
        ReportsReady = false;
        DateRange = new DateRangeViewModel(DateRangeViewModel.DateRangeMode.Week, DayOfWeek.Monday);
        DateRange.SetToLastWeek();
        DateRange.PropertyChanged += DateRange_PropertyChanged;

        GenerateCommand = new DelegateCommand<string>(ExecuteGenerate, CanExecuteGenerate);
        RunReportsCommand = new DelegateCommand<string>(ExecuteRunReports, CanExecuteRunReports);
        OpenReportsCommand = new DelegateCommand(ExecuteOpenReports);
        ChartTitle = "unloaded";                
        FullCostTotal = null;
        IsGenerated = false;
        ForceRefresh = false;
    }

    public DateRangeViewModel DateRange { get; private set; }
    public ObservableCollection<ExpenseCost> FullActivityExp { get; private set; } = new ObservableCollection<ExpenseCost>();
    public ObservableCollection<ExpenseCost> DetailedExp { get; private set; } = new ObservableCollection<ExpenseCost>();
    public ListCollectionView Contractors { get; private set; }
    public List<Location> Locations { get; private set; }
    /// <summary>
    /// Setting IsWorking also republishes IsGenerated, which has no notification of its own, and
    /// re-queries both commands' CanExecute through raise.
    /// </summary>
    public bool IsWorking { get => isWorking; private set { isWorking = value; this.raise(); } }
    public bool IsGenerated { get; private set; }
    public string ChartTitle { get; private set; }
    public decimal? FullCostTotal { get; private set; }
    public string RunningReportsMessage { get; private set; }
    public bool ReportsReady { get; private set; }
    public bool ForceRefresh { get; set; }
    private ObservableCollection<IBusinessPayrollReport> businessPayrollReports = new();

    public ContractorPayrollReport? ContractorReport {
        get => activeContractorReport; set {
            activeContractorReport = value;
            OnPropertyChanged(nameof(ContractorReport));
            OnPropertyChanged(nameof(HasContractorReport));
        }
    }

    public bool HasContractorReport => activeContractorReport != null;

    private object? selectedItem;

    public object? SelectedItem { get => selectedItem; set => selectedItem = value; }

    public DelegateCommand<string> GenerateCommand { get; private set; }
    public DelegateCommand<string> RunReportsCommand { get; private set; }
    public DelegateCommand OpenReportsCommand { get; private set; }

    /// <summary>
    /// Async void, so exceptions from the query are not observed by the caller; they are caught
    /// here and IsWorking is reset.
    /// </summary>
    private async void ExecuteGenerate(string arg) {
        IsGenerated = false;
        IsWorking = true;
        FullActivityExp.Clear();
        DetailedExp.Clear();
        var dropCon = Contractors.CurrentItem as Contractor;
        // The 'All' entry carries Id -1, so selecting it, or having no current item, yields null,
        // meaning no contractor filter.
        var contractorId = dropCon == null || dropCon.Id == -1 ? (int?)null : dropCon.Id;
        ContractorReport = null;

        try {
        //Get the Pay period
        var payPeriods = await payrollCostQuery!.GetPayPeriodsAsync(DateRange.StartDate, DateRange.EndDate);
        //Filter for the contractors we need
        List<PayrollCosts> thesePayPeriods;
        if (contractorId != null) {
            // Pay periods are matched to the contractor through EntityId.
            thesePayPeriods = payPeriods.Where(a => a.EntityId == contractorId).ToList();
        } else {
            thesePayPeriods = payPeriods.ToList();
        }
        //Get the More General Info 
        var businessPayReports = PayrollCosts.ToBusinessReports(PayrollCosts.Combine(thesePayPeriods), contractors!, gstRate: 0.1m, superRate: 0.011m);
        foreach (var costItem in businessPayReports) {
            businessPayrollReports.Add(costItem);
        }
        //Get the more detailed cost information
        detailedCosts = businessPayReports.SelectMany(a => a.CostCentres.Costs.Select(c => new BasicCost(c.CostTypeName + " " + c.ActivityName, c.CostTypeId, c.LocationId ?? 0, c.DivisionCode, c.Cost))).ToList();
        DetailedExp.Clear();
        foreach (var costSect in ExpenseCost.Combine(detailedCosts)) {
            DetailedExp.Add(costSect);
        }

        //Get the fulll cost breakdown
        fullActivityCosts = businessPayReports.SelectMany(b => b.GetFullCostBreakdown()).ToList();
        FullActivityExp.Clear();
        foreach (var costItem in ExpenseCost.Combine(fullActivityCosts)) {
            FullActivityExp.Add(costItem);
        }
        // The total is the sum of each report's ex-GST cost, and 0 when there are no reports.
        FullCostTotal = businessPayReports.Sum(a => a.CostExGst);
        if (contractorId != null) {
            // A contractor report is built only for a single selected contractor, for the week
            // derived from the range start, from the same detailed costs re-expressed as location
            // costs.
            var payPrc = new PayrollContractorWeeklyCost(contractorId.Value, YummyWeek.FromDate(DateRange.StartDate), 0.1m, detailedCosts.Select(a=>new LocationCost(a.Label,a.LocationId,a.Cost)).ToList());
            // First finds the contractor because every dropdown entry except the -1 sentinel comes
            // from this same contractors sequence.
            var ctr = contractors!.First(a => a.Id == contractorId.Value);
            ContractorReport = PayrollContractorFunctions.MapToContractorReport(payPrc, ctr);
        }

        // ChartTitle and FullCostTotal have plain setters, so their changes are announced here;
        // IsGenerated is announced when IsWorking is reset in finally.
        OnPropertyChanged(nameof(ContractorReport));
        OnPropertyChanged(nameof(ChartTitle));
        OnPropertyChanged(nameof(FullCostTotal));
        IsGenerated = true;
        } catch (Exception) {
        } finally {
            IsWorking = false;
        }
    }

    private bool CanExecuteGenerate(string arg) {
        // Both commands are disabled while any generation or export is running.
        return (this.isWorking == false);
    }

    private async void ExecuteRunReports(string arg) {
        //get the contractor if selected
        ReportsReady = false;
        OnPropertyChanged(nameof(ReportsReady));
        IsWorking = true;

        var dropCon = Contractors.CurrentItem as Contractor;
        var contractorId = dropCon == null || dropCon.Id == -1 ? (int?)null : dropCon.Id;

        YummyWeek week = YummyWeek.FromDate(DateRange.StartDate);
        // One export per week, stepping from the week of the start date until a week's date
        // reaches EndDate, with the progress message updated before each.
        while (week.Date < DateRange.EndDate) {
            RunningReportsMessage = string.Format("Exporting costs for {0}", week);
            OnPropertyChanged(nameof(RunningReportsMessage));
            await exportWeek(week: week, contractorId: contractorId);
            week = week.GetNextWeek();
        }

        ReportsReady = true;
        OnPropertyChanged(nameof(ReportsReady));

        IsWorking = false;
        this.RunningReportsMessage = "Exported to " + reportsPath;
        OnPropertyChanged(nameof(RunningReportsMessage));
        // The completion message is cleared after four seconds; IsWorking is already false, so the
        // commands are usable during the wait.
        await Task.Delay(4000);
        this.RunningReportsMessage = "";
        OnPropertyChanged(nameof(RunningReportsMessage));
    }

    private async Task exportWeek(YummyWeek week, int? contractorId) {
        string folderPath = reportsPath + getWeekFolderName(week: week, orgCode: org!.Code);
    }

    #region Tax Export Methods
    /// <summary>
    /// Each cost becomes one row: its expense first, then one cost cell per entry in LocationCosts,
    /// in that order.
    /// </summary>
    private static IEnumerable<object> payrollCostsToReportRows(IEnumerable<PayrollCost> payrollCosts) {
        //first cell
        foreach (var pCost in payrollCosts) {
            var thisRow = new List<object>() { pCost.Expense };
            foreach (var locCost in pCost.LocationCosts) {
                thisRow.Add(locCost.Cost);
            }
            yield return thisRow;
        }
        yield break;
    }

    /// <summary>
    /// The folder name is the organisation code, then '_PayrollCosts_', then the week date as
    /// yyyy-MM-dd; exportWeek appends it to reportsPath.
    /// </summary>
    private static string getWeekFolderName(YummyWeek week, string orgCode) {
        return string.Format("{0}_PayrollCosts_{1}", orgCode, week.Date.ToString("yyyy-MM-dd"));
    }
    #endregion
    private bool CanExecuteRunReports(string arg) {
        return (this.isWorking == false);
    }

    private void ExecuteOpenReports() {
        try {
            // UseShellExecute lets the shell open the folder path; without it, Process.Start tries
            // to run the path as an executable.
            Process.Start(
                new ProcessStartInfo(this.reportsPath!.Replace("%Desktop%",
                        Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory))) {
                    UseShellExecute = true
                });
        } catch (Exception) {           
        }
    }

    public async override void OnNavigatedTo() {
        base.OnNavigatedTo();
    }
    public async Task RunQuery(DateTime date) {
        OnPropertyChanged(nameof(DateRange));
        if (contractors == null) { await this.getLists(); }
        // ExecuteGenerate is async void, so RunQuery completes before generation finishes, and the
        // results arrive later through property notifications.
        ExecuteGenerate(null);
    }

    private async Task getLists() {
        contractors = await contractorQuery!.GetAllAsync();
        // Contractors are sorted by name and an 'All' entry with Id -1 is put first; both commands
        // treat that id as no filter.
        var contractorList = new List<Contractor>(from a in contractors orderby a.ContractorName select a);
        contractorList.Insert(0, Contractor.CreateEmpty(-1, "All"));
        Contractors = new ListCollectionView(contractorList);
        OnPropertyChanged(nameof(Contractors));

        var locations = await this.locationQuery!.GetAllAsync();
        Locations = new List<Location>(locations);
        // Inserting at index 0 twice leaves Global (0) first and Unknown (-1) second, ahead of the
        // queried locations.
        Locations.Insert(0, new(-1, "Unknown"));
        Locations.Insert(0, new(0, "Global"));
        OnPropertyChanged(nameof(Locations));
    }

    private void DateRange_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        // Any date range change marks results as stale and notifies directly, since IsGenerated
        // has no notifying setter.
        IsGenerated = false;
        base.OnPropertyChanged(nameof(IsGenerated));
    }

    private void raise() {
        OnPropertyChanged(nameof(IsGenerated));
        OnPropertyChanged(nameof(IsWorking));
        GenerateCommand.RaiseCanExecuteChanged();
        RunReportsCommand.RaiseCanExecuteChanged();
    }

    private async Task<IEnumerable<PayrollCosts>> getCosts(DateTime start, DateTime end, int? contractorId = default) {
        return await payrollCostQuery!.GetPayPeriodsAsync(start, end);
    }
}
