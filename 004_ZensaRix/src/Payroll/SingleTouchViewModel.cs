/*
 * Drives the Single Touch Payroll screen. It loads STP-ready contractors and about five years of
 * pay runs into Summaries, and selecting a run loads that run's STP records as PayEventVM rows
 * grouped into reporting-case cards. Commands create per-employer STP records for a regular or
 * end-of-year run, validate them, and sign in or out through an Stp2Service that is built on the
 * first load. Super users also get preview-then-draft workflows: a sandbox prior-year setup and a
 * sandbox zeroing correction in test mode, and a production zeroing correction with a typed
 * confirmation otherwise. A draft can be persisted only from a preview held in fields, and every
 * message, including the rows' own, goes out as a string through MessageReceived.
 */
using System.Diagnostics;
using Yummy.App;
using Yummy.Central;
using Yummy.Client;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Payroll;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Yummy.Reporter.Payroll;
using Yummy.Types;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Linq;
using System.Reactive.Subjects;
using ZensaRix.Payroll.Stp;
using Yummy.Payroll.Stp;
using Prism.Commands;
using System.Collections.Generic;
using Yummy.Client.UI;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Reactive.Linq;


namespace ZensaRix.Payroll;

public partial class SingleTouchViewModel : NavigationViewModelBase
{
    private FarmAppSettings farmApp;
    private IContractorQuery contractorQuery;
    private IEmployeeQuery employeeQuery;
    private IPayrunQuery payrunQuery;
    private IStpTimelineQuery stpTimelineQuery;
    private IPaygQueries paygQuery;
    private IPayslipQuery payslipQuery;
    private IOrgConfigQuery orgConfigQuery;
    private IMessageStream mediator;
    private ILoggerFacade logger;
    private IAppSettingsQuery settingsQuery;
    /// <summary>
    /// Created in LoadServices on the first load, not by a constructor; CanSignIn reports false
    /// until it exists.
    /// </summary>
    private ZensaRix.Payroll.Stp.Stp2Service stpPayrunService;
    /// <summary>
    /// Read from the FMS settings in LoadServices and passed to each PayEventVM that addPayEvent
    /// creates.
    /// </summary>
    private bool enablePreviousBmsId;
    private string message;
    /// <summary>
    /// Backing list for the Summaries view: code adds, inserts and clears here, while bindings and
    /// the current-item tracking go through the ListCollectionView built over it.
    /// </summary>
    private ObservableCollection<StpRunVM> summaries;
    private StpRunVM stprun;
    private bool isLoading;
    private bool isLoadingStp;
    /// <summary>
    /// Set when loadStpRun is called while a load is running; the running load then starts one more
    /// load when it ends, so the latest selection is the one shown.
    /// </summary>
    private bool reloadStpRunPending;
    /// <summary>
    /// Single outlet for user-facing text: non-empty Message values, the flash helpers' prefixed
    /// lines, validation output and each row's forwarded messages all reach MessageReceived through
    /// it.
    /// </summary>
    private Subject<string> messageSubject = new();

    public ZensaRix.Shell.Common.LoadingViewModel LoadingVM { get; set; } = new ZensaRix.Shell.Common.LoadingViewModel();
    public ObservableCollection<Contractor> EnabledContractors { get; private set; } = new();
    public ObservableCollection<PayEventVM> PayRecords { get; private set; } = new();
    public ObservableCollection<StpReportingCaseCardVM> ReportingCaseCards { get; } = new();
    private System.Nullable<DateTime> selectedStartDate;
    private System.Nullable<DateTime> selectedEndDate;
    /// <summary>
    /// Subscriptions to each row's streams, kept so resetPayEvents can dispose them together with
    /// the rows.
    /// </summary>
    private List<IDisposable> paySubscriptions = new();
    private bool declarationAccepted;
    private string declarationAcceptedBy;
    private Contractor selectedSandboxEmployer;
    private string sandboxEmployeeIdsText = "";
    private string sandboxTargetFyEndingText = "2025";
    /// <summary>
    /// The built but unsaved setup event. A non-null retry target below is the newest matching
    /// rejected setup, and it switches the draft command and texts to regeneration.
    /// </summary>
    private StpHistory sandboxSetupPreview;
    private StpHistory sandboxSetupRetryTarget;
    /// <summary>
    /// Source record and preview for each zeroing workflow: both are set together by a successful
    /// preview and cleared together by the matching Invalidate method, and the draft Can checks
    /// need both.
    /// </summary>
    private StpHistory sandboxZeroingSource;
    private StpHistory sandboxZeroingPreview;
    private StpHistory productionZeroingSource;
    private StpHistory productionZeroingPreview;
    private string productionZeroingConfirmationText = "";

    /// <summary>
    /// Sets only the date range and the summaries view, leaving queries, services and commands
    /// unset. The range is the YummyWeek containing the date seven days ago: its Date and the six
    /// days after it.
    /// </summary>
    public SingleTouchViewModel()
    {
        var currentWeek = YummyWeek.FromDate(DateTime.Today.AddDays(-7));
        this.selectedStartDate = currentWeek.Date;
        this.selectedEndDate = currentWeek.Date.AddDays(6);

        EnabledContractors = new ObservableCollection<Contractor>();
        summaries = new ObservableCollection<StpRunVM>();
        Summaries = new ListCollectionView(summaries);
    }
    public SingleTouchViewModel(FarmAppSettings farmApp, IMessageStream mediator,
        IContractorQuery contractorQuery, IEmployeeQuery employeeQuery, IPayrunQuery payrunQuery, IPayslipQuery payslipQuery,
        ILoggerFacade logger, IOrgConfigQuery orgConfigQuery, IPaygQueries paygQuery)
    {
        this.farmApp = farmApp;
        this.contractorQuery = contractorQuery;
        this.employeeQuery = employeeQuery;
        this.payrunQuery = payrunQuery;
        // The as-cast leaves stpTimelineQuery null when the pay-run query does not also serve the
        // timeline. LoadPayruns then falls back to GetStpRunsAsync, ad hoc runs fail to load, the
        // retry lookup returns nothing and the zeroing previews stay disabled.
        this.stpTimelineQuery = payrunQuery as IStpTimelineQuery;
        this.payslipQuery = payslipQuery;
        this.mediator = mediator;
        this.logger = logger;
        this.orgConfigQuery = orgConfigQuery;
        this.paygQuery = paygQuery;

        settingsQuery = farmApp.AppSettingsQuery;
        EnabledContractors = new ObservableCollection<Contractor>();
        ReloadCommand = new DelegateCommand(ExecuteReload);
        // Commands with a Can method re-evaluate only when RaiseCanExecuteChanged is called, which
        // raise() and several property setters do.
        InitStpCommand = new DelegateCommand(ExecuteInitStp, CanInitStp);
        SignInCommand = new DelegateCommand(ExecuteSignIn, CanSignIn);
        SignOutCommand = new DelegateCommand(ExecuteSignOut, CanSignOut);
        ValidateCommand = new DelegateCommand(ExecuteValidation);
        ValidationReportCommand = new DelegateCommand(ExecuteValidationReport);
        // Passing null to onDetails clears SelectedPayRecord, and ShowDetails turns false with it.
        BackFromDetailsCommand = new DelegateCommand(() => onDetails(null));
        PreviewSandboxSetupCommand = new DelegateCommand(ExecutePreviewSandboxSetup, CanPreviewSandboxSetup);
        CreateSandboxSetupDraftCommand = new DelegateCommand(ExecuteCreateSandboxSetupDraft, CanCreateSandboxSetupDraft);
        PreviewSandboxZeroingCommand = new DelegateCommand(ExecutePreviewSandboxZeroing, CanPreviewSandboxZeroing);
        CreateSandboxZeroingDraftCommand = new DelegateCommand(ExecuteCreateSandboxZeroingDraft, CanCreateSandboxZeroingDraft);
        PreviewProductionZeroingCommand = new DelegateCommand(ExecutePreviewProductionZeroing, CanPreviewProductionZeroing);
        CreateProductionZeroingDraftCommand = new DelegateCommand(ExecuteCreateProductionZeroingDraft, CanCreateProductionZeroingDraft);

        summaries = new ObservableCollection<StpRunVM>();
        Summaries = new ListCollectionView(summaries);
        // CurrentChanged drives the whole record load for the selected run; CurrentChanging lets a
        // running operation veto the switch.
        Summaries.CurrentChanged += Summaries_CurrentChanged;
        Summaries.CurrentChanging += Summaries_CurrentChanging;
        // These go through the setters, so the draft commands, which already exist here, start
        // with their can-execute refreshed.
        DeclarationAccepted = false;
        DeclarationAcceptedBy = "";
    }
    public override string Title
    {
        get { return "Single Touch Payroll"; }
    }
    public string Message                 
    {
        get
        {
            return message;
        }
        set
        {
            message = value;
            // Non-empty text is also pushed to MessageReceived without a prefix; setting empty or
            // null only updates the bound properties.
            if (!string.IsNullOrEmpty(value))
                messageSubject.OnNext(value);
            OnPropertyChanged("Message");
            OnPropertyChanged("HasMessage");
        }
    }
    public bool HasMessage
    {
        get
        {
            return !string.IsNullOrEmpty(message);
        }
    }
    public IObservable<string> MessageReceived
    {
        get { return messageSubject.AsObservable(); }
    }
    public bool HasContractors
    {
        get
        {
            return EnabledContractors.Count > 0;
        }
    }
    public ListCollectionView Summaries { get; private set; }
    public StpRunVM StpRun
    {
        get { return stprun; }
        private set
        {
            stprun = value;
            OnPropertyChanged("StpRun");
            // Payrun and GotVars are computed from stprun, so they are raised with it.
            OnPropertyChanged("Payrun");
            OnPropertyChanged("GotVars");
        }
    }
    public PayrunSummary Payrun
    {
        get { return stprun?.Payrun; }
    }
    public bool GotVars
    {
        get { return HasContractors && Payrun != null; }
    }
    public bool IsLoading
    {
        get { return isLoading; }
        set 
        {
            isLoading = value;
            OnPropertyChanged("IsLoading"); 
        }
    }
    public bool IsLoadingStp
    {
        get { return isLoadingStp; }
        set
        {
            isLoadingStp = value;
            // raise() refreshes GotStpRecords, which is false while this flag is set, and the
            // commands that are blocked during a load.
            OnPropertyChanged("IsLoadingStp"); raise();
        }
    }

