/*
 * Two view models for the payroll screen, each loading a period's payslip year-to-date figures
 * whenever its PeriodViewModel changes, and the current week on first navigation. Each loads its
 * lookup lists (contractors, item types, activities, locations, divisions) once, with a null
 * contractors array as the not-yet-loaded flag. An IsWorking flag on PeriodVM drops loads
 * requested while one is running. BrowsePayslipsViewModel lists payslips sorted by employee and
 * opens the current one in PayslipEdit. It sends that editor's saves, finalising and piecework
 * requests as commands on the message stream and reports each outcome in Message.
 * PayrollStatsViewModel sums the payslips into one pay stat per employee.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows.Data;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Reporter.Payroll;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.CommonViews;
using ZensaRix.Payroll;

namespace ZensaRix.App;

/// <summary>
/// The payroll screen's payslips page: the payslips of the chosen period, from the payslip query;
/// the current one is open in PayslipEdit, whose saves, finalising and piecework requests go out as
/// commands on the message stream.
/// </summary>
public class BrowsePayslipsViewModel : NavigationViewModelBase
{
    private readonly FarmAppSettings farmApp;
    private readonly IMessageStream messageStream;
    private readonly IContractorQuery contractorQuery;
    private readonly IPayslipQuery payslipQuery;
    private readonly ILoggerFacade logger;
    private readonly IWorkQuery workQuery;
    private readonly ILocationQuery locationQuery;
    private readonly IDivisionQuery divisionQuery;
    /// <summary>
    /// The backing store of the Payslips view, which LoadAsync clears and refills.
    /// </summary>
    private readonly ObservableCollection<PayslipDisplayViewModel> payslips = new();
    /// <summary>
    /// Null until the lookups load. It is assigned after the other lists, so a failure in an
    /// earlier step leaves it null and the next load retries all of them.
    /// </summary>
    private Contractor[] contractors;
    private PayslipItemType[] itemTypes;
    private TimesheetActivity[] activities;
    private Location[] locations;
    private Division[] divisions;
    /// <summary>
    /// Keeps later navigations back to the page from resetting the period the user chose.
    /// </summary>
    private bool hasBegun;
    private string message;

    public BrowsePayslipsViewModel(FarmAppSettings farmApp, IMessageStream messageStream, IContractorQuery contractorQuery,
        IEmployeeClient employeeQuery, IPayslipQuery payslipQuery, IOrgConfigQuery orgConfigQuery, ILoggerFacade logger,
        IWorkQuery workQuery, ILocationQuery locationQuery, IOrganisationQuery orgQuery, IDivisionQuery divisionQuery)
    {
        this.farmApp = farmApp;
        this.messageStream = messageStream;
        this.contractorQuery = contractorQuery;
        this.payslipQuery = payslipQuery;
        this.logger = logger;
        this.workQuery = workQuery;
        this.locationQuery = locationQuery;
        this.divisionQuery = divisionQuery;

        // Payslip periods are whole days, so the period ends on its last day (as on the reporting page).
        PeriodVM = new PeriodViewModel { Add24HoursToEndTime = false, ShowDay = false, ShowMonth = true };
        // The returned task is discarded because LoadAsync catches its own errors; a change made
        // while a load runs is dropped.
        PeriodVM.PeriodChanged.Subscribe(p => _ = LoadAsync(p.StartTime, p.EndTime));

        Payslips = new ListCollectionView(payslips);
        // Every change of the current item reloads the editor, including moves from the editor's
        // next and previous requests, and an empty selection clears it.
        Payslips.CurrentChanged += (_, _) => OpenCurrent();

        PayslipEdit = new PayslipEditViewModel(payslipQuery, employeeQuery, orgConfigQuery);
        // Only failed loads are reported in Message.
        PayslipEdit.PayslipLoaded.Where(r => !r.Success).Subscribe(r => Message = r.Message);
        // Every command gets a fresh Guid as its identity.
        PayslipEdit.PayslipSaved.Subscribe(async p => await SendAsync(new SavePayslipChangesCommand(Guid.NewGuid(), p.ToPayslip()), $"Payslip {p.PayslipId} saved"));
        PayslipEdit.PayslipFinalised.Subscribe(async id =>
        {
            // The editor's finalised flag changes only when the stream reports success, so a
            // failed send leaves it as it was.
            if (await SendAsync(new FinalisePayslipCommand(Guid.NewGuid(), id), $"Payslip {id} finalised")) PayslipEdit.Finalised = true;
        });
        PayslipEdit.PayslipUnfinalised.Subscribe(async id =>
        {
            if (await SendAsync(new UnfinalisePayslipCommand(Guid.NewGuid(), id), $"Payslip {id} unfinalised")) PayslipEdit.Finalised = false;
        });
        PayslipEdit.PieceworkRecordGenerated.Subscribe(async p => await SendAsync(
            new GeneratePayslipPieceworkRecordCommand(Guid.NewGuid(), p.PayslipId, p.EmployeeId, p.PayPeriodStart, p.PayPeriodEnd),
            $"Piecework record requested for payslip {p.PayslipId}"));
        PayslipEdit.PayslipPDFed.Subscribe(WritePdf);
        // The bounds check makes Next on the last payslip, and Previous on the first, do nothing.
        PayslipEdit.NextPayslip.Subscribe(_ =>
        {
            if (Payslips.CurrentPosition < Payslips.Count - 1) Payslips.MoveCurrentToNext();
        });
        PayslipEdit.PreviousPayslip.Subscribe(_ =>
        {
            if (Payslips.CurrentPosition > 0) Payslips.MoveCurrentToPrevious();
        });
    }

    public override string Title { get; protected set; } = "Payslips";

    public PeriodViewModel PeriodVM { get; }

    public ListCollectionView Payslips { get; }

    public PayslipEditViewModel PayslipEdit { get; }

    public string Message
    {
        get => message;
        private set
        {
            message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        if (hasBegun) return;
        hasBegun = true;
        // The first load is the current week.
        var week = YummyWeek.FromDate(DateTime.Today);
        // Ends six days after the week's start, and that last day is included because PeriodVM
        // does not add 24 hours to the end time.
        PeriodVM.SetPeriod(week.Date, week.Date.AddDays(6));
        _ = LoadAsync(PeriodVM.FromDate, PeriodVM.ToDate);
    }

    private async Task LoadAsync(DateTime from, DateTime to)
    {
        // A second request while loading is ignored, not queued.
        if (PeriodVM.IsWorking) return;
        PeriodVM.IsWorking = true;
        Message = "Loading...";
        try
        {
            if (contractors == null)
            {
                // The five lookup queries start together and are awaited as a group.
                var tcons = contractorQuery.GetAllAsync();
                var titemtypes = payslipQuery.GetPayslipItemTypes();
                var tacts = workQuery.GetActivitiesAsync();
                var tlocs = locationQuery.GetAllAsync();
                var tdivs = divisionQuery.GetAllAsync();
                await Task.WhenAll(tcons, titemtypes, tacts, tlocs, tdivs);
                // Only the item-type query returns a result wrapper, so its failure is turned into
                // an exception for the catch below.
                if ((await titemtypes).FailedOrNull) throw new Exception((await titemtypes).Message);
                itemTypes = (await titemtypes).Result.ToArray();
                activities = (await tacts).ToArray();
                locations = (await tlocs).ToArray();
                divisions = (await tdivs).ToArray();
                // Sorted by name for the editor's lists; this last assignment marks the lookups as
                // loaded.
                contractors = (await tcons).OrderBy(a => a.ContractorName).ToArray();
                // The editor gets the lists only on the first successful lookup load.
                PayslipEdit.RefreshLists(contractors, itemTypes, activities, locations);
            }

            var slips = await payslipQuery.GetPayslipYtds(from, to);
            // A failed query throws before Clear, so the previous period's payslips stay listed
            // beside the error message.
            if (slips.FailedOrNull) throw new Exception(slips.Message);
            payslips.Clear();
            foreach (var p in slips.Result.OrderBy(a => a.EmployeeName))
                payslips.Add(PayslipDisplayViewModel.FromPayslip(p, contractors, itemTypes, activities, locations, divisions));
            Message = $"{payslips.Count} payslips";
        }
        catch (Exception e)
        {
            logger.Error(e);
            Message = "ERROR!! " + e.Message;
        }
        // Placed after the try/catch, so the guard is released on both success and error.
        PeriodVM.IsWorking = false;
    }

    private void OpenCurrent()
    {
        if (Payslips.CurrentItem is PayslipDisplayViewModel payslip)
            PayslipEdit.Load(payslip);
        else
            PayslipEdit.Clear();
    }

    /// <summary>
    /// Returns whether the stream reported success, and shows either the given done text or the
    /// stream's own message.
    /// </summary>
    private async Task<bool> SendAsync<T>(T command, string done) where T : IYummyCommand
    {
        try
        {
            var outcome = await messageStream.SendAsync(command);
            Message = outcome.Success ? done : outcome.Message;
            return outcome.Success;
        }
        catch (Exception e)
        {
            logger.Error(e);
            Message = "ERROR!! " + e.Message;
            return false;
        }
    }

    /// <summary>
    /// Writes the payslip as loaded (showing personal leave, without year-to-date figures, as the
    /// payrun reporter's payslip PDFs do by default) and names the file in Message.
    /// </summary>
    private async void WritePdf(int payslipId)
    {
        // Works from the loaded display rows, so an id outside the current list does nothing; as
        // an async void handler it must catch its own errors.
        var payslip = payslips.FirstOrDefault(a => a.PayslipId == payslipId);
        if (payslip == null) return;
        try
        {
            var reporter = await PayrunReporter.Create(farmApp.OutputFolder, logger);
            // The reporter's returned text, which names the written file, becomes the message.
            Message = await reporter.Payslip(payslip, showPersonalLeave: true, showYtd: false);
        }
        catch (Exception e)
        {
            logger.Error(e);
            Message = "ERROR!! " + e.Message;
        }
    }
}

/// <summary>
/// The payroll screen's stats page: for the chosen period, each employee's pay from their payslips
/// (gross, tax, super, net and hours), as EmployeePayStat sums them.
/// </summary>
public class PayrollStatsViewModel : NavigationViewModelBase
{
    private readonly IPayslipQuery payslipQuery;
    private readonly IActivityQuery activityQuery;
    private readonly IContractorQuery contractorQuery;
    private readonly ILocationQuery locationQuery;
    private readonly IDivisionQuery divisionQuery;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// The same null-until-loaded lookups as the payslips page, but the contractors are not sorted
    /// here.
    /// </summary>
    private Contractor[] contractors;
    private PayslipItemType[] itemTypes;
    private TimesheetActivity[] activities;
    private Location[] locations;
    private Division[] divisions;
    private bool hasBegun;
    private string message;

    public PayrollStatsViewModel(IPayslipQuery payslipQuery, IActivityQuery activityQuery, IContractorQuery contractorQuery,
        ILocationQuery locationQuery, IEmployeeClient employeeQuery, IMessageStream messageStream, FarmAppSettings farmApp,
        IDivisionQuery divisionQuery, IOrgConfigQuery orgConfigQuery)
    {
        this.payslipQuery = payslipQuery;
        this.activityQuery = activityQuery;
        this.contractorQuery = contractorQuery;
        this.locationQuery = locationQuery;
        this.divisionQuery = divisionQuery;
        // Logs through the app settings' logger rather than an injected one.
        logger = farmApp.Logger;

        PeriodVM = new PeriodViewModel { Add24HoursToEndTime = false, ShowDay = false, ShowMonth = true };
        PeriodVM.PeriodChanged.Subscribe(p => _ = LoadAsync(p.StartTime, p.EndTime));
    }

    public override string Title { get; protected set; } = "Stats";

    public PeriodViewModel PeriodVM { get; }

    public ObservableCollection<EmployeePayStat> Stats { get; } = new();

    public string Message
    {
        get => message;
        private set
        {
            message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        if (hasBegun) return;
        hasBegun = true;
        var week = YummyWeek.FromDate(DateTime.Today);
        PeriodVM.SetPeriod(week.Date, week.Date.AddDays(6));
        _ = LoadAsync(PeriodVM.FromDate, PeriodVM.ToDate);
    }

    private async Task LoadAsync(DateTime from, DateTime to)
    {
        if (PeriodVM.IsWorking) return;
        PeriodVM.IsWorking = true;
        Message = "Loading...";
        // Cleared before loading, so a failed load leaves the list empty rather than showing the
        // previous period.
        Stats.Clear();
        try
        {
            if (contractors == null)
            {
                var tcons = contractorQuery.GetAllAsync();
                var titemtypes = payslipQuery.GetPayslipItemTypes();
                // Activities come from the activity query here, not from the work query the
                // payslips page uses.
                var tacts = activityQuery.GetAllAsync();
                var tlocs = locationQuery.GetAllAsync();
                var tdivs = divisionQuery.GetAllAsync();
                await Task.WhenAll(tcons, titemtypes, tacts, tlocs, tdivs);
                if ((await titemtypes).FailedOrNull) throw new Exception((await titemtypes).Message);
                itemTypes = (await titemtypes).Result.ToArray();
                activities = (await tacts).ToArray();
                locations = (await tlocs).ToArray();
                divisions = (await tdivs).ToArray();
                contractors = (await tcons).ToArray();
            }

            var slips = await payslipQuery.GetPayslipYtds(from, to);
            if (slips.FailedOrNull) throw new Exception(slips.Message);
            // A deferred projection, built once each payslip is wrapped, and enumerated when
            // StatsByEmployee groups it.
            var display = slips.Result.Select(p => PayslipDisplayViewModel.FromPayslip(p, contractors, itemTypes, activities, locations, divisions));
            // In the order of the employee pay stats report: by employer, then employee.
            foreach (var stat in EmployeePayStat.StatsByEmployee(display).OrderBy(a => a.ContractorName).ThenBy(a => a.EmployeeId))
                Stats.Add(stat);
            // Counts employees, because each stat is one employee's totals.
            Message = $"{Stats.Count} employees";
        }
        catch (Exception e)
        {
            logger.Error(e);
            Message = "ERROR!! " + e.Message;
        }
        // Placed after the try/catch, so the guard is released whether the load succeeded or
        // failed.
        PeriodVM.IsWorking = false;
    }
}
