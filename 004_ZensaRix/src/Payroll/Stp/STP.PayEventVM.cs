/*
 * Wraps one Single Touch Payroll submission record (StpHistory) for binding. It exposes the
 * record's fields and runs the send, response-check, regenerate and fill-with-defaults actions
 * through IStpService and the payslip, PAYG and employee queries. The send, response-check and
 * regenerate actions share one pattern: set IsDoingSomething, call raise() to refresh bindings and
 * command states, await the service, log through messageSubject and Message, clear the flag,
 * raise() again, then push this instance on changedSubject. A successful regeneration swaps in the
 * returned record and rebuilds Employees from it. StpPayloadComparison turns two payload hashes
 * into a label comparing this attempt with the previous one.
 */
using Prism.Commands;
using Yummy.Payroll.Stp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.Types;
using Yummy.Contractors;
using Yummy.Payroll;
using Yummy.Employees;

namespace ZensaRix.Payroll.Stp;

/// <summary>
/// This is here for the PAYG Summaries page, trying to track the STP events better
/// as we make mistakes in the process
/// </summary>
public class PayEventVM: BindableBase, IDisposable {

    /// <summary>
    /// Items here are disposed and the list cleared by reload, and disposed again by Dispose.
    /// </summary>
    List<IDisposable> disposables = [];

    /// <summary>
    /// Fires with this instance after a send, a response check or a regeneration completes, whether
    /// it succeeded or failed, so a parent can refresh.
    /// </summary>
    Subject<PayEventVM> changedSubject = new ();
    /// <summary>
    /// Log lines for the parent; error lines are prefixed "error: " and success lines "success: "
    /// by the log helpers.
    /// </summary>
    Subject<string> messageSubject = new ();
    /// <summary>
    /// Export and details are not handled here; the commands only push this instance to whoever
    /// subscribes.
    /// </summary>
    Subject<PayEventVM> exportSubject = new();
    Subject<PayEventVM> detailsSubject = new();
    IStpService stpService;
    IPaygQueries paygQuery;
    Contractor employer;
    IPayslipQuery payslipQuery;
    IEmployeeQuery employeeQuery;
    /// <summary>
    /// Passed to the regeneration policy, so the action offered can depend on whether this is the
    /// newest record.
    /// </summary>
    bool mostRecent;
    /// <summary>
    /// Passed to StpSubmissionActionPolicy.CanSend when deciding whether sending is allowed.
    /// </summary>
    bool canSendAdHoc;
    string? message;
    bool isDoingSomething;
    bool gotBadData;
    /// <summary>
    /// Never set by the constructor, so it stays false until a caller sets it, and until then an
    /// EOFY final cannot be sent.
    /// </summary>
    bool hasSubmittedThisFY;
    string? previousBmsId;
    bool showPreviousBmsId;
    /// <summary>
    /// We want 3 clicks to actually regen
    /// </summary>
    int regenCounter = 0;
    /// <summary>
    /// StpHistory must be assigned before PayEvent is read, because PayEvent reads it. The commands
    /// must exist before loademployees runs, because loademployees calls raise(), which calls
    /// RaiseCanExecuteChanged on them.
    /// </summary>
    public PayEventVM(StpHistory stp, IEnumerable<StpHistory> individualUpdates, IStpService service, IEmployeeQuery employeeQuery
        , IPayslipQuery payslipQuery, IPaygQueries paygQuery, Contractor employer, bool enablePreviousBmsId
        , bool mostRecent = false, int attemptNumber = 1, int attemptCount = 1, bool isEffectiveAcceptedTransmission = false
        , IEnumerable<StpTransmissionEvidence>? transmissionEvidence = null, string? previousPayloadSha256 = null
        , bool hasPreviousAttempt = false, bool canSendAdHoc = false) {
        StpHistory = stp;

        this.stpService = service;
        this.employeeQuery = employeeQuery;
        this.payslipQuery = payslipQuery;
        this.paygQuery = paygQuery;
        this.employer = employer;
        showPreviousBmsId = enablePreviousBmsId;

        this.mostRecent = mostRecent;
        this.canSendAdHoc = canSendAdHoc;
        AttemptNumber = attemptNumber;
        AttemptCount = attemptCount;
        IsEffectiveAcceptedTransmission = isEffectiveAcceptedTransmission;
        // PayloadComparisonText example: hashes "abc" and "ABC" with hasPreviousAttempt true give
        // "Payload identical to previous attempt", since the comparison ignores case.
        TransmissionEvidence = StpTransmissionEvidenceVM.Create(transmissionEvidence);
        PayloadComparisonText = StpPayloadComparison.Describe(stp.PayloadSha256, previousPayloadSha256, hasPreviousAttempt);
        // Only an Stp2EventPayer supplies a previous BMS id; for any other event type
        // PreviousBmsId stays null.
        if (PayEvent is Stp2EventPayer stpNew) {
            PreviousBmsId = stpNew.PreviousBMSID;
        }

        Employees = new ObservableCollection<PayEventEmployeeVM>();

        SendSingleStpCommand = new DelegateCommand(ExecuteSendStp, CanSendStp);
        RegenCommand = new DelegateCommand(ExecuteRegen, CanRegen);
        ReadResponseCommand = new DelegateCommand(ExecuteReadResponse, CanReadResponse);
        ExportCommand = new DelegateCommand(() => exportSubject.OnNext(this));
        FixWithDefaultsCommand = new DelegateCommand(ExecuteFixWithDefaults);
        ShowDetailsCommand = new DelegateCommand(()=>detailsSubject.OnNext(this));
        // Populate employees
        loademployees(individualUpdates);

    }