    public DateTime? SelectedStartDate
    {
        get { return selectedStartDate; }
        private set            
        {
            selectedStartDate = value;
            OnPropertyChanged("SelectedStartDate");
        }
    }
    public DateTime? SelectedEndDate
    {
        get { return selectedEndDate; }
        private set
        {
            selectedEndDate = value;
            OnPropertyChanged("SelectedEndDate");
        }
    }
    public bool DeclarationAccepted
    {
        get { return declarationAccepted; }
        set
        {
            declarationAccepted = value;
            OnPropertyChanged("DeclarationAccepted");
            // Only the draft commands depend on this checkbox; the preview commands need just the
            // declarant name.
            CreateSandboxSetupDraftCommand?.RaiseCanExecuteChanged();
            CreateSandboxZeroingDraftCommand?.RaiseCanExecuteChanged();
            CreateProductionZeroingDraftCommand?.RaiseCanExecuteChanged();
        }
    }
    public string DeclarationAcceptedBy
    {
        get { return declarationAcceptedBy; }
        set
        {
            declarationAcceptedBy = value;
            OnPropertyChanged("DeclarationAcceptedBy");
            // The declarant name is passed into every Prepare call and so is part of each preview;
            // changing it discards all three previews so no draft carries an older name. raise()
            // only re-raises this property's change event and does not run these invalidations.
            InvalidateSandboxSetupPreview();
            InvalidateSandboxZeroingPreview();
            InvalidateProductionZeroingPreview();
        }
    }
    public bool IsSuperUser
    {
        get { return farmApp?.YummyUser?.IsInRole("SuperUser") ?? false; }
    }
    public bool ShowSandboxSetup
    {
        // Test mode picks between the sandbox tools and the production zeroing tool, so at most
        // one set shows, and both need the SuperUser role.
        get { return IsStpTestMode && IsSuperUser; }
    }
    public bool ShowProductionZeroing
    {
        get { return !IsStpTestMode && IsSuperUser; }
    }
    public Contractor SelectedSandboxEmployer
    {
        get { return selectedSandboxEmployer; }
        set
        {
            selectedSandboxEmployer = value;
            OnPropertyChanged("SelectedSandboxEmployer");
            InvalidateSandboxSetupPreview();
        }
    }
    public string SandboxEmployeeIdsText
    {
        get { return sandboxEmployeeIdsText; }
        set
        {
            sandboxEmployeeIdsText = value;
            OnPropertyChanged("SandboxEmployeeIdsText");
            InvalidateSandboxSetupPreview();
        }
    }
    public string SandboxTargetFyEndingText
    {
        get { return sandboxTargetFyEndingText; }
        set
        {
            sandboxTargetFyEndingText = value;
            OnPropertyChanged("SandboxTargetFyEndingText");
            InvalidateSandboxSetupPreview();
        }
    }
    public bool HasSandboxSetupPreview
    {
        get { return sandboxSetupPreview != null; }
    }
    public string SandboxSetupDraftActionText
    {
        get { return sandboxSetupRetryTarget == null ? "Create reviewed unsent draft" : "Regenerate rejected draft"; }
    }

    public string SandboxSetupPreviewText
    {
        get
        {
            // Lists the payee IDs sorted, the target date, the payees' summed YTD gross and PAYGW
            // read from the payer event, and the payload hash. The W1/W2 and finalised parts are
            // fixed text, not read from the event.
            var payer = sandboxSetupPreview?.GetSTPEvent() as Stp2EventPayer;
            if (payer == null) return "";
            var ids = payer.EventRecords.Select(payee => payee.PayeePayrollID).OrderBy(id => id).ToArray();
            // With a retry target the text names the rejected record that the draft command will
            // pass on for regeneration.
            var action = sandboxSetupRetryTarget == null
                ? "PREVIEW ONLY — no StpHistory record exists."
                : $"PREVIEW ONLY — will regenerate rejected StpHistory {sandboxSetupRetryTarget.Id}.";
            return $"{action}\n"
                + $"Target date: {payer.PayUpdateDate:yyyy-MM-dd}; " 
                + $"payees: {ids.Length} [{String.Join(",", ids)}]\n"
                + $"Payee YTD gross: {payer.GetGrossPay():C2}; " 
                + $"PAYGW: {payer.GetTax():C2}; payer W1/W2: $0/$0; "
                + "finalised: no\n"
                + $"Payload SHA-256: {sandboxSetupPreview.PayloadSha256}";
        }
    }
    public bool HasSandboxZeroingPreview
    {
        get { return sandboxZeroingPreview != null; }
    }
    public string SandboxZeroingPreviewText
    {
        get
        {
            var original = sandboxZeroingSource?.GetSTPEvent() as Stp2EventPayer;
            var payer = sandboxZeroingPreview?.GetSTPEvent() as Stp2EventPayer;
            if (original == null || payer == null) return "";
            // Shows before and after values: the accepted source event's gross and tax next to
            // those of the zeroing event, with payee IDs in ordinal order.
            var ids = payer.EventRecords.Select(payee => payee.PayeePayrollID).OrderBy(id => id, StringComparer.Ordinal).ToArray();
            return $"PREVIEW ONLY — source StpHistory {sandboxZeroingSource.Id}\n"
                + $"Payees: {ids.Length} [{String.Join(",", ids)}]; " 
                + $"date: {payer.PayUpdateDate:yyyy-MM-dd}; finalised: no\n"
                + $"Gross YTD: {original.GetGrossPay():C2} → {payer.GetGrossPay():C2}; "
                + $"PAYGW: {original.GetTax():C2} → {payer.GetTax():C2}; " 
                + "payer W1/W2: $0/$0";
        }
    }
    public bool HasProductionZeroingPreview
    {
        get { return productionZeroingPreview != null; }
    }
    public string ProductionZeroingConfirmationText
    {
        get { return productionZeroingConfirmationText; }
        set
        {
            productionZeroingConfirmationText = value;
            OnPropertyChanged("ProductionZeroingConfirmationText");
            CreateProductionZeroingDraftCommand?.RaiseCanExecuteChanged();
        }
    }
    public string ProductionZeroingRequiredConfirmation
    {
        get
        {
            var payer = productionZeroingPreview?.GetSTPEvent() as Stp2EventPayer;
            // The phrase the user must type, built from the preview's payee count and the source
            // record's Id; three payees zeroed from source record 481 give "ZERO 3 FROM 481". It
            // is empty without a preview, and the draft command also requires a preview, so an
            // empty match alone never enables it.
            return payer == null || productionZeroingSource == null
                ? ""
                : $"ZERO {payer.EventRecords.Count} FROM {productionZeroingSource.Id}";
        }
    }
    public string ProductionZeroingPreviewText
    {
        get
        {
            var source = productionZeroingSource?.GetSTPEvent() as Stp2EventPayer;
            var payer = productionZeroingPreview?.GetSTPEvent() as Stp2EventPayer;
            if (source == null || payer == null) return "";
            var ids = payer.EventRecords.Select(payee => payee.PayeePayrollID).OrderBy(id => id, StringComparer.Ordinal).ToArray();
            // excluded keeps the source event's payees that also appear in the zeroing event, so
            // the sums shown are the source amounts the draft takes to zero; source payees A, B
            // and C with preview payees B and C sum only B and C.
            var excluded = source.EventRecords.Where(payee => ids.Contains(payee.PayeePayrollID, StringComparer.Ordinal)).ToArray();
            return $"PREVIEW ONLY - accepted source StpHistory {productionZeroingSource.Id}\nPayees absent from authoritative FY payroll: {ids.Length} [{String.Join(",", ids)}]\nDate: {payer.PayUpdateDate:yyyy-MM-dd}; finalised: no; payer W1/W2: $0/$0\nSelected source Gross/PAYGW: {excluded.Sum(payee => payee.GetGrossPay()):C2}/{excluded.Sum(payee => payee.GetTax()):C2} -> $0.00/$0.00\nPayload SHA-256: {productionZeroingPreview.PayloadSha256}";
        }
    }
    public bool GotStpRecords
    {
        // False during a record load or creation as well as when there are no rows.
        get { return (!isLoadingStp) && (!isCreatingStpRecord) && PayRecords != null && PayRecords.Count > 0; }
    }
    private bool isCreatingStpRecord;
    public bool IsCreatingStpRecord
    { 
        get { return isCreatingStpRecord; }
        private set
        {
            isCreatingStpRecord = value;
            OnPropertyChanged("IsCreatingStpRecord");
        } 
    }
    private bool isDoingSomething;
    public bool IsDoingSomething
    {
        get { return isDoingSomething; }
        private set
        {
            isDoingSomething = value;
            OnPropertyChanged("IsDoingSomething");
            // While true, every Can method that checks it disables its command, and
            // Summaries_CurrentChanging cancels changes of the selected run.
            raise();
        }
    }
    private bool isSignedIn;
    public bool IsSignedIn
    {
        get { return isSignedIn; }
        private set
        {
            isSignedIn = value;
            OnPropertyChanged("IsSignedIn");
            // raise() follows because the draft commands require a sign-in.
            raise();
        }
    }
    public bool ShowDetails
    {
        get { return SelectedPayRecord != null; }
    }
    public PayEventVM SelectedPayRecord { get; private set; }







