/*
 * Drives a payroll reporting screen where a period picker and a contractor list choose which
 * payslips are loaded, and reports turn those payslips into a preview, a printout, an exported
 * file or a CSV aggregate. Each change of period or current contractor goes through runQuery,
 * which loads the lookup lists on first use, then loads payslips plus the GST and super rates for
 * the period end into slips, gstRate and superRate. Previewing a report in ExecuteSelected fills
 * the viewer and keeps a second copy in printFlow, which the "wpf" print path in ExecuteDoReport
 * needs. periodVM.IsWorking, set under lockObj, blocks overlapping queries and disables the report
 * commands. No query runs until OnNavigatedTo has set hasBegun.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Payroll.Reporting;
using Yummy.Reporter;
using Yummy.Reporter.Payroll;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Shell.Reports;
using System.Windows.Documents;

namespace ZensaRix.Payroll;

public class PayrollReportingViewModel : NavigationViewModelBase
{
    /// <summary>
    /// Key passed to RegularPrinter by the printer chooser and by both print paths, so all of them
    /// use the same printer setting key.
    /// </summary>
    public const string PrinterKey = "PayrollPrinter";
    private readonly IMessageStream messageStream;
    private readonly IPayslipQuery payslipQuery;
    private readonly IPayItemQuery payitemQuery;
    private readonly IContractorQuery contractorQuery;
    private readonly ILocationQuery locationQuery;
    private readonly IDivisionQuery divisionQuery;
    private readonly IActivityQuery activityQuery;
    private readonly IEmployeeQuery employeeQuery;
    private readonly IOrgConfigQuery orgConfigQuery;
    private readonly IPayrollReportingQuery payrollReportingQuery;
    private readonly ILoggerFacade logger;
    private readonly IAppSettingsQuery settingsQuery;
    private readonly FarmAppSettings appSettings;
    private ObservableCollection<TimesheetActivity> activities;
    private ObservableCollection<TimesheetActivity> allActivities;
    private ObservableCollection<Contractor> contractors;
    private PayslipItemType[] itemTypes;
    private Location[] allLocations;
    private Division[] allDivisions;
    private EmployeeSummary[] employees;
    private PeriodViewModel periodVM;
    private FMSAppSettings settings;
    bool hasStarted = false;
    /// <summary>
    /// Set once on the first OnNavigatedTo; runQuery returns at once while this is false.
    /// </summary>
    bool hasBegun = false;
    /// <summary>
    /// Report catalogue created by init; the three report collections are filled from its Reports.
    /// </summary>
    private ReportMachine machine;
    /// <summary>
    /// Latest requested range. runQuery compares these fields with the range it was called with to
    /// detect a change made while it was loading.
    /// </summary>
    private DateTime startTime;
    private DateTime endTime;
    private string message;
    private bool goFaster = false;
    /// <summary>
    /// Payslips for the current range and contractor filter; runQuery clears and refills this list,
    /// and every report run receives it.
    /// </summary>
    private List<PayslipDisplayViewModel> slips = new List<PayslipDisplayViewModel>();
    /// <summary>
    /// Guards the check-and-set of periodVM.IsWorking so two queries cannot both start.
    /// </summary>
    object lockObj = new object();
    /// <summary>
    /// Copy of the last previewed report, kept for printing; null until a report has been previewed
    /// successfully.
    /// </summary>
    FlowDocument? printFlow;
    private ITalredexReport selectedReport;
    /// <summary>
    /// Defaults that stay in use until the first runQuery replaces them with the rates for the
    /// period end date.
    /// </summary>
    private decimal gstRate = 0.1M;
    private decimal superRate = 11.0M;

    /// <summary>
    /// Only creates periodVM; the commands and ContractorList stay null with this constructor.
    /// </summary>
    public PayrollReportingViewModel()
    {
        periodVM = new PeriodViewModel();
    }

    public PayrollReportingViewModel(IPayslipQuery payslipQuery, IPayItemQuery payitemQuery, IActivityQuery activityQuery,
        IContractorQuery contractorQuery, ILocationQuery locq, IEmployeeQuery employeeQuery, IMessageStream messageStream,
        FarmAppSettings appSettings, IDivisionQuery divisionQuery, IOrgConfigQuery orgConfigQuery,
        IPayrollReportingQuery payrollReportingQuery)
    {
        Title = "Reporting";
        this.payslipQuery = payslipQuery;
        this.payitemQuery = payitemQuery;
        this.activityQuery = activityQuery;
        this.contractorQuery = contractorQuery;
        locationQuery = locq;
        this.employeeQuery = employeeQuery;
        this.appSettings = appSettings;
        logger = appSettings.Logger;
        this.messageStream = messageStream;
        this.divisionQuery = divisionQuery;
        this.orgConfigQuery = orgConfigQuery;
        this.payrollReportingQuery = payrollReportingQuery;
        settingsQuery = appSettings.AppSettingsQuery;

        activities = new ObservableCollection<TimesheetActivity>();
        allActivities = new ObservableCollection<TimesheetActivity>();
        contractors = new ObservableCollection<Contractor>();
        ContractorList = new ListCollectionView(contractors);
        ContractorList.IsLiveFiltering = true;
        // Keeps contractors active in the six months before the period start, plus the "All"
        // entry. A FromDate of 1 March keeps those with LastActive on or after the previous 1
        // September. filterChanged refreshes the view so the cutoff follows the period.
        ContractorList.Filter = a =>
        {
            return (a as Contractor).LastActive >= periodVM.FromDate.AddMonths(-6) || (a as Contractor).ContractorName == "All";
        };
        // Moving to another contractor reloads the payslips for that contractor.
        ContractorList.CurrentChanged += ContractorList_CurrentChanged;

        // The picker shows months rather than days, and each PeriodChanged goes to
        // onPeriodChanged, which starts a reload.
        periodVM = new PeriodViewModel();
        periodVM.Add24HoursToEndTime = false;
        periodVM.ShowDay = false;
        periodVM.ShowMonth = true;
        periodVM.PeriodChanged.Subscribe(onPeriodChanged);

        // Every command except ChoosePrinter shares CanExecuteReport, so they are disabled while a
        // query runs.
        ReportSelectedCommand = new DelegateCommand<object>(ExecuteSelected, CanExecuteReport);
        DoReportCommand = new DelegateCommand<object>(ExecuteDoReport, CanExecuteReport);
        ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
        ExportAggregateCommand = new DelegateCommand<string>(ExecuteExportAggregate, CanExecuteReport);
    }

    /// <summary>
    /// Reads the range from periodVM and stores it in startTime and endTime before querying, so
    /// runQuery treats it as the latest request.
    /// </summary>
    private async void ContractorList_CurrentChanged(object sender, EventArgs e)
    {
        var range = periodVM.DateRange;

        startTime = range.StartDate;
        endTime = range.EndDate;
        var filter = readContractorFilter();

        await runQuery(startTime, endTime, filter);
    }

    public string Message
    {
        get { return message; }
        set
        {
            message = value;
            OnPropertyChanged("Message");
            OnPropertyChanged("HasMessage");
        }
    }

    /// <summary>
    /// The Message setter raises this property too, so the binding updates along with the text.
    /// </summary>
    public bool HasMessage
    {
        get { return !String.IsNullOrEmpty(message); }
    }

    /// <summary>
    /// Mirrors periodVM; raise() sends the change notice for it.
    /// </summary>
    public bool IsWorking
    {
        get { return periodVM.IsWorking; }
    }

    public bool GoFaster
    {
        get { return goFaster; }
        set
        {
            goFaster = value;
            OnPropertyChanged("GoFaster");
        }
    }

    public PeriodViewModel PeriodVM
    {
        get { return periodVM; }
    }

    public ListCollectionView ContractorList { get; private set; }

    /// <summary>
    /// Announced through raise() after slips changes.
    /// </summary>
    public int PayslipCount => slips.Count;

    public ObservableCollection<ITalredexPayslipsReport> FullPayslipReports { get; private set; }

    public ObservableCollection<ITalredexEmployerPayslipsReport> EmployerReports { get; private set; }

    public ObservableCollection<ITalredexPayslipsReport> PayslipsReports { get; private set; }

    public FlowDocumentScrollViewer FlowReportViewer { get; private set; }

    public ITalredexReport SelectedReport
    {
        get { return selectedReport; }
        private set
        {
            selectedReport = value;
            RaisePropertyChanged(nameof(SelectedReport));
        }
    }

    public DelegateCommand<object> ReportSelectedCommand { get; private set; }

    public DelegateCommand<object> DoReportCommand { get; private set; }

    public DelegateCommand<string> ExportAggregateCommand { get; private set; }

    public DelegateCommand ChoosePrinterCommand { get; private set; }

    /// <summary>
    /// Reports stay disabled while a query runs, because slips and the rates are being replaced
    /// then.
    /// </summary>
    private bool CanExecuteReport(object arg)
    {
        return !periodVM.IsWorking;
    }

    /// <summary>
    /// Runs the chosen report in "wpf" format and shows it in a new viewer. A failed run shows its
    /// message in the viewer, and arguments that are not reports are ignored.
    /// </summary>
    private async void ExecuteSelected(object arg)
    {
        var rep = arg as ITalredexReport;
        if (rep == null) return;
        SelectedReport = rep;
        raise();

        // Employer reports are tested first, so an object implementing both report interfaces
        // takes this branch.
        if (arg is ITalredexEmployerPayslipsReport erep)
        {
            var employer = ContractorList.CurrentItem as Contractor;
            // Id -1 marks the "All" entry added by loadLists, which is not a real employer.
            if (employer == null || employer.Id == -1)
            {
                FlowReportViewer = new FlowDocumentScrollViewer();
                FlowReportViewer.Document = new FlowDocument(new Paragraph(new Run("Please select an employer.")));
                raise();
                return;
            }
            var rep2 = await erep.RunReport("wpf", employer, appSettings.Org, slips, PeriodVM.FromDate, PeriodVM.ToDate, superRate, gstRate);
            if (!rep2.SuccessWithValue)
            {
                FlowReportViewer = new FlowDocumentScrollViewer();
                FlowReportViewer.Document = new FlowDocument(new Paragraph(new Run(rep2.Message)));
            }
            else
            {
                var value = rep2.Result;
                value.Position = 0;
                // The report stream is copied so that two separate FlowDocuments can be built. One
                // is shown in the viewer, and printFlow is kept for printing, because a document can
                // only sit in one viewer at a time. Both streams are rewound first, because CopyTo
                // leaves the source positioned at its end.
                var simpleStream = new MemoryStream();
                value.CopyTo(simpleStream);
                value.Seek(0, SeekOrigin.Begin);
                simpleStream.Seek(0, SeekOrigin.Begin);
                var flow = XamlReporter.ProduceFlowDocument(value);
                // printFlow is what the "wpf" print path sends to the printer, so printing always uses
                // the most recently previewed report.
                printFlow = XamlReporter.ProduceFlowDocument(simpleStream);
                FlowReportViewer = new FlowDocumentScrollViewer();
                FlowReportViewer.Document = flow;
                RaisePropertyChanged(nameof(FlowReportViewer));
            }
        }
        else if (arg is ITalredexPayslipsReport prep)
        {
            // The payslips report receives the whole contractors list, including the "All" entry.
            var rep2 = await prep.RunReport("wpf", slips, PeriodVM.FromDate, PeriodVM.ToDate, contractors, superRate, gstRate);
            if (!rep2.SuccessWithValue)
            {
                FlowReportViewer = new FlowDocumentScrollViewer();
                FlowReportViewer.Document = new FlowDocument(new Paragraph(new Run(rep2.Message)));
            }
            else
            {
                var value = rep2.Result;
                value.Position = 0;
                var simpleStream = new MemoryStream();
                value.CopyTo(simpleStream);
                value.Seek(0, SeekOrigin.Begin);
                simpleStream.Seek(0, SeekOrigin.Begin);
                var flow = XamlReporter.ProduceFlowDocument(value);
                printFlow = XamlReporter.ProduceFlowDocument(simpleStream);
                FlowReportViewer = new FlowDocumentScrollViewer();
                FlowReportViewer.Document = flow;
                RaisePropertyChanged(nameof(FlowReportViewer));
            }
        }
        // Refreshes command states and bindings after the report has run or failed.
        raise();
    }

    /// <summary>
    /// Only lets the user choose a printer under PrinterKey; nothing is printed here.
    /// </summary>
    private async void ExecuteChoosePrinter()
    {
        var rp = new RegularPrinter(PrinterKey,
            appSettings.LocalConfig, appSettings.Logger);
        await rp.ChoosePrinter();
    }

    /// <summary>
    /// Builds a CSV aggregate for the month, quarter or financial year around the picker's end
    /// date, or for the picker range. It writes the CSV to the output folder and opens it with the
    /// shell. On failure the message stays visible and no file is written.
    /// </summary>
    private async void ExecuteExportAggregate(string periodKind)
    {
        var period = GetAggregatePeriod(periodKind);
        var filter = readContractorFilter();

        Message = $"Building {periodKind} payroll aggregate...";
        var aggregate = await payrollReportingQuery.GetPeriodAggregateAsync(period, filter);
        if (!aggregate.SuccessWithValue)
        {
            Message = aggregate.Message;
            return;
        }

        var csv = await PayrollPeriodAggregateCsvReport.CreateAsync(aggregate.Result);
        var filePath = FileTool.PrepareOutputFilePath(
            $"Payroll aggregate {period.StartDate:yyyy-MM-dd} to {period.EndDate:yyyy-MM-dd}.csv",
            appSettings.OutputFolder,
            $"Payroll {period.StartDate:yyyy-MM-dd}");

        // The file is closed before Process.Start, so the application that opens it sees the
        // complete CSV.
        await using (var file = File.Create(filePath))
        {
            await csv.CopyToAsync(file);
        }

        Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        // Clears the progress text only after a successful export.
        Message = null;
    }

    /// <summary>
    /// Month, quarter and financial year are all worked out from the picker's ToDate. For a ToDate
    /// in February of a leap year, "month" gives 1 to 29 February. Any other kind falls back to the
    /// picker's own From and To dates.
    /// </summary>
    private PayrollReportingPeriod GetAggregatePeriod(string periodKind)
    {
        var selected = PeriodVM.ToDate.Date;
        return periodKind switch
        {
            "month" => new PayrollReportingPeriod(
                new DateTime(selected.Year, selected.Month, 1),
                new DateTime(selected.Year, selected.Month, 1).AddMonths(1).AddDays(-1)),
            "quarter" => QuarterContaining(selected),
            "fy" => FinancialYearContaining(selected),
            _ => new PayrollReportingPeriod(PeriodVM.FromDate.Date, PeriodVM.ToDate.Date)
        };
    }

    private static PayrollReportingPeriod QuarterContaining(DateTime value)
    {
        // Rounds down to the first month of the calendar quarter. Month 8 gives ((7)/3)*3+1 = 7,
        // so the period runs from 1 July to 30 September.
        var month = ((value.Month - 1) / 3) * 3 + 1;
        var start = new DateTime(value.Year, month, 1);
        return new PayrollReportingPeriod(start, start.AddMonths(3).AddDays(-1));
    }

    private static PayrollReportingPeriod FinancialYearContaining(DateTime value)
    {
        // Financial years start on 1 July. A date in March of year Y gives 1 July Y-1 to 30 June
        // Y, and a date in July of year Y gives 1 July Y to 30 June Y+1.
        var startYear = value.Month >= 7 ? value.Year : value.Year - 1;
        return new PayrollReportingPeriod(new DateTime(startYear, 7, 1), new DateTime(startYear + 1, 6, 30));
    }

    /// <summary>
    /// The "wpf" format prints the last preview. Any other format runs SelectedReport again in that
    /// format, writes the stream to a file in the output folder and opens it with the shell. With
    /// no report selected, only raise() runs.
    /// </summary>
    private async void ExecuteDoReport(object arg)
    {
        var format = (arg as string)?.ToLower();
        // Any casing of the argument works because it is lowercased first; a non-string argument
        // gives null and goes to the file branch.
        if (format == "wpf")
        {
            if (printFlow == null)
            {
                Message = "Choose a report first";
                return;
            }

            var rp = new RegularPrinter(PrinterKey,
                appSettings.LocalConfig, appSettings.Logger);
            await rp.Print(printFlow, new Thickness(20), true);
            return;
        }

        if (SelectedReport is ITalredexEmployerPayslipsReport erep)
        {
            // As in the preview path, an employer report needs one real employer, so the "All"
            // entry or no current item shows a prompt instead of running the report.
            var employer = ContractorList.CurrentItem as Contractor;
            if (employer == null || employer.Id == -1)
            {
                Message = "Please select an employer.";
                return;
            }
            var sts = await erep.RunReport(format, employer, appSettings.Org, slips, PeriodVM.FromDate, PeriodVM.ToDate, superRate, gstRate);
            if (!sts.SuccessWithValue)
            {
                Message = sts.Message;
            }
            else
            {
                var stream = sts.Result;
                stream.Position = 0;
                // The file name carries the report name, the employer's official name and the
                // period end, and the folder key uses the period start.
                var outputPath =
                    FileTool.PrepareOutputFilePath(
                        $"{erep.ReportName} {employer.GetOfficialName()} {PeriodVM.ToDate:yyyy-MM-dd}.{format}",
                        appSettings.OutputFolder,
                        $"Payroll {PeriodVM.FromDate:yyyy-MM-dd}");
                using (var file = File.Create(outputPath))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(file);
                }

                Process.Start(new ProcessStartInfo(outputPath) { UseShellExecute = true });
            }
        }
        else if (SelectedReport is ITalredexPayslipsReport prep)
        {
            var sts = await prep.RunReport(format, slips, PeriodVM.FromDate, PeriodVM.ToDate, contractors, superRate, gstRate);
            if (!sts.SuccessWithValue)
            {
                Message = sts.Message;
            }
            else
            {
                var stream = sts.Result;
                stream.Position = 0;

                // The same naming as the employer branch, without an employer name.
                var outputPath =
                    FileTool.PrepareOutputFilePath($"{prep.ReportName} {PeriodVM.ToDate:yyyy-MM-dd}.{format}",
                        appSettings.OutputFolder,
                        $"Payroll {PeriodVM.FromDate:yyyy-MM-dd}");
                using (var file = File.Create(outputPath))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(file);
                }

                Process.Start(new ProcessStartInfo(outputPath) { UseShellExecute = true });
            }
        }

        raise();
    }


    /// <summary>
    /// Every visit gets an empty viewer. The first visit also sets hasBegun, starts init without
    /// waiting for it, and selects the current week, which starts the first query.
    /// </summary>
    public override void OnNavigatedTo()
    {
        FlowReportViewer = new FlowDocumentScrollViewer();
        FlowReportViewer.Document = new FlowDocument();
        RaisePropertyChanged(nameof(FlowReportViewer));

        base.OnNavigatedTo();
        if (!hasBegun)
        {
            hasBegun = true;
            init();

            if (!periodVM.IsWorking)
            {
                // The week containing today; the picker shows seven days from its start, and the
                // query ends the day before the following week begins.
                var week = YummyWeek.FromDate(DateTime.Today);
                PeriodVM.SetPeriod(week.Date, week.Date.AddDays(6));
                onPeriodChanged(new(week.Date, week.GetNextWeek().Date.AddDays(-1)));
            }
        }
    }

    /// <summary>
    /// Drops the viewer on leaving, so the bound view stops holding the document.
    /// </summary>
    public override void OnNavigatedFrom()
    {
        FlowReportViewer = null;
        RaisePropertyChanged(nameof(FlowReportViewer));
        base.OnNavigatedFrom();
    }

    /// <summary>
    /// Sorts the machine's reports by interface. FullPayslipReports and PayslipsReports are built
    /// with the same filter, so they hold the same reports.
    /// </summary>
    private async Task init()
    {
        machine = await ReportMachine.Create(logger);
        FullPayslipReports = new ObservableCollection<ITalredexPayslipsReport>(machine.Reports
            .Where(a => a is ITalredexPayslipsReport).Cast<ITalredexPayslipsReport>().ToList());
        EmployerReports = new ObservableCollection<ITalredexEmployerPayslipsReport>(machine.Reports.Where(a => a is ITalredexEmployerPayslipsReport).Cast<ITalredexEmployerPayslipsReport>().ToList());
        PayslipsReports = new ObservableCollection<ITalredexPayslipsReport>(machine.Reports.Where(a => a is ITalredexPayslipsReport).Cast<ITalredexPayslipsReport>().ToList());
    }

    /// <summary>
    /// One place that re-evaluates the three commands and re-announces the bound properties whose
    /// values depend on slips, IsWorking or the viewer.
    /// </summary>
    private void raise()
    {
        ReportSelectedCommand.RaiseCanExecuteChanged();
        DoReportCommand.RaiseCanExecuteChanged();
        ExportAggregateCommand?.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(IsWorking));
        RaisePropertyChanged(nameof(FullPayslipReports));
        RaisePropertyChanged(nameof(EmployerReports));
        RaisePropertyChanged(nameof(FlowReportViewer));
        RaisePropertyChanged(nameof(PayslipCount));
    }

    /// <summary>
    /// Runs only while contractors is empty, so in practice it loads once. If it fails before any
    /// contractor is added, the next query tries again. Errors stay on screen for five seconds
    /// before Message is cleared.
    /// </summary>
    private async Task loadLists()
    {
        if (contractors.Count == 0)
        {
            Message = "Initialising...";

            try
            {
                var tcons = contractorQuery.GetAllAsync();
                var tacts = activityQuery.GetAllAsync();
                var tlocs = locationQuery.GetAllAsync();
                var titemtypes = payslipQuery.GetPayslipItemTypes();
                var temps = employeeQuery.GetAllAsync();
                var tdivs = divisionQuery.GetAllAsync();
                // All six queries are started first and then awaited together, so they run at the
                // same time.
                await Task.WhenAll(tcons, tacts, tlocs, titemtypes, temps, tdivs);
                var cons = (await tcons).OrderBy(a => a.ContractorName);
                // The employer reports read each contractor's gross-only options, which the query
                // leaves unset.
                Contractor.SetOptions(await tcons, (await settingsQuery.GetGlobalAppSettings(DateTime.Today)).Result);
                // activities leaves out archived entries, while allActivities below keeps them and
                // is what payslip conversion receives.
                var acts = (await tacts).OrderBy(a => a.Category).ThenBy(b => b.Order).ThenBy(c => c.Description)
                    .Where(a => !a.Archived);
                // The "All" entry with Id -1 goes first; readContractorFilter and the employer
                // checks recognise it by that Id.
                contractors.Add(Contractor.CreateEmpty(-1, "All"));
                foreach (var s in cons)
                {
                    contractors.Add(s);
                }

                foreach (var s in acts)
                {
                    activities.Add(s);
                }

                foreach (var s in (await tacts).OrderBy(a => a.Category).ThenBy(b => b.Order).ThenBy(c => c.Description))
                {
                    allActivities.Add(s);
                }

                allLocations = (await tlocs).ToArray();
                // itemTypes reads Result directly, with no success check.
                itemTypes = (await titemtypes).Result.ToArray();
                employees = (await temps).ToArray();
                allDivisions = (await tdivs).ToArray();
            }
            catch (Exception x)
            {
                Message = "ERROR!! " + x.Message;
                await Task.Delay(5000);
            }

            Message = null;
        }
    }

    /// <summary>
    /// Records the new range before querying, so a runQuery that is already running sees the change
    /// when it finishes.
    /// </summary>
    private async void onPeriodChanged((DateTime, DateTime) period)
    {
        startTime = period.Item1;
        endTime = period.Item2;

        await filterChanged();
    }

    /// <summary>
    /// Loads payslips and rates for one range and contractor. It does nothing before the first
    /// navigation or while another query runs. When it finishes, it starts again with the latest
    /// fields if the range changed during the load, so the last requested period wins.
    /// </summary>
    private async Task runQuery(DateTime startTime, DateTime endTime, int? contractorId)
    {
        if (!hasBegun || periodVM.IsWorking)
        {
            return;
        }

        // The second check inside the lock covers two callers that both passed the unlocked check.
        lock (lockObj)
        {
            if (periodVM.IsWorking)
                return;

            periodVM.IsWorking = true;
        }

        raise();

        await loadLists();

        //start async processes before waiting on them all
        Message = "Loading...";
        // Emptied before loading so the reports and PayslipCount never mix old and new periods.
        slips.Clear();

        raise();

        try
        {
            var tslips = loadStats(startTime, endTime, contractorId);
            // The GST and super rates are looked up for the period end date.
            var tgst = orgConfigQuery.GetGSTRateAsync(endTime);
            var tsuper = orgConfigQuery.GetSuperRateAsync(endTime);
            await Task.WhenAll(tslips, tgst, tsuper);
            gstRate = await tgst;
            superRate = await tsuper;
            Message = null;
        }
        catch (Exception x)
        {
            Message = "ERROR!! " + x.Message;
            await Task.Delay(5000);
        }

        // Cleared before the rerun check below, so the recursive call passes the IsWorking guard.
        periodVM.IsWorking = false;

        // Any earlier preview is replaced with an empty document because it was built from the old
        // slips.
        FlowReportViewer = new FlowDocumentScrollViewer();
        FlowReportViewer.Document = new FlowDocument();
        RaisePropertyChanged(nameof(FlowReportViewer));
        raise();

        if (startTime != this.startTime || endTime != this.endTime)
        {
            await runQuery(this.startTime, this.endTime, readContractorFilter());
        }
    }

    private async Task filterChanged()
    {
        ContractorList.Refresh();
        var filter = readContractorFilter();
        await runQuery(startTime, endTime, filter);
    }

    /// <summary>
    /// Null means no contractor filter. The "All" entry (Id -1) and no current item both give null,
    /// and a contractor with Id 12 gives 12.
    /// </summary>
    private int? readContractorFilter()
    {
        var conFilter = ContractorList.CurrentItem as Contractor;
        if (conFilter != null && conFilter.Id == -1)
        {
            conFilter = null;
        }

        return conFilter?.Id;
    }

    /// <summary>
    /// Chooses the all-contractors or single-contractor query. If the range changed during the
    /// await, it returns without filling slips, and runQuery's rerun loads the newer range. A
    /// failed query throws so that runQuery shows the error.
    /// </summary>
    private async Task loadStats(DateTime from, DateTime to, int? contractorId)
    {
        slips.Clear();

        var tslips = contractorId == null
            ? await payslipQuery.GetPayslipYtds(from, to)
            : await payslipQuery.GetPayslipYtdsForContractor(from, to, contractorId.Value);
        if (from != startTime || to != endTime) return;
        if (tslips.FailedOrNull)
        {
            throw new Exception(tslips.Message);
        }

        foreach (var p in tslips.Result)
        {
            try
            {
                // Single throws when the payslip's employee is missing or listed twice, so that
                // payslip is skipped and reported in Message while the others still load.
                var emp = employees.Single(a => a.EmployeeId == p.EmployeeId);
                slips.Add(PayslipDisplayViewModel.FromPayslip(p, contractors, itemTypes, allActivities, allLocations, allDivisions));
            }
            catch (Exception e)
            {
                Message = $"Problem loading payslip {p.PayslipId}. {e.Message}";
            }
        }
    }

    /// <summary>
    /// Lays the document out with CenterAndStretch and prints it under PrinterKey with 10-unit
    /// margins. Any exception becomes a failed ResultMessage carrying its text instead of
    /// propagating.
    /// </summary>
    public static async Task<ResultMessage> PrintAsync(FlowDocument flow, IAppConfig localUserConfig, ILoggerFacade log,
        bool landscape)
    {
        try
        {
            var ctl = XamlReporter.CenterAndStretch(flow);
            var rp = new RegularPrinter(PrinterKey, localUserConfig, log);
            await rp.Print(ctl, new Thickness(10), landscape);
        }
        catch (Exception e)
        {
            return ResultMessage.Fail(e.Message);
        }

        return ResultMessage.EmptySuccess;
    }
}