    public StpHistory StpHistory {
        get; private set;
    }

    /// <summary>
    /// Read from StpHistory on every get, so after reload swaps the record this reflects the new
    /// one.
    /// </summary>
    public IStpPayEvent? PayEvent {
        get { return StpHistory.GetSTPEvent(); }
    }

    public ObservableCollection<PayEventEmployeeVM> Employees { get; private set; }

    public string Message { 
        get { return message; }
        set { 
            message = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Was this control used to do anything
    /// </summary>
    public bool IsDoingSomething {
        get { return isDoingSomething; }
        private set {
            isDoingSomething = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// ShowFixWithDefaultsAction is derived from this flag, so it is re-raised here too.
    /// </summary>
    public bool GotBadData {
        get { return gotBadData; }
        private set {
            gotBadData = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ShowFixWithDefaultsAction));
        }
    }
    public bool HasSubmittedThisFY {
        get { return hasSubmittedThisFY; }
        set {
            hasSubmittedThisFY = value;
            OnPropertyChanged();
        }
    }
    public string? PreviousBmsId {
        get { return previousBmsId; }
        set {
            previousBmsId = value;
            OnPropertyChanged();
        }
    }
    public bool ShowPreviousBmsId { get { return showPreviousBmsId; } }
    public int AttemptNumber { get; }
    public int AttemptCount { get; }
    /// <summary>
    /// Example: AttemptNumber 2 and AttemptCount 3 give HasMultipleAttempts true,
    /// IsLatestInReportingCase false and AttemptText "Attempt 2 of 3". With the defaults of 1 and
    /// 1, the text is "Single submission".
    /// </summary>
    public bool HasMultipleAttempts => AttemptCount > 1;
    public bool IsLatestInReportingCase => AttemptNumber == AttemptCount;
    public bool IsEffectiveAcceptedTransmission { get; }
    public IReadOnlyList<StpTransmissionEvidenceVM> TransmissionEvidence { get; }
    public bool HasTransmissionEvidence => TransmissionEvidence.Count > 0;
    public string? PayloadSha256 => StpHistory.PayloadSha256;
    public string PayloadComparisonText { get; }
    public string? SubmissionPurpose => StpHistory.SubmissionPurpose;
    public string AttemptText {
        get {
            return HasMultipleAttempts ? $"Attempt {AttemptNumber} of {AttemptCount}" : "Single submission";
        }
    }
    public DateTime PayPeriodStart {
        get { return StpHistory.PayPeriodStart; }
    }

    public DateTime PayPeriodEnd {
        get { return StpHistory.PayPeriodEnd; }
    }

    public string ABN {
        get { return StpHistory.ABN; }
    }

    public string TradingName {
        get { return StpHistory.TradingName; }
    }

    public string EmployerName {
        get { return StpHistory.EmployerName; }
    }

    public string EmployerDisplayName {
        // Example: trading name "Cafe" with employer name "Cafe Group" shows "Cafe (Cafe Group)";
        // when the two names are equal, only the trading name is shown.
        get { return TradingName == EmployerName ? TradingName : TradingName + " (" + EmployerName + ")"; }
    }

    public string BranchId {
        get { return StpHistory.BranchId; }
    }

    public int ContractorId {
        get { return StpHistory.ContractorId; }
    }

    public string BmsId {
        get { return StpHistory.BmsId; }
    }

    public DateTime EventDate {
        get { return StpHistory.EventDate; }
    }

    public DateTime PaymentDate {
        get { return StpHistory.PaymentDate; }
    }

    public string? PayrollTrxId {
        get { return StpHistory.PayrollTrxId; }
    }

    public string Creator {
        get { return StpHistory.Creator; }
    }

    public string StationName {
        get { return StpHistory.StationName; }
    }

    public string AcceptedBy {
        get { return StpHistory.AcceptedBy; }
    }

    public string Payload {
        get { return StpHistory.Payload; }
    }

    public string Status {
        get { return StpHistory.Status; }
    }

    public string? Response {
        get { return StpHistory.Response; }
    }
    public DateTimeOffset? SentAt {
        get { return StpHistory.SentAt; }
    }

    public DateTimeOffset? ResponseReceivedAt {
        get { return StpHistory.ResponseReceivedAt; }
    }

    public decimal EmployerPeriodW1 {
        get { return StpHistory.EmployerPeriodW1; }
    }

    public decimal EmployerPeriodW2 {
        get { return StpHistory.EmployerPeriodW2; }
    }

    public bool IsEOFYFinal {
        get { return StpHistory.IsEOFYFinal;}
    }

    public bool IsReplacement {
        get { return StpHistory.IsReplacement; }
    }
    public bool IsUpdate => StpHistory.IsUpdate;
    /// <summary>
    /// These three flags never overlap: an EOFY final is neither ad hoc nor regular, an update that
    /// is not final is ad hoc, and anything else is regular.
    /// </summary>
    public bool IsAdHocUpdate => IsUpdate && !IsEOFYFinal;
    public bool IsRegularSubmission => !IsEOFYFinal && !IsAdHocUpdate;
    public bool ShowRegenerateAction => GetRegenerationAction() != StpRegenerationAction.None;
    public bool ShowSendAction => StpSubmissionActionPolicy.CanSend(StpHistory, canSendAdHoc);
    /// <summary>
    /// Shown only after a send attempt failed validation and the policy still allows sending.
    /// </summary>
    public bool ShowFixWithDefaultsAction => GotBadData && ShowSendAction;
    public string RegenerateActionText => StpSubmissionActionPolicy.GetActionText(GetRegenerationAction());

    public decimal Gross {
        get { 
            // With no pay event, Gross and Tax both read 0.
            if (PayEvent != null) { 
                return PayEvent.GetGrossPay();
            }

            return 0;
        }
    }

    public decimal Tax {
        get {
            if (PayEvent != null) {
                return PayEvent.GetTax();
            }
            return 0;
        }
    }
    public IObservable<PayEventVM> Changed {
        get { return changedSubject.AsObservable(); }
    }

    /// <summary>
    /// Stuff in here gets logged up the tree
    /// </summary>
    public IObservable<string> MessageReceived {
        get { return messageSubject.AsObservable(); }
    }
    public IObservable<PayEventVM> ExportRequested {
        get { return exportSubject.AsObservable(); }
    }
    public IObservable<PayEventVM> DetailsRequested { 
        get { return detailsSubject.AsObservable(); }
    }
    public DelegateCommand SendSingleStpCommand {
        get; private set;
    }
    public DelegateCommand RegenCommand {
        get; private set;
    }
    public DelegateCommand ReadResponseCommand { get; private set; }
    public DelegateCommand ExportCommand {
        get; private set;
    }
    public DelegateCommand FixWithDefaultsCommand {
        get; private set;
    }
    public DelegateCommand ShowDetailsCommand {
        get; private set;
    }

    /// <summary>
    /// The guards run in order: command state, payee and employer validation (which sets
    /// GotBadData), the record's own CanSubmit, then the rule that an EOFY final needs an earlier
    /// submission this financial year. Each guard that fails logs its reason and stops before
    /// anything is sent.
    /// </summary>
    private async void ExecuteSendStp() {
        if (!CanSendStp()) return;

        if (validate(StpHistory) == false) {
            GotBadData = true;
            return;
        }
        if (StpHistory.CanSubmit() == false) {
            logError("Not in a send state " + StpHistory.TradingName + ": " + StpHistory.Status);
            return;
        }

        if (IsEOFYFinal && HasSubmittedThisFY == false) {
            logError("We were unable to process your submission because you have not reported using Single Touch Payroll for that financial year.");
            return;
        }

        IsDoingSomething = true;
        log("Sending...");
        // raise() runs before the await so every command re-queries CanExecute and is disabled
        // while IsDoingSomething is true.
        raise();
        var res = await stpService.SubmitPayEventAsync(StpHistory);

        if (res.Success) {
            logSuccess(res.Message);
        } else {
            logError(res.Message);
        }
        IsDoingSomething = false;
        raise();
        changedSubject.OnNext(this);
    }

    private bool CanSendStp() {
        if (IsDoingSomething) return false;
        return StpSubmissionActionPolicy.CanSend(StpHistory, canSendAdHoc);
    }

    /// <summary>
    /// The policy's action is checked first. Sent and Pending records are blocked until a response
    /// is read. Only the three regenerate-in-place actions also need CanRegenerate; the
    /// create-linked actions skip that check.
    /// </summary>
    private async void ExecuteRegen() {
        if (isDoingSomething) return;

        var regenerationAction = GetRegenerationAction();
        if (regenerationAction == StpRegenerationAction.None) {
            logError(StpHistory.CanMutatePayload()
                ? "No regeneration action is available for this STP submission."
                : "This STP payload is immutable. Create a new linked submission instead.");
            return;
        }

        var isSent = StpHistory.Status == "Sent";
        var isPending = StpHistory.Status == "Pending";
        var isAccepted = StpHistory.Status == "Accepted";

        if (isSent) {
            logError("Check response before resubmitting");
            return;
        }
        if (isPending) {
            logError("Wait and check response before resubmitting");
            return;
        }

        if ((regenerationAction == StpRegenerationAction.RegenerateRegularSubmission
            || regenerationAction == StpRegenerationAction.RegenerateFullFileReplacement
            || regenerationAction == StpRegenerationAction.RegenerateMegaFinalUpdate)
            && !StpHistory.CanRegenerate()) {
            logError("Cannot regenerate in this state");
            return;
        }

        // An accepted record needs three clicks. The first click warns and moves regenCounter from
        // 0 to 1, the second asks for confirmation and moves it to 2, and the third falls through,
        // resets the counter and regenerates.
        if (isAccepted && regenCounter == 0) {
            messageSubject.OnNext(regenerationAction == StpRegenerationAction.CreateRepeatedMegaFinalUpdate
                ? "This final has been accepted. Click again to create a revised final submission."
                : "This payroll event has been accepted. Click again to create its full file replacement.");
        } else if (isAccepted && regenCounter == 1) {
            messageSubject.OnNext("Click once more to confirm.");
        }
        if (isAccepted && regenCounter < 2) {
            regenCounter++;
            return;
        }

        regenCounter = 0;
        // Both final actions take the PAYG year-to-date path in doTheRightRegen; the two
        // replacement actions set isReplacement, which the regular regeneration call receives.
        var isFinal = regenerationAction == StpRegenerationAction.RegenerateMegaFinalUpdate
            || regenerationAction == StpRegenerationAction.CreateRepeatedMegaFinalUpdate;
        var isReplacement = regenerationAction == StpRegenerationAction.CreateFullFileReplacement
            || regenerationAction == StpRegenerationAction.RegenerateFullFileReplacement;

        IsDoingSomething = true;
        raise();
        await doTheRightRegen(regenerationAction, isFinal, isReplacement);
        IsDoingSomething = false;
        raise();
    }

    private bool CanRegen() {
        return !IsDoingSomething && GetRegenerationAction() != StpRegenerationAction.None;
    }

    /// <summary>
    /// All five inputs come from the current record and the constructor, so after reload the result
    /// can change; raise() re-reads ShowRegenerateAction and RegenerateActionText.
    /// </summary>
    private StpRegenerationAction GetRegenerationAction() {
        return StpSubmissionActionPolicy.GetRegenerationAction(
            StpHistory.Status,
            StpHistory.IsEOFYFinal,
            StpHistory.IsReplacement,
            StpHistory.IsUpdate,
            mostRecent);
    }

    /// <summary>
    /// Polls only when the record allows it, passing its AcceptedBy to the service. The closing
    /// log("") emits an empty line and leaves Message empty, so the result text stays only in the
    /// message stream.
    /// </summary>
    private async void ExecuteReadResponse() {
        if (isDoingSomething) return;

        if (StpHistory.CanPoll() == false) {
            logError("Cannot check response in this state");
            return;
        }

        IsDoingSomething = true;

        log("Querying status of STP submission");
        raise();
        var res = await stpService.CheckResponseAsync(StpHistory, StpHistory.AcceptedBy);
        if (!res.Success) {
            logError(res.Message);
        } else { 
            logSuccess(res.Message);
        }
        log("");

        IsDoingSomething = false;
        raise();
        changedSubject.OnNext(this);
    }

    private bool CanReadResponse() {
        if (IsDoingSomething) return false;
        if (StpHistory.CanPoll()) return true;

        return false;
    }
    /// <summary>
    /// Make a regen record (or a new linked record) and reload from it
    /// </summary>
    /// <param name="action"></param>
    /// <param name="isFinal"></param>
    /// <param name="isReplacement"></param>
    private async Task doTheRightRegen(StpRegenerationAction action, bool isFinal, bool isReplacement) {
        // The two Create actions make a new linked record; the other actions rebuild the payload
        // of this one.
        var createsLinkedRecord = action == StpRegenerationAction.CreateFullFileReplacement
            || action == StpRegenerationAction.CreateRepeatedMegaFinalUpdate;
        log(createsLinkedRecord ? "Creating linked STP submission" : "Regenerating STP payload");

        // The signed-in username is used when it is not null or empty; otherwise the record's
        // AcceptedBy is used.
        var acceptedBy = string.IsNullOrEmpty(stpService.SignedInUsername) ? StpHistory.AcceptedBy : stpService.SignedInUsername;

        ResultMessage<StpHistory> res;
        // Finals use PAYG year-to-date figures for the financial year ending in the payment's
        // year: payment year Y gives 1 July of Y-1 to 30 June of Y, filtered by the employer's id.
        if (isFinal) {
            // date period, contractor id
            var bothYtd = await paygQuery.GetYtdForContractorAsync(new DateTime(PaymentDate.Year - 1, 7, 1)
                , new DateTime(PaymentDate.Year, 6, 30), employer.Id);
            if (bothYtd.FailedOrNull) {
                res = ResultMessage<StpHistory>.Fail("Error: " + bothYtd.Message);
            } else if (bothYtd.Result.Count() == 0) {
                res = ResultMessage<StpHistory>.Fail("No payment summaries found for " + employer.ContractorName);
            } else {
                var paymentSummaries = bothYtd.Result;
                // Distinct, since the summaries can list an employee more than once.
                var empIds = paymentSummaries.Select(a => a.EmployeeId).Distinct().ToArray();
                var employees = await employeeQuery.GetEmployeeDtos(empIds);
                if (employees.FailedOrNull) {
                    res = ResultMessage<StpHistory>.Fail("Error: " + employees.Message);
                } else if (action == StpRegenerationAction.CreateRepeatedMegaFinalUpdate) {
                    res = await stpService.CreateRepeatedFinalUpdateAsync(StpHistory, employer, paymentSummaries, employees.Result, acceptedBy, PreviousBmsId);
                } else {
                    res = await stpService.UpdateThisFinalEventAsync(StpHistory, employer, paymentSummaries, employees.Result, acceptedBy, PreviousBmsId);
                }
            }
        } else {

            // Non-final events use payslip year-to-date data for this record's pay period and
            // contractor. The early returns below skip the changedSubject notification at the end.
            var p2 = await payslipQuery.GetPayslipYtdsForContractor(PayPeriodStart, PayPeriodEnd, ContractorId);
            if (p2.Success == false) {
                logError("Problem loading payslips");
                return;
            }
            var payslips = p2.Result;
            if (payslips.Count() == 0) {
                logError("No payslips found for " + employer.ContractorName);
                return;
            }
            var empIds2 = payslips.Select(a => a.EmployeeId).ToArray();
            var employees2 = await employeeQuery.GetEmployeeDtos(empIds2);

            if (action == StpRegenerationAction.CreateFullFileReplacement) {
                res = await stpService.CreateFullFileReplacementAsync(StpHistory, employer, payslips, employees2.Result, acceptedBy);
            } else {
                res = await stpService.RegenerateContractorPayrunAsync(StpHistory, employer, payslips, employees2.Result, isReplacement, acceptedBy);
            }

        }

        // On success the view model switches to the returned record, which for the linked actions
        // is the new submission rather than this one.
        if (res.Success == false) {
            logError(res.Message);
        } else {
            reload(res.Result);
            log("Done.");

        }
        changedSubject.OnNext(this);
    }

    /// <summary>
    /// Fill in missing data of the pay event with default values from the employer
    /// </summary>
    private void ExecuteFixWithDefaults() {
        // Changes only the in-memory pay event. GotBadData is cleared afterwards, which hides the
        // fix action and leaves sending to the user.
        CorrectEvents();
        messageSubject.OnNext("Click send to submit data corrected with default values.");
        messageSubject.OnNext("Modified data will not be saved.");
        GotBadData = false;
    }

    /// <summary>
    /// Fix the payeeevents with any missing data (ie contractor abn or empty name)
    /// </summary>
    public  int CorrectEvents() {
        // Returns whatever the pay event's CorrectEvents returns, with the employer supplied as
        // the source of the defaults.
        return PayEvent.CorrectEvents(this.employer);

    }

    /// <summary>
    /// Builds one row per payee of the current event. Each row gets the individual update records
    /// whose first payee has the same PayeePayrollID and whose EventDate is later than the event's
    /// PayUpdateDate. Rows are added ordered by EmployeeId, then bindings are refreshed and
    /// GotBadData is reset.
    /// </summary>
    private void loademployees(IEnumerable<StpHistory> individualUpdates) {

        var payEvent =  StpHistory.GetSTPEvent();

        var vms = new List<PayEventEmployeeVM>();
        foreach (var payee in payEvent.GetPayees()) {
            var newer = individualUpdates.Where(a => Enumerable.First(a.GetSTPEvent().GetPayees()).PayeePayrollID == payee.PayeePayrollID 
                && a.EventDate > payEvent.PayUpdateDate);

            var vm = new PayEventEmployeeVM(payee, newer);
            vms.Add(vm);
        }

        foreach (var vm in vms.OrderBy(a => a.EmployeeId)) {
            Employees.Add(vm);
        }

        raise();
        GotBadData = false;
    }

    /// <summary>
    /// Reset our base sender payload, used when we had an error
    /// </summary>
    /// <param name="stpRecord"></param>
    private void reload(StpHistory stpRecord) {
        // Rows are cleared before StpHistory is swapped so no row from the old record remains. The
        // rebuild passes no individual updates, so regenerated records start without newer-update
        // links.
        foreach (var ele in disposables) {
            ele.Dispose();
        }
        disposables.Clear();

        Employees.Clear();
        StpHistory = stpRecord;
        loademployees([]);
    }

    /// <summary>
    /// Replaces the event stored on the record and refreshes bindings; the Employees rows are not
    /// rebuilt here.
    /// </summary>
    public void RefreshPayload(STPEventViewModel payEvent) {
        StpHistory.SetSTPEvent(payEvent);
        raise();
    }

    /// <summary>
    /// Creates a STP2 record from the model of this object, *WITHOUT* sending it. 
    /// This is used to recreate the payload and export
    /// This doesn't save anything to the DB
    /// </summary>
    /// <returns></returns>
    public IStpPayEvent BuildCurrentSnapshot() {
        // The payer is shallow-copied, then each row's CurrentEvent is appended in Employees
        // order. Each row's event is cast to the payee type matching the payer type, and a payer
        // of any other type throws.
        if (PayEvent is STPEventViewModel stpEvent) {
            var build = STPEventViewModel.CopyShallow(stpEvent);
            foreach (var ele in Employees) {
                build.EventRecords.Add((STPEventEmpViewModel)ele.CurrentEvent);
            }
            return build;
        } else if (PayEvent is Stp2EventPayer stp2Event) {
            var build = Stp2EventPayer.CopyShallow(stp2Event);
            foreach (var ele in Employees) {
                build.EventRecords.Add((Stp2EventPayee)ele.CurrentEvent);
            }
            return build;
        }

        throw new Exception("what is this");

    }

    /// <summary>
    /// Payee checks run first and, if any fail, return before the employer checks, so one send
    /// attempt reports only one group of problems. The name in the messages falls back to the
    /// event's OrgName when TradingName is null.
    /// </summary>
    private bool validate(StpHistory stpHistory) {
        var payEvent = stpHistory.GetSTPEvent();
        var errors = ScanEvents(payEvent);
        var empName = stpHistory?.TradingName ?? payEvent.OrgName;

        if (errors.Count() > 0) {
            messageSubject.OnNext("error: Problems in " + empName);
            foreach (var ele in errors) {
                messageSubject.OnNext($"{ele.EmployeeId} {ele.Name}: {ele.Message}");
            }
            messageSubject.OnNext("error: a) Enter the correct employee info on the People page. Then REGENERATE and Send.");
            return false;
        }

        var res = Stp2EventPayer.Validate(payEvent);
        if (res.Length > 0) {
            messageSubject.OnNext("error: Problems in " + empName);
            foreach (var ele in res) {
                messageSubject.OnNext("x " + ele);
            }
            messageSubject.OnNext("error: Enter the correct employer info on the People -> Contractors page. Then REGENERATE and Send.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tests sspes for normal data
    /// </summary>
    /// <param name="payEvent"></param>
    /// <returns></returns>
    public static IEnumerable<PayeeValidationError> ScanEvents(IStpPayEvent payEvent) {
        // Adds one error per reason for each invalid payee. Example: payee id "A12" with two
        // reasons gives two entries, both with id 0, because the id does not parse as an integer.
        // A payee of an unknown type throws.
        var bads = new List<PayeeValidationError>();

        var payees = payEvent.GetPayees();
        foreach (var payee in payees) {

            (bool valid, string[] reasons) = payee switch {
                STPEventEmpViewModel p1 => STPEventEmpViewModel.ValidateATOInfo(p1),
                Stp2EventPayee p2 => Stp2EventPayee.ValidateATOInfo(p2),
                _ => throw new Exception("what is this?")
            };

            if (!valid) {
                foreach (var msg in reasons) {
                    // calls the info in to strings to be placed in the collection
                    if (int.TryParse(payee.PayeePayrollID, out var id) == false) {
                        id = 0;
                    }
                    bads.Add(new PayeeValidationError(id, EmployeeSummary.GetDisplayName(payee.PayeeFirstName, payee.PayeeFamilyName), msg));

                }
            }
        }

        return bads.ToArray();
    }

    /// <summary>
    /// Error and success lines go to the stream with a prefix, while Message keeps the bare text
    /// for binding.
    /// </summary>
    private void logError(string msg) {
        messageSubject.OnNext("error: " + msg);
        this.Message = msg;
    }

    private void logSuccess(string msg) {
        messageSubject.OnNext("success: " + msg);
        this.Message = msg;
    }

    /// <summary>
    /// A null message is sent to the stream as "", while Message itself becomes null.
    /// </summary>
    private void log(string? msg) {
        messageSubject.OnNext(msg ?? "");
        Message = msg;
    }
    /// <summary>
    /// Call after StpHistory or IsDoingSomething changes: it re-raises the record-derived and
    /// action-visibility properties, then makes the three state-dependent commands re-query
    /// CanExecute.
    /// </summary>
    private void raise() {
        OnPropertyChanged(nameof(PayPeriodStart));
        OnPropertyChanged(nameof(PayPeriodEnd));
        OnPropertyChanged(nameof(ABN));
        OnPropertyChanged(nameof(TradingName));
        OnPropertyChanged(nameof(EmployerName));
        OnPropertyChanged(nameof(EmployerDisplayName));
        OnPropertyChanged(nameof(BranchId));
        OnPropertyChanged(nameof(ContractorId));
        OnPropertyChanged(nameof(BmsId));
        OnPropertyChanged(nameof(EventDate));
        OnPropertyChanged(nameof(PaymentDate));
        OnPropertyChanged(nameof(PayrollTrxId));
        OnPropertyChanged(nameof(Creator));
        OnPropertyChanged(nameof(StationName));
        OnPropertyChanged(nameof(AcceptedBy));

        OnPropertyChanged(nameof(Status));
        OnPropertyChanged(nameof(Response));
        OnPropertyChanged(nameof(SentAt));
        OnPropertyChanged(nameof(ResponseReceivedAt));

        OnPropertyChanged(nameof(EmployerPeriodW1));
        OnPropertyChanged(nameof(EmployerPeriodW2));
        OnPropertyChanged(nameof(IsEOFYFinal));
        OnPropertyChanged(nameof(IsReplacement));
        OnPropertyChanged(nameof(IsUpdate));
        OnPropertyChanged(nameof(IsAdHocUpdate));
        OnPropertyChanged(nameof(IsRegularSubmission));
        OnPropertyChanged(nameof(ShowRegenerateAction));
        OnPropertyChanged(nameof(ShowSendAction));
        OnPropertyChanged(nameof(ShowFixWithDefaultsAction));
        OnPropertyChanged(nameof(RegenerateActionText));

        OnPropertyChanged(nameof(Gross));
        OnPropertyChanged(nameof(Tax));

        OnPropertyChanged(nameof(IsDoingSomething));

        SendSingleStpCommand.RaiseCanExecuteChanged();
        RegenCommand.RaiseCanExecuteChanged();
        ReadResponseCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Called when the UI is unloaded, remove events
    /// </summary>
    public void Dispose() {
        // Disposes each item in disposables.
        foreach (var ele in disposables) {
            ele.Dispose();
        }
    }

}

/// <summary>
/// Four outcomes: no previous attempt gives "Baseline payload"; a blank or null hash on either side
/// gives "unavailable"; otherwise the hashes are compared ignoring case. Example: "abc" against
/// "abd" with a previous attempt gives "Payload differs from previous attempt".
/// </summary>
public static class StpPayloadComparison {
    public static string Describe(string? currentHash, string? previousHash, bool hasPreviousAttempt) {
        if (!hasPreviousAttempt) {
            return "Baseline payload";
        }
        if (string.IsNullOrWhiteSpace(currentHash) || string.IsNullOrWhiteSpace(previousHash)) {
            return "Payload comparison unavailable";
        }
        return string.Equals(currentHash, previousHash, StringComparison.OrdinalIgnoreCase)
            ? "Payload identical to previous attempt"
            : "Payload differs from previous attempt";
    }
}