    public DelegateCommand ReloadCommand { get; private set; }
    public DelegateCommand InitStpCommand { get; private set; }
    public DelegateCommand SignInCommand { get; private set; }
    public DelegateCommand SignOutCommand { get; private set; }
    public DelegateCommand ValidateCommand { get; private set; }
    public DelegateCommand ValidationReportCommand { get; private set; }
    public DelegateCommand BackFromDetailsCommand { get; private set; }
    public DelegateCommand PreviewSandboxSetupCommand { get; private set; }
    public DelegateCommand CreateSandboxSetupDraftCommand { get; private set; }
    public DelegateCommand PreviewSandboxZeroingCommand { get; private set; }
    public DelegateCommand CreateSandboxZeroingDraftCommand { get; private set; }
    public DelegateCommand PreviewProductionZeroingCommand { get; private set; }
    public DelegateCommand CreateProductionZeroingDraftCommand { get; private set; }
    private async void ExecutePreviewSandboxSetup()
    {
        // Rechecks the command's own conditions, so a call made while they no longer hold does
        // nothing.
        if (!CanPreviewSandboxSetup())
        {
            return;
        }

        // Parsing errors are shown directly and no busy state is entered.
        if (!TryReadSandboxSetupInputs(
                out var employeeIds,
                out var targetFyEnding,
                out var error))
        {
            flashErrorAsync(error);
            return;
        }

        IsDoingSomething = true;
        Message = "Building sandbox prior-year preview...";
        try
        {
            // For FY ending 2024 the target year runs 2023-07-01 to 2024-06-30 and the source year
            // is the next one, 2024-07-01 to 2025-06-30. Each check below throws, and the catch
            // turns the exception text into the user's error.
            var targetStart = new DateTime(targetFyEnding - 1, 7, 1);
            var targetEnd = new DateTime(targetFyEnding, 6, 30);
            var sourceStart = targetEnd.AddDays(1);
            var sourceEnd = new DateTime(targetFyEnding + 1, 6, 30);
            // Two prerequisites are both required: the pay-run query must confirm a submission for
            // the target FY, and the loaded summaries must hold an accepted regular run paid
            // inside the target FY. A failed query gives its own message, separate from a negative
            // answer.
            var targetSubmitted = await payrunQuery.HasSubmittedThisFY(
                targetFyEnding,
                SelectedSandboxEmployer.Id);
            bool hasRegularPayrun = summaries.Any(a =>
                a.IsRegularPayrun &&
                a.Status == "Accepted" &&
                (a.PaymentDate.Date >= targetStart) &&
                (a.PaymentDate.Date <= targetEnd));
            if (!targetSubmitted.Success)
            {
                throw new InvalidOperationException(
                    "The target-year STP submission prerequisite could not be verified. "
                    + targetSubmitted.Message);
            }
            if (!targetSubmitted.Result || !hasRegularPayrun)
            {
                throw new InvalidOperationException(
                    "An accepted regular STP submission for FY ending "
                    + $"{targetFyEnding} is required before the sandbox will "
                    + "accept an update.");
            }
            var targetResult = await paygQuery.GetYtdForContractorAsync(
                targetStart,
                targetEnd,
                SelectedSandboxEmployer.Id);
            if (!targetResult.Success)
            {
                throw new InvalidOperationException(
                    "Target-year payroll could not be verified. "
                    + targetResult.Message);
            }
            var sourceResult = await paygQuery.GetYtdForContractorAsync(
                sourceStart,
                sourceEnd,
                SelectedSandboxEmployer.Id);
            if (!sourceResult.Success)
            {
                throw new InvalidOperationException(
                    "Source YTD payroll could not be loaded. "
                    + sourceResult.Message);
            }
            // Only the typed employees are kept from the source year, and any typed ID without a
            // row stops the preview with the missing IDs ascending: typed 7, 12 and 30 with rows
            // for 7 and 12 reports 30.
            var selectedSource = sourceResult.Result
                .Where(a => employeeIds.Contains(a.EmployeeId))
                .ToArray();
            int[] missingSourceIds = employeeIds
                .Except(selectedSource.Select(a => a.EmployeeId))
                .OrderBy(a => a)
                .ToArray();
            if (missingSourceIds.Length > 0)
            {
                throw new InvalidOperationException(
                    "No source-year payroll was found for employee IDs: "
                    + String.Join(",", missingSourceIds));
            }
            var employeeResult = await employeeQuery.GetEmployeeDtos(employeeIds);
            if (!employeeResult.Success)
            {
                throw new InvalidOperationException(
                    "Employee data could not be loaded. "
                    + employeeResult.Message);
            }
            var employees = employeeResult.Result.ToArray();
            // Each employee's ATO details are validated and every error is prefixed with the
            // employee ID; any error stops the preview and all of them are listed, joined by
            // semicolons.
            var employeeErrors = employees.SelectMany(employee =>
            {
                var validation = OrgEmployeeDto.ValidateATOInfo(employee);
                return validation.isValid
                    ? Array.Empty<string>()
                    : validation.errors.Select(
                        error => $"{employee.EmployeeId}: {error}");
            }).ToArray();
            if (employeeErrors.Length > 0)
            {
                throw new InvalidOperationException(
                        "Resolve these records in People > Groups before "
                        + "continuing: "
                        + String.Join("; ", employeeErrors));
            }
            // Here the result is only kept in a field; storing happens in
            // ExecuteCreateSandboxSetupDraft through PersistSandboxPriorYearSetupAsync.
            var preview = stpPayrunService.PrepareSandboxPriorYearSetup(
                SelectedSandboxEmployer,
                selectedSource,
                targetResult.Result,
                employees,
                targetFyEnding,
                DeclarationAcceptedBy);
            if (!preview.Success)
            {
                throw new InvalidOperationException(preview.Message);
            }
            sandboxSetupPreview = preview.Result;
            // Looks for an earlier rejected setup with the same employer, target date and payees;
            // when one is found it is passed to the persist call as the record to regenerate, and
            // the texts change to say so.
            sandboxSetupRetryTarget = await FindRejectedSandboxSetupAsync(
                SelectedSandboxEmployer.Id,
                targetEnd,
                employeeIds);
            OnPropertyChanged("HasSandboxSetupPreview");
            OnPropertyChanged("SandboxSetupPreviewText");
            OnPropertyChanged("SandboxSetupDraftActionText");
            CreateSandboxSetupDraftCommand.RaiseCanExecuteChanged();
            flashSuccessAsync(
                "Sandbox preview built. Review it before creating the unsent draft.");
        }
        catch (Exception e)
        {
            // Any failure, including the prerequisite checks thrown above, clears a partly built
            // preview so the draft command cannot use it.
            InvalidateSandboxSetupPreview();
            flashErrorAsync(e.Message);
        }
        finally
        {
            Message = "";
            IsDoingSomething = false;
        }
    }
    private bool CanPreviewSandboxSetup()
    {
        // Previews need no sign-in or declaration checkbox, only the declarant name, an employer
        // and both inputs.
        return ShowSandboxSetup
            && !IsDoingSomething
            && SelectedSandboxEmployer != null
            && !String.IsNullOrWhiteSpace(SandboxEmployeeIdsText)
            && !String.IsNullOrWhiteSpace(SandboxTargetFyEndingText)
            && !String.IsNullOrWhiteSpace(DeclarationAcceptedBy);
    }
    private async void ExecuteCreateSandboxSetupDraft()
    {
        if (!CanCreateSandboxSetupDraft()) return;
        IsDoingSomething = true;
        // The case GUID is captured before saving because InvalidateSandboxSetupPreview nulls both
        // fields; a retry keeps the rejected record's case, so the reload reselects that case.
        bool retry = sandboxSetupRetryTarget != null;
        Message = retry
            ? "Regenerating the rejected sandbox draft..."
            : "Creating the reviewed sandbox draft...";
        var reportingCaseGuid = sandboxSetupRetryTarget?.ReportingCaseGuid
            ?? sandboxSetupPreview.ReportingCaseGuid;
        try
        {
            var saved = await stpPayrunService.PersistSandboxPriorYearSetupAsync(
                sandboxSetupPreview,
                sandboxSetupRetryTarget);
            if (!saved.Success) throw new InvalidOperationException(saved.Message);
            InvalidateSandboxSetupPreview();
            // LoadPayruns rebuilds the summaries with nothing selected, and moving to the run with
            // the captured case GUID fires CurrentChanged, which loads that case's records; with
            // no match the selection stays empty.
            await LoadPayruns();
            var created = summaries.FirstOrDefault(a =>
                a.ReportingCaseGuid == reportingCaseGuid);
            if (created != null)
            {
                Summaries.MoveCurrentTo(created);
            }
            flashSuccessAsync(retry
                ? "Rejected sandbox setup regenerated. It has not been resubmitted."
                : "Sandbox setup draft created. It has not been submitted.");
        }
        catch (Exception e)
        {
            flashErrorAsync(e.Message);
        }
        finally
        {
            Message = "";
            IsDoingSomething = false;
        }
    }
    private bool CanCreateSandboxSetupDraft()
    {
        // Unlike the preview, saving needs a live sign-in and the declaration checkbox.
        return ShowSandboxSetup
            && sandboxSetupPreview != null
            && IsSignedIn
            && DeclarationAccepted
            && !IsDoingSomething;
    }
    private bool TryReadSandboxSetupInputs(
        out int[] employeeIds,
        out int targetFyEnding,
        out string error)
    {
        // IDs may be split by any run of whitespace, commas or semicolons, so "12, 7;9" gives 12,
        // 7 and 9; empty pieces from leading separators are dropped.
        var rawIds = Regex.Split((SandboxEmployeeIdsText ?? "").Trim(), "[\\s,;]+")
            .Where(a => !String.IsNullOrWhiteSpace(a))
            .ToArray();
        bool allIdsParsed = rawIds.All(value =>
            int.TryParse(value, out var parsed) && parsed > 0);
        employeeIds = allIdsParsed
            ? rawIds.Select(int.Parse).ToArray()
            : Array.Empty<int>();
        targetFyEnding = 0;
        error = null;
        // Checks run in order and only the first failure is reported. Empty input passes the parse
        // check, since All is true for no items, and is caught by the count check. The year is
        // parsed only when the IDs pass, so targetFyEnding stays 0 after earlier failures: 3,3
        // fails as a duplicate and 1,2,3,4 as more than three.
        if (!allIdsParsed)
        {
            error = "Employee IDs must be positive whole numbers separated by "
                + "commas or spaces.";
        }
        else if (employeeIds.Length == 0)
        {
            error = "Enter at least one employee ID.";
        }
        else if (employeeIds.Distinct().Count() != employeeIds.Length)
        {
            error = "Employee IDs must be unique.";
        }
        else if (employeeIds.Length > 3)
        {
            error = "The sandbox rehearsal is limited to three employees.";
        }
        else if (!int.TryParse(SandboxTargetFyEndingText, out targetFyEnding) 
            || targetFyEnding < 2020 
            || targetFyEnding > DateTime.Today.Year)
        {
            error = "Enter a valid target financial-year ending year.";
        }
        return error is null;
    }
    private void InvalidateSandboxSetupPreview()
    {
        sandboxSetupPreview = null;
        sandboxSetupRetryTarget = null;
        OnPropertyChanged("HasSandboxSetupPreview");
        OnPropertyChanged("SandboxSetupPreviewText");
        OnPropertyChanged("SandboxSetupDraftActionText");
        PreviewSandboxSetupCommand?.RaiseCanExecuteChanged();
        CreateSandboxSetupDraftCommand?.RaiseCanExecuteChanged();
    }
    /// <summary>
    /// Finds the newest rejected sandbox setup matching the new preview. Candidate cases come from
    /// the loaded summaries, namely ad hoc runs on the target date with this purpose, and each case
    /// is loaded. A record is kept when its employer, status and purpose match and its payee IDs
    /// equal the selected ones as ordinal-sorted strings: IDs 12 and 7 become "12","7". The highest
    /// Id wins, and a record without an Id ranks lowest.
    /// </summary>
    private async Task<StpHistory> FindRejectedSandboxSetupAsync(
        int contractorId,
        DateTime targetDate,
        int[] employeeIds)
    {
        if (stpTimelineQuery == null)
        {
            // Without the timeline query there are no reporting cases to search, so there is no
            // retry target.
            return null;
        }
        var expectedIds = employeeIds
            .Select(a => a.ToString())
            .OrderBy(a => a, StringComparer.Ordinal)
            .ToArray();
        var matching = new List<StpHistory>();
        var guids = summaries.Where(a =>
            a.IsAdHocUpdate &&
            a.TimelineDate.Date == targetDate.Date &&
            a.SubmissionPurpose == "SandboxPriorYearSetup" &&
            a.ReportingCaseGuid.HasValue).Select(a => a.ReportingCaseGuid.Value)
            .Distinct().ToArray();
        foreach (var guid in guids)
        {
            var records = await stpTimelineQuery.GetStpReportingCaseAsync(guid);
            matching.AddRange(records.Where(record =>
            {
                var event_ = record.GetSTPEvent() as Stp2EventPayer;
                return record.ContractorId == contractorId &&
                    record.Status == "Rejected" &&
                    record.SubmissionPurpose == "SandboxPriorYearSetup" &&
                    event_ != null &&
                    expectedIds.OrderBy(id => id, StringComparer.Ordinal)
                        .SequenceEqual(event_.EventRecords
                            .Select(a => a.PayeePayrollID)
                            .OrderBy(id => id, StringComparer.Ordinal),
                    StringComparer.Ordinal);
            }));
        }
        return matching.OrderByDescending(a => a.Id ?? int.MinValue)
            .FirstOrDefault();
    }
    private async void ExecutePreviewSandboxZeroing()
    {
        if (!CanPreviewSandboxZeroing()) return;
        IsDoingSomething = true;
        Message = "Building sandbox zeroing preview...";
        try
        {
            // The selected run's reporting case must hold exactly one accepted sandbox setup. That
            // record becomes the source, and its employer must be an enabled contractor.
            var records = await stpTimelineQuery.GetStpReportingCaseAsync(StpRun.ReportingCaseGuid.Value);
            var acceptedSetups = records.Where(a => a.Status == "Accepted" && a.SubmissionPurpose == "SandboxPriorYearSetup").OrderByDescending(a => a.Id ?? int.MinValue).ToArray();
            if (acceptedSetups.Length != 1) throw new InvalidOperationException("The selected correction must contain exactly one accepted sandbox setup source.");
            var source = acceptedSetups[0];
            var employer = EnabledContractors.FirstOrDefault(a => a.Id == source.ContractorId);
            if (employer == null) throw new InvalidOperationException("The source STP employer is not enabled.");
            var preview = stpPayrunService.PrepareSandboxZeroingCorrection(source, employer, DeclarationAcceptedBy);
            if (!preview.Success) throw new InvalidOperationException(preview.Message);
            // Source and preview are stored together, as the draft command and the preview text
            // need both.
            sandboxZeroingSource = source;
            sandboxZeroingPreview = preview.Result;
            OnPropertyChanged("HasSandboxZeroingPreview");
            OnPropertyChanged("SandboxZeroingPreviewText");
            CreateSandboxZeroingDraftCommand.RaiseCanExecuteChanged();
            flashSuccessAsync("Zeroing preview built. Review it before creating the unsent draft.");
        }
        catch (Exception e)
        {
            InvalidateSandboxZeroingPreview();
            flashErrorAsync(e.Message);
        }
        finally { Message = ""; IsDoingSomething = false; }
    }
    private bool CanPreviewSandboxZeroing()
    {
        // Applies only in test mode, when the selected run is an ad hoc update whose case purpose
        // is a sandbox prior-year setup and a declarant name is set.
        return ShowSandboxSetup && !IsDoingSomething && stpTimelineQuery != null && StpRun?.IsAdHocUpdate == true && StpRun.ReportingCaseGuid.HasValue && StpRun.SubmissionPurpose == "SandboxPriorYearSetup" && !String.IsNullOrWhiteSpace(DeclarationAcceptedBy);
    }
    private async void ExecuteCreateSandboxZeroingDraft()
    {
        if (!CanCreateSandboxZeroingDraft()) return;
        IsDoingSomething = true;
        Message = "Creating the reviewed zeroing draft...";
        // Captured before the invalidation below nulls the source, and used after the reload to
        // reselect the source's case.
        var reportingCaseGuid = sandboxZeroingSource.ReportingCaseGuid;
        try
        {
            var saved = await stpPayrunService.PersistSandboxZeroingCorrectionAsync(sandboxZeroingSource, sandboxZeroingPreview);
            if (!saved.Success) throw new InvalidOperationException(saved.Message);
            InvalidateSandboxZeroingPreview();
            await LoadPayruns();
            var created = summaries.FirstOrDefault(a => a.ReportingCaseGuid == reportingCaseGuid);
            if (created != null) Summaries.MoveCurrentTo(created);
            flashSuccessAsync("Zeroing correction draft created. It has not been submitted.");
        }
        catch (Exception e)
        {
            flashErrorAsync(e.Message);
        }
        finally { Message = ""; IsDoingSomething = false; }
    }
    private bool CanCreateSandboxZeroingDraft()
    {
        return ShowSandboxSetup && sandboxZeroingSource != null && sandboxZeroingPreview != null && IsSignedIn && DeclarationAccepted && !IsDoingSomething;
    }
    private void InvalidateSandboxZeroingPreview()
    {
        sandboxZeroingSource = null;
        sandboxZeroingPreview = null;
        OnPropertyChanged("HasSandboxZeroingPreview");
        OnPropertyChanged("SandboxZeroingPreviewText");
        PreviewSandboxZeroingCommand?.RaiseCanExecuteChanged();
        CreateSandboxZeroingDraftCommand?.RaiseCanExecuteChanged();
    }
    private async void ExecutePreviewProductionZeroing()
    {
        if (!CanPreviewProductionZeroing()) return;
        IsDoingSomething = true;
        Message = "Building production zeroing preview...";
        try
        {
            var records = await stpTimelineQuery.GetStpReportingCaseAsync(StpRun.ReportingCaseGuid.Value);
            // The case must contain exactly one accepted legacy update that is an update, not an
            // end-of-year final and not a replacement; that record is the source.
            var legacyMutations = records.Where(a => a.Status == "Accepted" && a.SubmissionPurpose == "LegacyUpdate" && a.IsUpdate && !a.IsEOFYFinal && !a.IsReplacement).OrderByDescending(a => a.Id ?? int.MinValue).ToArray();
            if (legacyMutations.Length != 1) throw new InvalidOperationException("The selected correction must contain exactly one accepted legacy update source.");
            // Any zeroing attempt in the case that is not Rejected blocks a new one; a rejected
            // attempt does not, so a case can be tried again after rejection.
            if (records.Any(a => a.SubmissionPurpose == "AdHocZeroingUpdate" && a.Status != "Rejected")) throw new InvalidOperationException("This correction case already contains a zeroing attempt.");
            var source = legacyMutations[0];
            var employer = EnabledContractors.FirstOrDefault(a => a.Id == source.ContractorId);
            if (employer == null) throw new InvalidOperationException("The source STP employer is not enabled.");
            // The payroll for the source's financial year is loaded and passed with the source
            // into PrepareProductionZeroingCorrection.
            var yearYtd = await LoadAuthoritativeTargetYearYtd(source);
            var preview = stpPayrunService.PrepareProductionZeroingCorrection(source, employer, yearYtd, DeclarationAcceptedBy);
            if (!preview.Success) throw new InvalidOperationException(preview.Message);
            productionZeroingSource = source;
            productionZeroingPreview = preview.Result;
            // Clearing the typed confirmation makes the user type the phrase for this preview,
            // whose count or source can differ from an earlier one.
            productionZeroingConfirmationText = "";
            OnPropertyChanged("ProductionZeroingConfirmationText");
            OnPropertyChanged("HasProductionZeroingPreview");
            OnPropertyChanged("ProductionZeroingPreviewText");
            OnPropertyChanged("ProductionZeroingRequiredConfirmation");
            CreateProductionZeroingDraftCommand.RaiseCanExecuteChanged();
            flashSuccessAsync("Production zeroing preview built. Review every value before creating the unsent draft.");
        }
        catch (Exception e)
        {
            InvalidateProductionZeroingPreview();
            flashErrorAsync(e.Message);
        }
        finally { Message = ""; IsDoingSomething = false; }
    }
    private bool CanPreviewProductionZeroing()
    {
        return ShowProductionZeroing && !IsDoingSomething && stpTimelineQuery != null && StpRun?.IsAdHocUpdate == true && StpRun.ReportingCaseGuid.HasValue && StpRun.SubmissionPurpose == "LegacyUpdate" && !String.IsNullOrWhiteSpace(DeclarationAcceptedBy);
    }
    private async void ExecuteCreateProductionZeroingDraft()
    {
        if (!CanCreateProductionZeroingDraft()) return;
        IsDoingSomething = true;
        Message = "Creating the reviewed production zeroing draft...";
        var reportingCaseGuid = productionZeroingSource.ReportingCaseGuid;
        try
        {
            // The YTD is loaded again at save time rather than reused from the preview, so the
            // persist call receives payroll as it stands now.
            var yearYtd = await LoadAuthoritativeTargetYearYtd(productionZeroingSource);
            var saved = await stpPayrunService.PersistProductionZeroingCorrectionAsync(productionZeroingSource, productionZeroingPreview, yearYtd);
            if (!saved.Success) throw new InvalidOperationException(saved.Message);
            InvalidateProductionZeroingPreview();
            await LoadPayruns();
            var created = summaries.FirstOrDefault(a => a.ReportingCaseGuid == reportingCaseGuid);
            if (created != null) Summaries.MoveCurrentTo(created);
            flashSuccessAsync("Production zeroing correction draft created. It has not been submitted.");
        }
        catch (Exception e)
        {
            flashErrorAsync(e.Message);
        }
        finally { Message = ""; IsDoingSomething = false; }
    }
    private bool CanCreateProductionZeroingDraft()
    {
        // Besides sign-in and the declaration, the typed text, once trimmed, must equal the
        // required phrase exactly, case included; "zero 3 from 481" does not enable the command.
        return ShowProductionZeroing && productionZeroingSource != null && productionZeroingPreview != null && IsSignedIn && DeclarationAccepted && String.Equals((ProductionZeroingConfirmationText ?? "").Trim(), ProductionZeroingRequiredConfirmation, StringComparison.Ordinal) && !IsDoingSomething;
    }
    private async Task<PaymentSummaryYtd[]> LoadAuthoritativeTargetYearYtd(StpHistory source)
    {
        // The financial year comes from the source record's payment date; a failed query throws,
        // and both callers turn that into an error message.
        var targetFy = YummyFinYear.CreateFrom(source.PaymentDate);
        var result = await paygQuery.GetYtdForContractorAsync(targetFy.StartDate, targetFy.EndDate, source.ContractorId);
        if (!result.Success) throw new InvalidOperationException("Authoritative target-year payroll could not be loaded. " + result.Message);
        return result.Result.ToArray();
    }
    private void InvalidateProductionZeroingPreview()
    {
        productionZeroingSource = null;
        productionZeroingPreview = null;
        productionZeroingConfirmationText = "";
        OnPropertyChanged("ProductionZeroingConfirmationText");
        OnPropertyChanged("HasProductionZeroingPreview");
        OnPropertyChanged("ProductionZeroingPreviewText");
        OnPropertyChanged("ProductionZeroingRequiredConfirmation");
        PreviewProductionZeroingCommand?.RaiseCanExecuteChanged();
        CreateProductionZeroingDraftCommand?.RaiseCanExecuteChanged();
    }
    private async void ExecuteInitStp()
    {
        // Creates one STP record per enabled contractor for the selected run. A final run uses YTD
        // payment summaries for the financial year of the run's payment date, and any other run
        // uses payslip YTDs for the selected week. A contractor that already has a row is not
        // regenerated; its totals are compared with the stored record and differences are flashed.
        // A load failure ends the whole method and resets the creating flag.
        if (Payrun == null) { flashErrorAsync("You need to select a pay run"); return; }
        if (string.IsNullOrEmpty(DeclarationAcceptedBy) || !DeclarationAccepted) { flashErrorAsync("You must accept the declaration!"); return; }

        IsCreatingStpRecord = true;
        raise();

        Message = "Generating data for Single Touch Payroll";

        var week = Payrun.PayrollWeek;
        var acceptedBy = DeclarationAcceptedBy;
        var year = DateTime.Today.Year;
        bool isFinal = StpRun.IsFinal;

        foreach (var employer in EnabledContractors)
        {
            // Rows are matched to employers by the contractor Id of their STP record.
            var existingStp = PayRecords.FirstOrDefault(a => a.StpHistory.ContractorId == employer.Id);

            Message = $"Initialising STP record for {employer.ContractorName}";
            ResultMessage<StpHistory> dresult;
            if (isFinal)
            {
                var finyear = YummyFinYear.CreateFrom(Payrun.PaymentDate);
                var paygrs = await paygQuery.GetYtdForContractorAsync(finyear.StartDate, finyear.EndDate, employer.Id);
                if (!paygrs.Success)
                {
                    flashErrorAsync("Problem loading payment summaries: " + paygrs.Message);
                    IsCreatingStpRecord = false;
                    raise();
                    return;
                }
                var paygs = paygrs.Result;

                // With no summaries the contractor is skipped; in this branch that check comes
                // before the existing-row check, while the regular branch checks for an existing
                // row first.
                if (!paygs.Any())
                {
                    Message = $"No summaries for {employer.ContractorName}";
                    continue;
                }

                if (existingStp != null)
                {
                    Message = $"Record exists for {employer.ContractorName}. Regenerate if payslips or employee details have changed.";

                    // Gross is compared after rounding each summary to cents, and tax as a
                    // whole-dollar absolute amount; summaries of 100.004 and 200.006 round to
                    // 300.01 and match a stored 300.01.
                    if (paygs.Sum(a => Math.Round(a.GrossYtd,2)) != Math.Round(existingStp.StpHistory.GrossYtd,2))
                    {
                        flashErrorAsync("Gross has changed for " + employer.ContractorName, 2);
                    }
                    if (Math.Abs(Math.Round(paygs.Sum(a => a.TaxYtd), 0))
                        != Math.Round(existingStp.StpHistory.TaxYtd, 0))
                    {
                        flashErrorAsync($"Tax has changed for {employer.ContractorName} {Math.Abs(Math.Round(paygs.Sum(a => a.TaxYtd), 0))} {Math.Round(existingStp.StpHistory.TaxYtd, 0)}", 2);
                    }
                    continue;
                }

                var employeesResultf = await employeeQuery.GetEmployeeDtos(paygs.Select(a => a.EmployeeId).ToArray());
                if (!employeesResultf.Success)
                {
                    flashErrorAsync("Problem loading employees: " + employeesResultf.Message);
                    IsCreatingStpRecord = false;
                    raise();
                    return;
                }
                dresult = await stpPayrunService.AddEmployerFinalUpdateAsync(employer, paygs, employeesResultf.Result, acceptedBy, null);

                
            }
            else
            {
                var paysliprs = await payslipQuery.GetPayslipYtdsForContractor(selectedStartDate.Value, selectedEndDate.Value, employer.Id);
                if (!paysliprs.Success)
                {
                    flashErrorAsync("Problem loading payslips: " + paysliprs.Message);
                    IsCreatingStpRecord = false;
                    raise();
                    return;
                }
                var payslips = paysliprs.Result;


                if (existingStp != null)
                {
                    Message = $"Record exists for {employer.ContractorName}. Regenerate if payslips or employee details have changed.";
                    // Payslip gross is compared with the stored W1, and the absolute summed tax
                    // with W2, without rounding.
                    if (payslips.Sum(a => a.GrossPayAmount) != existingStp.StpHistory.EmployerPeriodW1)
                    {
                        flashErrorAsync("Gross has changed for " + employer.ContractorName, 2);
                    }
                    if (Math.Abs(payslips.Cast<IPayCosts>().Sum(a => a.Tax)) != existingStp.StpHistory.EmployerPeriodW2)
                    {
                        flashErrorAsync($"Tax has changed for {employer.ContractorName} {Math.Round(payslips.Cast<IPayCosts>().Sum(a => a.Tax), 0)} {existingStp.StpHistory.EmployerPeriodW2}", 2);
                    }
                    continue;
                }
                if (payslips.Count() == 0)
                {
                    Message = $"No payslips for {employer.ContractorName}";
                    continue;
                }
                var employeesResult = await employeeQuery.GetEmployeeDtos(payslips.Select(a => a.EmployeeId).ToArray());
                if (!employeesResult.Success)
                {
                    flashErrorAsync("Problem loading employees: " + employeesResult.Message);
                    IsCreatingStpRecord = false;
                    raise();
                    return;
                }
                dresult = await stpPayrunService.AddContractorPayRunAsync(employer, payslips, employeesResult.Result, acceptedBy);
            }
            Message = "";
            raise();
            // A created record becomes a new row with no individual updates, marked most recent; a
            // failure shows the service message and stops processing the remaining contractors.
            if (dresult.Success)
            {
                addPayEvent(dresult.Result, new StpHistory[] { }, true);
            }
            else
            {
                flashErrorAsync(dresult.Message);
                OnPropertyChanged("GotStpRecords");
                break;
            }
        }
        Message = "";
        IsCreatingStpRecord = false;
        raise();
    }
    private bool CanInitStp()
    {
        // Ad hoc update runs cannot be initialised here, and the command stays off while anything
        // is loading, creating or running.
        if (EnabledContractors == null || EnabledContractors.Count == 0) return false;
        if (Payrun == null) return false;
        if (StpRun?.IsAdHocUpdate == true) return false;
        if (IsLoadingStp || IsCreatingStpRecord || IsDoingSomething) return false;
        return true;
    }
    private async void ExecuteValidation()
    {
        // Writes its results straight to the message stream, one line per problem.
        if (Payrun == null) { flashErrorAsync("You need to select a pay run"); return; }
        var week = Payrun.PayrollWeek;
        foreach (var employer in EnabledContractors)
        {
            var payRecord = PayRecords.FirstOrDefault(a => a.ContractorId == employer.Id);
            if (payRecord == null)
            {
                // A contractor without a row has each of its employees for the run's week checked
                // for ATO details.
                var results = await scanEmployees(employer.Id, employeeQuery, week);
                
                if (results.Count() > 0)
                {
                    messageSubject.OnNext("error: Problems in " + employer.ContractorName);
                    foreach (var r in results)
                        messageSubject.OnNext($"{r.EmployeeId} {r.Name}: {r.Message}");
                }
                else
                {
                    messageSubject.OnNext("ok: " + employer.ContractorName);
                }
                continue;
            }
            var stp = payRecord.StpHistory;
            var payEvent = payRecord.PayEvent;

            var orgName = stp?.TradingName ?? payEvent.OrgName;
            // A contractor with a row has its pay event scanned and its payer event validated, and
            // it gets "ok" only when both find nothing.
            var results_ = PayEventVM.ScanEvents(payEvent);
            if (results_.Count()>0)
            {
                messageSubject.OnNext("error: Problems in " + orgName);
                foreach (var r in results_)
                    messageSubject.OnNext($"{r.EmployeeId} {r.Name}: {r.Message}");
            }

            var verrors = Stp2EventPayer.Validate(payEvent);
            if (verrors.Length > 0)
            {
                messageSubject.OnNext("error: Problems in " + orgName);
                foreach (var m in verrors)
                    messageSubject.OnNext($"x " + m);
                messageSubject.OnNext("error: Enter the correct employer info on the People -> Contractors page. Then REGENERATE and Send.");
            }
            if (verrors.Length == 0 && results_.Count()==0)
                messageSubject.OnNext("ok");
        }
    }
    private async void ExecuteValidationReport()
    {

    }
    private async void onChanged(PayEventVM payRecord)
    {
        // Raised by a row when its record changes; the run's status is recomputed from the STP
        // records of all rows.
        if (StpRun == null)
        {
            messageSubject.OnNext("reload page!!!");
            return;
        }
        updateStpRun(StpRun, PayRecords.Select(a => a.StpHistory).ToArray());
        OnPropertyChanged("GotStpRecords");
    }
    private async void onExport(PayEventVM payRecord)
    {
        // Builds the export from the row's current snapshot and opens the spreadsheet through the
        // shell. The employer is the enabled contractor whose BMS id for the org and payment date
        // matches the record, or whose name matches the trading name ignoring case; First throws
        // when none matches, which lands in the catch.
        var reporter = await StpReporter.Create(farmApp.OutputFolder, logger);
        var updatedPayEvent = payRecord.BuildCurrentSnapshot();
        try
        {
            var employer = EnabledContractors.First(a => a.GetBmsId(farmApp.Org.Code, payRecord.PaymentDate) == payRecord.StpHistory.BmsId || a.ContractorName.ToLower() == payRecord.StpHistory.TradingName.ToLower());
            var filename = await reporter.StpSpreadsheet(employer, updatedPayEvent);
            var process = Process.Start(new ProcessStartInfo(filename) { UseShellExecute = true });
        }
        catch (Exception ex)
        { 
            payRecord.PreviousBmsId = payRecord.BmsId; 
        }
    }
    /// <summary>
    /// Adds a row for the STP record with the individual updates of its employer, and hands the
    /// row's messages, changes, export and details requests on to this screen. Rows of an ad hoc
    /// run may send its ad hoc updates.
    /// </summary>
    private async Task addPayEvent(StpHistory stp, IEnumerable<StpHistory> individualUpdates, bool mostRecent, int attemptNumber = 1, int attemptCount = 1,
        bool isEffectiveAcceptedTransmission = false, string? previousPayloadSha256 = null, bool hasPreviousAttempt = false)
    {
        // employer is null when the record's contractor is not among the enabled contractors, and
        // the row receives it as is.
        var employer = EnabledContractors.FirstOrDefault(a => a.Id == stp.ContractorId);
        // Transmission evidence is fetched by record GUID before the row is built, one query per
        // row.
        var evidence = await payrunQuery.GetStpTransmissionEvidenceAsync(stp.Guid);
        var vm = new PayEventVM(stp, individualUpdates, stpPayrunService, employeeQuery, payslipQuery, paygQuery, employer, enablePreviousBmsId,
            mostRecent, attemptNumber, attemptCount, isEffectiveAcceptedTransmission, evidence, previousPayloadSha256, hasPreviousAttempt,
            canSendAdHoc: StpRun?.IsAdHocUpdate == true);
        // Each subscription is stored so that resetPayEvents disposes it before the row itself.
        paySubscriptions.Add(vm.MessageReceived.Subscribe(messageSubject.OnNext));
        paySubscriptions.Add(vm.Changed.Subscribe(onChanged));
        paySubscriptions.Add(vm.ExportRequested.Subscribe(onExport));
        paySubscriptions.Add(vm.DetailsRequested.Subscribe(onDetails));
        PayRecords.Add(vm);
    }
    private void onDetails(PayEventVM payRecord)
    {
        // A row opens the details view and null closes it, as ShowDetails follows
        // SelectedPayRecord.
        SelectedPayRecord = payRecord;
        OnPropertyChanged("SelectedPayRecord");
        OnPropertyChanged("ShowDetails");
    }
    
    private void updateStpRun(StpRunVM vm, StpHistory[] stps)
    {
        vm.UpdateStatus(stps);
    }





    private async void ExecuteSignIn()
    {
        // On success the signed-in name becomes the declarant, which discards any previews built
        // under another name; IsSignedIn follows the result either way.
        if (!CanSignIn()) return;
        IsDoingSomething = true;
        Message = "Signing in...";
        raise();
        var rr = await stpPayrunService.SignInAsync();
        if (rr.Success)
        {
            flashSuccessAsync(rr.Message + " Signed in as " + rr.Result);
            this.DeclarationAcceptedBy = rr.Result;
        }
        else
        {
            flashErrorAsync(rr.Message);
        }
        IsSignedIn = rr.Success;
        Message = "";
        IsDoingSomething = false;
        raise();
    }
    private bool CanSignIn()
    {
        if (EnabledContractors == null || EnabledContractors.Count == 0) return false;
        if (Payrun == null) return false;
        if (IsLoadingStp || IsCreatingStpRecord || IsDoingSomething) return false;
        return stpPayrunService != null;
    }

    private async void ExecuteSignOut()
    {
        IsDoingSomething = true;
        Message = "Signing out...";
        raise();
        var rr = await stpPayrunService.SignOutAsync();
        if (rr.Success)
        {
            flashSuccessAsync(rr.Message ?? "");
            
        }
        else
        {
            flashErrorAsync(rr.Message);
        }
        // A successful sign-out clears IsSignedIn and a failed one sets it; the declarant name is
        // left unchanged.
        IsSignedIn = !rr.Success;
        Message = "";
        IsDoingSomething = false;
        raise();
    }
    private bool CanSignOut()
    {
        // Sign-out has no preconditions.
        return true;
    }








    private async void ExecuteReload()
    {
        // Empties runs, rows and dates, then repeats the navigation load sequence; the service
        // loads first because CheckSignInState calls it.
        clear();
        raise();

        await LoadServices();
        await LoadContractors();
        await LoadPayruns();
        await CheckSignInState();

        raise();
    }
    private async Task LoadServices()
    {
        Message = "Reading settings...";        
        // The service is built once and kept across reloads, so the settings are read only on that
        // first load.
        if (stpPayrunService == null)
        {            
            var settingsResult = await settingsQuery.GetFMSSettings(DateTime.Today);
            // A failed settings read leaves Result null, and both flags default to false.
            bool embedded = settingsResult.Result?.UseEmbeddedBrowserStp ?? false;
            enablePreviousBmsId = settingsResult.Result?.EnablePreviousBmsId ?? false;
            
            stpPayrunService = new ZensaRix.Payroll.Stp.Stp2Service(mediator, farmApp.Org, farmApp.YummyUser.Username, farmApp.StationName, farmApp.AppDataFolder, embedded);
            logger.Log($"STP environment for org '{farmApp.Org?.Code}': {ZensaRix.Payroll.Stp.StpTestMode.EnvironmentName(stpPayrunService.IsTestMode)}", Category.Info, Yummy.Logging.Priority.None);
            // These properties depend on the service's environment, so bindings are refreshed once
            // it exists.
            OnPropertyChanged("IsStpTestMode");
            OnPropertyChanged("StpTestModeBanner");
            OnPropertyChanged("ShowSandboxSetup");
            OnPropertyChanged("ShowProductionZeroing");
        }
    }
    /// <summary>Whether this org is configured to submit to the ATO SANDBOX rather
    /// than the live system.</summary>
    public bool IsStpTestMode
    {
        get { return ZensaRix.Payroll.Stp.StpTestMode.IsActive(farmApp?.Org); }
    }
    public string StpTestModeBanner
    {
        get { return $"STP TEST MODE — org '{farmApp?.Org?.Code}' — pay events go to the Single Touch SANDBOX (ATO EVTE) and are NOT lodged to the live ATO."; }
    }
    private async Task<bool> LoadContractors()
    {
        Message = "Loading contractors...";
        this.EnabledContractors.Clear();        
        try
        {
            // Contractors are sorted by name and only STP-ready ones are kept.
            foreach (var contractor in (await contractorQuery.GetAllAsync())
                .OrderBy(a => a.ContractorName).ToArray().Where(a => a.IsStpReady).ToArray())
            {
                EnabledContractors.Add(contractor);
            }
            // The sandbox employer is kept when the new list still contains it, otherwise the
            // first contractor is chosen, or null when there is none.
            if (SelectedSandboxEmployer == null || !EnabledContractors.Contains(SelectedSandboxEmployer))
            {
                SelectedSandboxEmployer = EnabledContractors.FirstOrDefault();
            }
            if (EnabledContractors.Count() == 0) flashErrorAsync("No contractors are STP enabled!");
        }
        catch 
        {
            flashErrorAsync("Failed to load contractors!!");
            return false;
        }
        finally
        {
            OnPropertyChanged("HasContractors");
        }
        return true;
    }
    private async Task<bool> LoadPayruns()
    {
        // Clearing the current item first fires CurrentChanged with no item when a run was
        // selected, which drops the selected run, the dates and both zeroing previews before the
        // list is emptied.
        Summaries.MoveCurrentTo(null);
        summaries.Clear();
        isLoading = true;

        // The timeline runs from the YummyWeek of the date 60 months ago to the week before the
        // current one.
        var start = YummyWeek.FromDate(DateTime.Now.AddMonths(-60));
        var endWeek = YummyWeek.FromDate(DateTime.Today);
        var weekLast = endWeek.GetLastWeek();

        summaries.Clear();

        var ok = true;
        Message = "Loading pay runs...";
        try
        {
            // Without the timeline query only pay runs are listed, with no reporting cases.
            var vms = stpTimelineQuery == null
                ? await payrunQuery.GetStpRunsAsync(start.Date, weekLast.Date)
                : await stpTimelineQuery.GetStpTimelineAsync(start.Date, weekLast.Date);
            // Newest timeline date first; on the same date ad hoc updates come before finals, and
            // finals before regular runs.
            foreach (var run in vms.OrderByDescending(a => a.TimelineDate)
                .ThenBy(a => a.IsAdHocUpdate ? 0 : (a.IsFinal ? 1 : 2)))
            {
                summaries.Add(run);
            }
            var thisYear = weekLast.Year;
            // From June on, when no final run is paid in the year of last week, a placeholder
            // end-of-year run marked "Not sent" is added: from July onward whenever this check is
            // reached, and in June only when the next payday looks like it falls in the new
            // financial year. It goes before the first run paid on or before its date, keeping
            // date order; with no such run it is not added.
            if (DateTime.Today.Month > 5 && !summaries.Any(a => a.PaymentDate.Year == thisYear && a.IsFinal))
            {
                if (DateTime.Today.Month > 6 || NextPaydayIsProbablyNextFY(summaries))
                {
                    var eofyrun = PayrunSummary.CreateEmptyEofyRun(thisYear);
                    var insert = summaries.FirstOrDefault(a => a.PaymentDate <= eofyrun.PaymentDate);
                    if (insert != null)
                    {
                        var i = summaries.IndexOf(insert);
                        summaries.Insert(i, new StpRunVM(eofyrun, "Not sent", true));
                    }
                }
            }

            Message = "";
            flashSuccessAsync("Pay runs loaded", 2);
        }
        catch (Exception e)
        {
            ok = false;
            flashErrorAsync(e.Message, 3);
        }
        isLoading = false;
        return ok;
    }

    private bool NextPaydayIsProbablyNextFY(IEnumerable<StpRunVM> runs)
    {
        // Estimates the next payday as the last regular period end plus the typical gap plus the
        // typical delay; with no regular runs the answer is yes. Before that date the answer is
        // whether it falls after June. Once it has passed, the answer is yes only when more than
        // 20 days have gone since the period end and today is in June. Last end 9 June, gap 7 and
        // delay 4 give 20 June, so on 15 June the answer is no.
        var (pperiodend, mediandaysafterend, mediandaysaftergross) = AnalysePayruns(runs);
        if (pperiodend == null) return true;

        var nextPayDate = pperiodend.Value.AddDays(mediandaysafterend).AddDays(mediandaysaftergross);

        if (DateTime.Today < nextPayDate) return nextPayDate.Month > 6;

        if ((DateTime.Today-pperiodend.Value).TotalDays>20)
        {
            nextPayDate = DateTime.Today;
            if (nextPayDate.Month == 6) return true;
        }
        return false;
    }
    private (DateTime?, int mediandaysafterend, int mediandaysaftergross) AnalysePayruns(IEnumerable<StpRunVM> runs)
    {
        // Uses regular runs with positive gross, newest period start first. The delay is the
        // element at index Count/2 of the end-to-payment delays in that order. The second returned
        // slot holds the start-to-start gap, or 7 with one run, and the third the delay;
        // NextPaydayIsProbablyNextFY adds both, so their order does not change its result.
        var nofinals = runs.Where(a => a.IsRegularPayrun && a.Payrun.GrossWage > 0.00M).OrderByDescending(a => a.PayPeriodStart);
        if (!nofinals.Any()) return (null, 0, 0);

        var endtopaydelay = nofinals.Select(a => a.PaymentDate - a.PayPeriodEnd).ToList();
        var mediandaysafterend = endtopaydelay.ElementAt(endtopaydelay.Count() / 2).TotalDays;

        if (nofinals.Count() == 1)
            return (nofinals.First().PayPeriodEnd, 7, (int)mediandaysafterend);

        // Take and TakeLast of Count-1 pair each run with the next older one, so each difference
        // is positive; starts of 17, 10 and 3 June give gaps 7 and 7. After sorting, index Count/2
        // is the middle, or the upper middle for an even count.
        var grosspaydelay = nofinals.Take(nofinals.Count() - 1).Zip(nofinals.TakeLast(nofinals.Count() - 1)).Select(a => a.First.PayPeriodStart - a.Second.PayPeriodStart).OrderBy(a => a.TotalDays).ToList();
        var mediandaysaftergross = grosspaydelay.ElementAt(grosspaydelay.Count() / 2).TotalDays;

        return (nofinals.First().PayPeriodEnd, (int)mediandaysaftergross, (int)mediandaysafterend);
    }
    private async Task CheckSignInState()
    {
        // An existing sign-in supplies the declarant name; without one the name is cleared, which
        // disables the preview commands until the user signs in.
        var isSignedIn = await stpPayrunService.IsSignedInAsync();
        if (isSignedIn.Success)
        {
            this.DeclarationAcceptedBy = isSignedIn.Result;
            flashSuccessAsync("Signed in as " + isSignedIn.Result);
        }
        else
        {
            this.DeclarationAcceptedBy = "";
            flashErrorAsync("Please sign in");
        }
        IsSignedIn = isSignedIn.Success;
        this.SignInCommand.RaiseCanExecuteChanged();
    }







    private async Task loadStpRun()
    {
        // This guard defers re-entrant loads, for example when the selection changes while records
        // are still loading. The load is repeated once the current one finishes.
        if (IsLoadingStp) { reloadStpRunPending = true; return; }
        // Loads the selected run's STP records and rebuilds the rows: the whole reporting case for
        // an ad hoc update, the payment year's finals for an end-of-year run, and otherwise the
        // week's original pay events. Errors become a message, and the loading flag is reset
        // either way.
        if (EnabledContractors.Count == 0)
        {
            flashErrorAsync("Got no STP contractors");
            return;
        }

        if (Payrun == null)
        {
            flashErrorAsync("Please select a pay run");
            return;
        }

        IsLoadingStp = true; raise();
        try
        {
            resetPayEvents();

            var stps = new List<StpHistory>();
            var regularRuns = summaries.Where(a => a.IsRegularPayrun).ToArray();
            // Only the regular run with the latest period end counts as most recent: with regular
            // runs ending 2 and 9 June, selecting the 9 June run gives true, and a final or ad hoc
            // run gives false.
            var mostRecent = StpRun.IsRegularPayrun && regularRuns.Any()
                && StpRun.PayPeriodEnd == regularRuns.Max(a => a.PayPeriodEnd);

            if (StpRun.IsAdHocUpdate)
            {
                if (stpTimelineQuery == null || !StpRun.ReportingCaseGuid.HasValue)
                    throw new InvalidOperationException("This client cannot load the selected STP reporting case.");
                var history = await stpTimelineQuery.GetStpReportingCaseAsync(StpRun.ReportingCaseGuid.Value);
                stps.AddRange(history);
            }
            else if (StpRun.IsFinal)
            {
                var history = await payrunQuery.GetStpFinalsAsync(StpRun.PaymentDate.Year);
                stps.AddRange(history);
            }
            else
            {
                var history = await payrunQuery.GetStpHistoryAsync(Payrun.PayrollWeek);
                // Updates and finals are excluded, and the period must start on the run's week, so
                // only the week's original pay events are shown.
                stps.AddRange(history.Where(a => !a.IsUpdate && !a.IsEOFYFinal && a.PayPeriodStart.Date == Payrun.PayrollWeek.Date));
            }

            // With no records the rows stay empty after the reset above.
            if (stps.Count > 0)
            {
                await loadPayEvents(stps, mostRecent);
            }
        }
        catch (Exception ex)
        {
            flashErrorAsync("Could not load stp records. " + ex.Message);
        }
        IsLoadingStp = false;
        Message = null;
        raise();
        if (reloadStpRunPending)
        {
            reloadStpRunPending = false;
            await loadStpRun();
        }
    }
    private void Summaries_CurrentChanged(object sender, EventArgs e)
    {
        // The zeroing previews belong to the previously selected reporting case, so they are
        // dropped first.
        InvalidateSandboxZeroingPreview();
        InvalidateProductionZeroingPreview();
        StpRun = Summaries.CurrentItem as StpRunVM;
        if (Payrun == null)
        {
            SelectedStartDate = null;
            SelectedEndDate = null;
            return;
        }
        // An ad hoc update covers a single day, so both dates are its timeline date; other runs
        // span the seven days of the pay week.
        if (StpRun.IsAdHocUpdate)
        {
            SelectedStartDate = StpRun.TimelineDate;
            SelectedEndDate = StpRun.TimelineDate;
        }
        else
        {
            SelectedStartDate = Payrun.PayrollWeek.Date;
            SelectedEndDate = selectedStartDate.Value.AddDays(6);
        }
        // The load starts without being awaited; overlapping calls are handled by loadStpRun's
        // pending flag.
        loadStpRun();
    }
    private void Summaries_CurrentChanging(object sender, CurrentChangingEventArgs e)
    {
        // Blocks switching runs while a preview, draft or sign-in operation is running, when the
        // view allows cancelling.
        if (isDoingSomething && e.IsCancelable)
            e.Cancel = true;
    }

    private void flashErrorAsync(string msg, int seconds = 4)
    {
        // Both flash helpers only push a prefixed line onto the message stream.
        messageSubject.OnNext("error: " + msg);
    }
    private void flashSuccessAsync(string msg, int seconds = 4)
    {
        messageSubject.OnNext("success: " + msg);
    }

    private void clear()
    {
        summaries.Clear();
        resetPayEvents();
        SelectedStartDate = null;
        SelectedEndDate = null;
    }
    private void raise()
    {
        // Call this after any change that affects the Can methods, so bound flags and command
        // enablement stay current.
        OnPropertyChanged("GotStpRecords");
        OnPropertyChanged("GotVars");
        OnPropertyChanged("DeclarationAcceptedBy");
        InitStpCommand.RaiseCanExecuteChanged();
        SignInCommand.RaiseCanExecuteChanged();
        PreviewSandboxSetupCommand?.RaiseCanExecuteChanged();
        CreateSandboxSetupDraftCommand?.RaiseCanExecuteChanged();
        PreviewSandboxZeroingCommand?.RaiseCanExecuteChanged();
        CreateSandboxZeroingDraftCommand?.RaiseCanExecuteChanged();
        PreviewProductionZeroingCommand?.RaiseCanExecuteChanged();
        CreateProductionZeroingDraftCommand?.RaiseCanExecuteChanged();
    }
    private void resetPayEvents()
    {
        // Subscriptions are disposed before the rows, so disposed rows no longer deliver messages
        // or requests here; then rows, cards and the subscription list are emptied.
        foreach (var p in paySubscriptions)
            p.Dispose();
        foreach (var p in PayRecords)
            p.Dispose();
        PayRecords.Clear();
        ReportingCaseCards.Clear();
        paySubscriptions.Clear();
    }

    private async Task loadPayEvents(IEnumerable<StpHistory> stps, bool mostRecent)
    {
        if (PayRecords.Count > 0) resetPayEvents();

        // Employer-level records become rows, and individual records are attached to their
        // employer's row; when there are only individual records, they become the rows themselves.
        var mains = stps.Where(a => !a.IsIndividual()).OrderBy(a => a.TradingName).ToArray();
        IEnumerable<StpHistory> indys = stps.Where(a => a.IsIndividual()).OrderBy(a => a.EventDate);
        if (mains.Length == 0)
        {
            mains = indys.ToArray();
            indys = Array.Empty<StpHistory>();
        }
        // Records are grouped into reporting cases, and each transmission in a case gets its own
        // row with its attempt number, the attempt count and the previous attempt's payload hash.
        var cases = StpReportingCase.Assemble(mains);
        foreach (var reportingCase in cases)
        {
            for (var attemptIndex = 0; attemptIndex < reportingCase.Transmissions.Count; attemptIndex++)
            {
                var stp = reportingCase.Transmissions[attemptIndex];
                // An end-of-year final is not current when another final for the same contractor
                // and payment date is newer, by Id when both have one and otherwise by event date;
                // finals with Ids 40 and 52 leave only 52 able to be latest.
                var supersededByNewerFinal = stp.IsEOFYFinal && mains.Any(other =>
                    other.IsEOFYFinal && other.ContractorId == stp.ContractorId &&
                    other.PaymentDate.Date == stp.PaymentDate.Date && other.Guid != stp.Guid &&
                    ((other.Id.HasValue && stp.Id.HasValue && other.Id.Value > stp.Id.Value)
                    || ((!other.Id.HasValue || !stp.Id.HasValue) && other.EventDate > stp.EventDate)));
                // A row is latest only when its case marks it latest, no newer final replaces it,
                // and it is a final or the selected run is the most recent regular run.
                var latest = reportingCase.IsLatest(stp.Guid) && !supersededByNewerFinal
                    && (stp.IsEOFYFinal || mostRecent);
                await addPayEvent(stp, indys.Where(a => a.ContractorId == stp.ContractorId), latest, attemptIndex + 1, reportingCase.Transmissions.Count, reportingCase.ContributesToCurrentAcceptedPosition(stp.Guid), attemptIndex == 0 ? null : reportingCase.Transmissions[attemptIndex - 1].PayloadSha256, attemptIndex > 0);
            }
        }
        // Rows are grouped into cards by reporting case; a record with an empty case GUID gets a
        // card of its own, keyed by its own GUID.
        foreach (var caseGroup in PayRecords.GroupBy(a =>
            a.StpHistory.ReportingCaseGuid == Guid.Empty
                ? a.StpHistory.Guid
                : a.StpHistory.ReportingCaseGuid))
        {
            ReportingCaseCards.Add(new StpReportingCaseCardVM(caseGroup));
        }
        // Any open details view is closed, since its row was just replaced.
        onDetails(null);
    }
    public override async void OnNavigatedTo()
    {
        // Same sequence as the reload command, without first clearing the runs and rows.
        base.OnNavigatedTo();
        await LoadServices();
        await LoadContractors();
        await LoadPayruns();
        await CheckSignInState();
    }
    public override void OnNavigatedFrom()
    {
        base.OnNavigatedFrom();
    }
    private static async Task<IEnumerable<PayeeValidationError>> scanEmployees(int employerId, IEmployeeQuery employeeQuery, YummyWeek week)
    {

        // Collects one error per failed ATO check for every employee of the contractor in the
        // given week; an empty result means all passed.
        var results = new List<PayeeValidationError>();
        var employees = await employeeQuery.GetDtosForContractor(employerId, week);
        foreach (var e in employees)
        {
            var result = OrgEmployeeDto.ValidateATOInfo(e);
            var valid = result.isValid;
            var errors = result.errors;
            if (!valid)
            {
                foreach (var error in errors)
                {
                    results.Add(new PayeeValidationError(e.EmployeeId.Value, e.GetDisplayName(), error));
                }
            }
        }
        return results;
    }
}
