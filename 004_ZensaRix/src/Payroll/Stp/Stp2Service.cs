/*
 * Builds STP2 pay-event payloads from payslip or year-to-date data, wraps each in a StpHistory
 * record persisted through the message mediator, and lodges or polls those records through the
 * sender. The constructor reads the organisation's test mode once and derives endpoints, client
 * id, tenant, product id and payee marker from it, and the payload-building paths below pick up
 * the product id and marker. Regular, replacement and EOFY-final flows share one shape: check
 * inputs, build the payload, create or update a record, then send a command and report failure if
 * the mediator refuses it. Zeroing corrections and sandbox prior-year setup are split in two: a
 * Prepare method builds an unsaved draft, and a matching Persist method checks that draft again
 * (hash, signed-in user, links and payload shape) before creating it. Submission and response
 * checks sign in first, then write a sent or response event through evidence persistence and apply
 * it to the record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Yummy.Types;
using Yummy.Payroll;
using Yummy.Payroll.Stp;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.App;

namespace ZensaRix.Payroll.Stp
{
    using static Yummy.Payroll.Stp.Stp2EventPayee;
    using static System.Net.Mime.MediaTypeNames;

    /// <summary>
    /// A service that converts pay runs to STP2 payloads, keeps their history
    /// records and submits them to Single Touch.
    /// </summary>
    public class Stp2Service : BindableBase, IStpService
    {
        // this is the "documented default" stolen from the SingleTouch
        // sample app
        private readonly string ApiEndPoint;

        /// <summary>
        /// Lodgement endpoint pair. The constructor copies one into ApiEndPoint, and
        /// SubmitPayEventAsync compares ApiEndPoint with the sandbox constant to detect a mismatch
        /// between environments.
        /// </summary>
        private const string ApiEndPointSandbox2020 = "https://sandbox-api.singletouch.com.au/api/STPEvent2020";
        private const string ApiEndPointLive2020 = "https://api.singletouch.com.au/api/STPEvent2020";


        // this is the "documented default" stolen from the SingleTouch
        // sample app
        private readonly string ApiPollEndPoint;

        /// <summary>
        /// Poll endpoint pair used by response checks. It is chosen from the same flag as the
        /// lodgement endpoint, so both point at the same environment.
        /// </summary>
        private const string ApiPollEndPointSandbox = "https://sandbox-api.singletouch.com.au/api/STPEventPollResult";
        private const string ApiPollEndPointLive = "https://api.singletouch.com.au/api/STPEventPollResult";


        // The client id is obtained from https://account.singletouch.com.au
        private readonly string ClientId;

        /// <summary>
        /// Chosen by test mode. The chosen id also becomes the single API scope when ' openid' is
        /// appended to it.
        /// </summary>
        private const string ClientIdSandbox = "<sandbox-client-id>";
        private const string ClientIdLive = "<live-client-id>";

        /// <summary>
        /// The chosen value reaches generated payloads through stpProductId. Each Persist method
        /// compares a draft's ProductID with SandboxProductId or ProductId directly, so a payload
        /// built for the other environment is refused.
        /// </summary>
        private const string SandboxProductId = "<sandbox-product-id>";
        private const string ProductId = "<product-id>";
        /// <summary>
        /// In sandbox mode this value is handed to the payee builders as payeeTestCaseMarker. In
        /// live mode they receive null instead.
        /// </summary>
        private const string SandboxPayeeMarker = "TestCaseQE";

        /// <summary>
        /// Holds exactly one scope, built in the constructor after ClientId is chosen.
        /// </summary>
        private readonly string[] ApiScopes;

        private string TenantSandbox = "singletouchsandbox";
        private string TenantLive = "singletouch";
        /// <summary>
        /// Set in the constructor from TenantSandbox or TenantLive and passed to the sender's
        /// initialisation.
        /// </summary>
        private string Tenant;

        // for some reason this policy is hard-coded inside the sample app
        private string PolicySignUpSignIn = "B2C_1_singletouch";

        /// <summary>
        /// Fixed at construction. It guards the sandbox-only and production-only methods, while
        /// SubmitPayEventAsync asks StpTestMode again at send time.
        /// </summary>
        public bool IsTestMode { get; }
        /// <summary>
        /// Receives the create, regenerate and update commands that persist history records.
        /// </summary>
        private readonly Yummy.Types.IMessageStream mediator;
        /// <summary>
        /// Writes sent and response events before they are applied to the in-memory record.
        /// Submission reports failure when this write fails.
        /// </summary>
        private readonly StpEvidencePersistence evidencePersistence;
        /// <summary>
        /// Created and initialised in the constructor. The sign-in, submit and response methods all
        /// go through it.
        /// </summary>
        private STP2Send stpSender;
        private Organisation org;
        private string username;
        private string stationName;
        private string appDataFolder;
        /// <summary>
        /// Either SandboxProductId or ProductId. It is stamped onto payloads built here and handed
        /// to the payload builders.
        /// </summary>
        private readonly string stpProductId;
        /// <summary>
        /// Null when the organisation routes to production.
        /// </summary>
        private readonly string payeeTestCaseMarker;
        /// <summary>
        /// The last username confirmed by SignInAsync or IsSignedInAsync. Every Persist method
        /// requires it to equal the draft's AcceptedBy, ignoring case.
        /// </summary>
        private string signedInUsername;

        public string SignedInUsername
        {
            get { return signedInUsername; }
            private set
            {
                signedInUsername = value;
                // Raises the change notification so anything bound to this service sees sign-in
                // and sign-out.
                OnPropertyChanged("SignedInUsername");
            }
        }

        private FMSAppSettings settings;

        /// <summary>
        /// Constructor, routes to the sandbox or live Single Touch environment
        /// according to the organisation's test mode.
        /// </summary>
        /// <param name="org"></param>
        /// <param name="username"></param>
        /// <param name="stationName"></param>
        public Stp2Service(Yummy.Types.IMessageStream mediator, Organisation org, string username, string stationName, string appDataFolder, bool useEmbeddedBrowser)
        {
            this.mediator = mediator;
            evidencePersistence = new StpEvidencePersistence(mediator, 3);
            this.org = org;
            this.username = username;
            this.stationName = stationName;
            this.appDataFolder = appDataFolder;
            // STP environment maps to org.IsTestMode (now persisted).
            bool sandbox = StpTestMode.IsActive(org);
            IsTestMode = sandbox;
            // Every environment choice below follows from the single sandbox flag, so the
            // endpoint, credentials, tenant, product id and marker always belong to the same
            // environment.
            ApiEndPoint = sandbox ? ApiEndPointSandbox2020 : ApiEndPointLive2020;
            ApiPollEndPoint = sandbox ? ApiPollEndPointSandbox : ApiPollEndPointLive;
            ClientId = sandbox ? ClientIdSandbox : ClientIdLive;
            Tenant = sandbox ? TenantSandbox : TenantLive;
            stpProductId = sandbox ? SandboxProductId : ProductId;
            payeeTestCaseMarker = sandbox ? SandboxPayeeMarker : null;

            // Example: a client id of abc gives the one scope 'abc openid'.
            ApiScopes = new string[] { ClientId + " openid" };
            string msg = "";
            this.stpSender = new STP2Send(useEmbeddedBrowser);

            // SingleTouchInit reports problems by filling msg through ref rather than by throwing.
            this.stpSender.SingleTouchInit(appDataFolder, ApiEndPoint, ApiPollEndPoint, ApiScopes, ClientId, Tenant, PolicySignUpSignIn, ref msg);

            // Any non-empty message makes the constructor throw, so no service object exists with
            // a sender that failed initialisation.
            if (!String.IsNullOrEmpty(msg))
            {
                throw new Exception(msg);
            }

        }

        /// <summary>
        /// Builds a regular payload from the payslip batch, wraps it in a new history record and
        /// persists it with CreateStpCommand. An empty batch throws. If the build fails, the method
        /// returns Success=false with a null record and sends no command.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> AddContractorPayRunAsync(Yummy.Contractors.Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, string acceptedBy)
        {
            // Fails before anything is built. GenerateRegularPayload repeats the same check for
            // its other callers.
            if (payslips.FirstOrDefault() == null) { throw new ArgumentException("need a payslip or two!"); }

            var payResult = GenerateRegularPayload(employer, payslips, employees, false, acceptedBy);

            StpHistory stpRecord = null;
            if (payResult.Success)
            {
                Stp2EventPayer payEvent = payResult.Result;

                stpRecord = StpHistory.CreateFromPayload(payEvent, employer, username, stationName);


                var createCmd = new CreateStpCommand(Guid.NewGuid(), stpRecord);
                var createResult = await mediator.SendAsync(createCmd);

                if (!createResult.Success)
                {
                    // Detaches the payload from the record that was just built before reporting
                    // that the create command failed.
                    stpRecord.SetSTPEvent(null);
                    return ResultMessage<StpHistory>.Fail("Error sending create command");
                }
            }

            // Success and message come from the payload build. The record is null exactly when the
            // build failed.
            return new ResultMessage<StpHistory>(payResult.Success, payResult.Message, stpRecord);
        }

        /// <summary>
        /// Rebuilds the payload of an existing record in place. Non-final updates and records that
        /// refuse mutation are rejected before any payload is built. Only after the mediator
        /// accepts RegenerateStpCommand is the command accepted locally and its event applied, so
        /// the in-memory record follows the persisted one.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> RegenerateContractorPayrunAsync(StpHistory stpRecord, Yummy.Contractors.Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, bool isReplacement, string acceptedBy)
        {
            if (stpRecord.IsUpdate && !stpRecord.IsEOFYFinal)
            {
                return ResultMessage<StpHistory>.Fail("Non-final STP update actions are dormant and cannot be regenerated.");
            }
            if (!stpRecord.CanMutatePayload())
            {
                return ResultMessage<StpHistory>.Fail("This STP payload is immutable. Create a linked submission instead.");
            }
            var payResult = GenerateRegularPayload(employer, payslips, employees, isReplacement, acceptedBy);

            Stp2EventPayer payEvent = null;
            if (payResult.Success)
            {
                payEvent = payResult.Result;
                // A replacement must regenerate with the same cycle identifier. If the payslips
                // now produce a different PayrollTrxID than the stored one, the record is left
                // untouched and the method fails.
                if (isReplacement && stpRecord.PayrollTrxId != payEvent.PayrollTrxID)
                {
                    return ResultMessage<StpHistory>.Fail("Bad: PayrollTrxIDs do not match");
                }

                StpHistory.UpdateFromPayload(stpRecord, payEvent, username, stationName);
                var cmd = new RegenerateStpCommand(Guid.NewGuid(), stpRecord.Guid, stpRecord.Payload);
                var result = await mediator.SendAsync(cmd);
                if (!result.Success)
                {
                    stpRecord.SetSTPEvent(null);
                    return ResultMessage<StpHistory>.Fail("Error sending regenerate command");
                }
                // The command is accepted with the current time, and its event is applied together
                // with the same payload string that was sent to the mediator.
                var evt = cmd.Accept(DateTimeOffset.Now);
                stpRecord.Apply(evt, cmd.Payload);
            }
            else
            {
                // When the build fails, the payload is detached and the method returns
                // Success=false, but the record is still returned.
                stpRecord.SetSTPEvent(null);
            }


            return new ResultMessage<StpHistory>(payResult.Success, payResult.Message, stpRecord);
        }

        /// <summary>
        /// Creates a new linked record instead of editing the source. The source must be an
        /// accepted regular submission, meaning not EOFY-final, not an update and not itself a
        /// replacement. The payload is built with isReplacement=true.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> CreateFullFileReplacementAsync(StpHistory source, Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, string acceptedBy)
        {
            if (source.Status != "Accepted")
            {
                return ResultMessage<StpHistory>.Fail("A full file replacement requires an accepted source submission.");
            }
            if (source.IsEOFYFinal || source.IsUpdate || source.IsReplacement)
            {
                return ResultMessage<StpHistory>.Fail("Only an accepted regular submission can be replaced.");
            }

            // The payload is built from the current payslips. Only its PayrollTrxID is taken from
            // the source, on the next line.
            var payResult = GenerateRegularPayload(employer, payslips, employees, true, acceptedBy);
            if (!payResult.Success)
            {
                return new ResultMessage<StpHistory>(false, payResult.Message, null);
            }

            // The provider pairs a replacement with the accepted source by this exact cycle identifier.
            payResult.Result.PayrollTrxID = source.PayrollTrxId;
            StpHistory replacement;
            try
            {
                // CreateLinkedFromPayload may throw. Its message is returned as a failure instead
                // of escaping to the caller.
                replacement = StpHistory.CreateLinkedFromPayload(payResult.Result, employer, username, stationName, source, StpHistory.SubmissionPurpose_FullFileReplacement);
            }
            catch (Exception ex)
            {
                return ResultMessage<StpHistory>.Fail(ex.Message);
            }

            var createCmd = new CreateStpCommand(Guid.NewGuid(), replacement);
            var createResult = await mediator.SendAsync(createCmd);
            if (!createResult.Success)
            {
                return ResultMessage<StpHistory>.Fail("Error creating full file replacement.");
            }
            return ResultMessage.Succeed(replacement);
        }

        /// <summary>
        /// Sums the batch into header totals, picks the payment and run dates, then adds one payee
        /// per payslip. A missing employee or any exception while building payees turns the result
        /// into a failure with a null payload. Payees already added are discarded with it.
        /// </summary>
        private ResultMessage<Stp2EventPayer> GenerateRegularPayload(Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, bool isReplacement, string acceptedBy)
        {
            var wholeEvent = payslips.FirstOrDefault();
            if (wholeEvent == null) { throw new ArgumentException("need a payslip or two!"); }

            string result = "";
            bool ok = true;
            bool replacement = false;
            DateTime now = DateTime.Now;

            // So, find the next pay day, it will be the common pay day in the incoming batch
            DateTime paymentDate = GetBestDate(payslips.Select(a => a.PaymentDate));

            // Uses the earliest and latest payslip creation times, the first payslip's period end
            // and the chosen payment date. isUpdate is passed as false, so GetRunDate computes a
            // date instead of returning now.
            DateTime runDate = GetRunDate(payslips.Min(a => a.CreatedAt), payslips.Max(a => a.CreatedAt), wholeEvent.PayPeriodEnd, paymentDate, isReplacement, false, now);

            decimal totalGross = payslips.Sum(p => p.GrossPayAmount);
            // Tax is reported as a positive amount whatever sign the payslips store it with.
            decimal totalTax = Math.Abs(payslips.Sum(p => p.TaxAmount));
            // The child support sums are negated. Example: deduction amounts of -50 and -30 give
            // deductionsAmt 80.
            decimal deductionsAmt = -payslips.Sum(p => p.ChildSupportDAmount);
            decimal garnisheesAmt = -payslips.Sum(p => p.ChildSupportGAmount);
            var payEvent = Stp2EventPayer.CreatePayEvent(employer, org, totalGross, totalTax, deductionsAmt, garnisheesAmt, wholeEvent.PayPeriodEnd, paymentDate, runDate, replacement, isReplacement, acceptedBy);
            payEvent.ProductID = stpProductId; // Runtime-routed: sandbox or production.

            try
            {
                foreach (PayslipYtd payslip in payslips)
                {

                    // When employees holds the same EmployeeId twice, the first match is used.
                    var empData = employees.FirstOrDefault(a => a.EmployeeId == payslip.EmployeeId);
                    // Stops at the first payslip without employee data and reports that id. Later
                    // payslips are not examined.
                    if (empData == null)
                    {
                        ok = false;
                        result = "No employee data found for id=" + payslip.EmployeeId;
                        break;
                    }

                    Stp2EventPayee payee = Stp2EventPayee.FromPayslip(payslip, empData, payeeTestCaseMarker);

                    payEvent.AddEmployee(payee);

                    if (!ok) { break; }
                }
            }
            catch (Exception ex)
            {
                ok = false;
                result = ex.Message;
            }

            return new ResultMessage<Stp2EventPayer>(ok, result, ok ? payEvent : null);
        }

        /// <summary>
        /// Rebuilds an existing EOFY-final record in place, reusing its stored payment date and
        /// period end. An empty YTD list or an employer that differs from the record throws. After
        /// the payload is optionally rewritten into the mega-update shape, the record is updated
        /// and UpdateStpEventCommand persists it.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> UpdateThisFinalEventAsync(StpHistory stpRecord, Contractor employer, IEnumerable<PaymentSummaryYtd> paygs, IEnumerable<OrgEmployeeDto> employees, string acceptedBy, string previousBMSId = null)
        {
            var wholeEvent = paygs.FirstOrDefault();
            if (wholeEvent == null) { throw new ArgumentException("need a payg or two!"); }

            if (employer.Id != stpRecord.ContractorId) { throw new ArgumentException("employer ID mismatch"); }
            // Read before UpdateFromPayload changes the record, so the choice reflects the record
            // as stored.
            var megaUpdate = stpRecord.IsMegaFinalUpdate();

            DateTime paymentDate = stpRecord.PaymentDate;
            DateTime periodEnd = stpRecord.PayPeriodEnd;

            var payResult = GenerateFinalUpdatePayload(employer, paygs, employees, periodEnd, paymentDate, acceptedBy);
            if (payResult.Success)
            {
                Stp2EventPayer payEvent = payResult.Result;
                // When previousBMSId is null, the value produced by the payload build is kept.
                if (previousBMSId != null)
                {
                    payEvent.PreviousBMSID = previousBMSId;
                }
                if (megaUpdate)
                {
                    // The financial year comes from the first YTD entry only. A year starting in
                    // year Y gives an update date of 30 June of Y+1.
                    MakeMegaUpdate(payEvent, wholeEvent.FinancialYearStart);
                }

                StpHistory.UpdateFromPayload(stpRecord, payEvent, username, stationName);

                var updateCmd = new UpdateStpEventCommand(Guid.NewGuid(), stpRecord.Guid, stpRecord.Payload, DateTimeOffset.Now);
                var result = await mediator.SendAsync(updateCmd);

                if (!result.Success)
                {
                    stpRecord.SetSTPEvent(null);
                    return ResultMessage<StpHistory>.Fail("Error sending create command");
                }
            }

            return new ResultMessage<StpHistory>(payResult.Success, payResult.Message, stpRecord);
        }

        // Create a NEW, separate EOFY-final submission from a prior EOFY-final's
        // period (rather than editing its record).
        public async Task<ResultMessage<StpHistory>> CreateRepeatedFinalUpdateAsync(StpHistory source, Contractor employer, IEnumerable<PaymentSummaryYtd> paygs, IEnumerable<OrgEmployeeDto> employees, string acceptedBy, string previousBMSId = null)
        {
            // Makes a new EOFY-final submission linked to an accepted EOFY-final update instead of
            // editing it. An empty list throws, while a wrong source or employer returns a
            // failure. The payload comes wholly from the builder's inputs; the source only
            // supplies the link.
            var wholeEvent = paygs.FirstOrDefault();
            if (wholeEvent == null) { throw new ArgumentException("need a payg or two!"); }

            if (source.Status != "Accepted" || !source.IsEOFYFinal || !source.IsUpdate)
            {
                return ResultMessage<StpHistory>.Fail("A repeated final requires an accepted EOFY final source submission.");
            }
            if (employer.Id != source.ContractorId) { return ResultMessage<StpHistory>.Fail("Employer ID mismatch."); }

            // Unlike the in-place update, the source's dates are not used here. The builder
            // receives the current UTC time, the environment's product id and the payee marker.
            var build = StpEofyFinalPayloadBuilder.Build(employer, org, paygs, employees, acceptedBy, stpProductId, DateTimeOffset.UtcNow, previousBMSId, payeeTestCaseMarker);
            if (!build.Success)
            {
                return new ResultMessage<StpHistory>(false, build.Message, null);
            }
            var payload = build.Result;

            StpHistory repeatedFinal;
            try
            {
                repeatedFinal = StpHistory.CreateLinkedFromPayload(payload, employer, username, stationName, source, StpHistory.SubmissionPurpose_EofyFinalUpdate);
            }
            catch (Exception ex)
            {
                return ResultMessage<StpHistory>.Fail(ex.Message);
            }

            // A repeated final is persisted with the final-update create command rather than
            // CreateStpCommand.
            var createCmd = new CreateStpFinalUpdateCommand(Guid.NewGuid(), repeatedFinal);
            var createResult = await mediator.SendAsync(createCmd);
            if (!createResult.Success)
            {
                return ResultMessage<StpHistory>.Fail("Error creating repeated EOFY final.");
            }
            return ResultMessage.Succeed(repeatedFinal);
        }

        /// <summary>
        /// Builds an unsaved ad-hoc draft for sandbox prior-year setup. Nothing is persisted here.
        /// The caller hands the draft to PersistSandboxPriorYearSetupAsync, which checks its hash
        /// and shape again.
        /// </summary>
        public ResultMessage<StpHistory> PrepareSandboxPriorYearSetup(Contractor employer, IEnumerable<PaymentSummaryYtd> sourceYtd, IEnumerable<PaymentSummaryYtd> targetYearYtd, IEnumerable<OrgEmployeeDto> employees, int targetFinancialYearEnding, string acceptedBy)
        {
            if (!IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Sandbox prior-year setup is forbidden for a production-routed organisation.");
            }

            var build = StpSandboxPriorYearSetupBuilder.Build(
                employer, org, sourceYtd, targetYearYtd, employees, targetFinancialYearEnding,
                acceptedBy, stpProductId, DateTimeOffset.UtcNow, payeeTestCaseMarker);
            if (!build.Success)
            {
                return ResultMessage<StpHistory>.Fail(build.Message);
            }
            try
            {
                // The draft is not linked to any source record, which is what the Persist step
                // later requires.
                return ResultMessage.Succeed(StpHistory.CreateAdHocFromPayload(
                    build.Result, employer, username, stationName, StpHistory.SubmissionPurpose_SandboxPriorYearSetup));
            }
            catch (Exception ex)
            {
                return ResultMessage<StpHistory>.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Persists a prepared sandbox setup draft once it passes every check. When a rejected
        /// earlier setup is supplied, that record's payload is replaced and regenerated, and the
        /// draft itself is not stored. Otherwise the draft is created as a new record.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> PersistSandboxPriorYearSetupAsync(StpHistory draft, StpHistory rejectedRetryTarget = null)
        {
            if (!IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Sandbox prior-year setup is forbidden for a production-routed organisation.");
            }
            if (draft == null)
            {
                return ResultMessage<StpHistory>.Fail("A prepared sandbox draft is required.");
            }
            // The recomputed SHA-256 must match the stored one, so any edit after Prepare is
            // refused. The payload must be dated 30 June, and the record's dates and each payee's
            // period must all equal that day. It needs one to three payees and zero employer and
            // child-support amounts, and every non-final payee must have all its components equal
            // to "0". stpPayload is usable after this block only because reaching it means the
            // type test succeeded.
            if (string.IsNullOrWhiteSpace(SignedInUsername)
                || !string.Equals(SignedInUsername, draft.AcceptedBy, StringComparison.OrdinalIgnoreCase)
                || draft.SubmissionPurpose != StpHistory.SubmissionPurpose_SandboxPriorYearSetup
                || draft.Status != StpStatus.Initialised || draft.IsEOFYFinal || !draft.IsUpdate || draft.IsReplacement
                || draft.SourceStpGuid.HasValue || draft.ReportingCaseGuid != draft.Guid
                || !string.Equals(draft.PayloadSha256, StpHistory.ComputePayloadSha256(draft.Payload), StringComparison.Ordinal)
                || !(draft.GetSTPEvent() is Stp2EventPayer stpPayload)
                || stpPayload.ProductID != SandboxProductId
                || draft.PaymentDate.Date != stpPayload.PayUpdateDate.Date
                || draft.PayPeriodStart.Date != stpPayload.PayUpdateDate.Date
                || draft.PayPeriodEnd.Date != stpPayload.PayUpdateDate.Date
                || !string.Equals(draft.PayrollTrxId, stpPayload.PayrollTrxID, StringComparison.Ordinal)
                || !string.Equals(draft.ABN, stpPayload.OrgABN, StringComparison.Ordinal)
                || !string.Equals(draft.BmsId, stpPayload.BMSID, StringComparison.Ordinal)
                || stpPayload.PayUpdateDate.Month != 6 || stpPayload.PayUpdateDate.Day != 30
                || stpPayload.EmployerPeriodW1 != 0 || stpPayload.EmployerPeriodW2 != 0
                || stpPayload.ChildSupportTotalDeductionsAmount != 0 || stpPayload.ChildSupportTotalGarnisheeAmount != 0
                || stpPayload.EventRecords.Count < 1 || stpPayload.EventRecords.Count > 3
                || stpPayload.EventRecords.Any(a => !a.PeriodStartDate.HasValue || !a.PeriodEndDate.HasValue
                    || a.PeriodStartDate.Value.Date != stpPayload.PayUpdateDate.Date
                    || a.PeriodEndDate.Value.Date != stpPayload.PayUpdateDate.Date
                    || (!a.FinalEventIndicator.GetValueOrDefault()
                        && !StpPayeeFinancialSnapshot.Create(a).Components.Values.All(value => string.Equals(value, "0", StringComparison.Ordinal)))))
            {
                return ResultMessage<StpHistory>.Fail("The prepared sandbox payload failed its final shape check.");
            }
            // Runs the payload's own validation only after the shape check has passed.
            var validationErrors = Stp2EventPayer.Validate(stpPayload);
            if (validationErrors.Length > 0)
            {
                return ResultMessage<StpHistory>.Fail("The prepared sandbox payload is invalid: " + string.Join("; ", validationErrors));
            }

            if (rejectedRetryTarget != null)
            {
                var retriedPayload = rejectedRetryTarget.GetSTPEvent() as Stp2EventPayer;
                // The null-conditional leaves retriedPayeeIds null when the target holds no STP2
                // payload. The retriedPayload == null clause comes before SequenceEqual in the
                // chain, so a null array never reaches it.
                var retriedPayeeIds = retriedPayload?.EventRecords.Select(a => a.PayeePayrollID).OrderBy(a => a, StringComparer.Ordinal).ToArray();
                var preparedPayeeIds = stpPayload.EventRecords.Select(a => a.PayeePayrollID).OrderBy(a => a, StringComparer.Ordinal).ToArray();
                // The target must be a rejected, unlinked setup for the same contractor, with the
                // same update date, ABN and BMSID, and exactly the same sorted set of payee ids as
                // the draft.
                if (rejectedRetryTarget.Status != StpStatus.Rejected
                    || rejectedRetryTarget.SubmissionPurpose != StpHistory.SubmissionPurpose_SandboxPriorYearSetup
                    || rejectedRetryTarget.ContractorId != draft.ContractorId
                    || rejectedRetryTarget.SourceStpGuid.HasValue
                    || rejectedRetryTarget.ReportingCaseGuid != rejectedRetryTarget.Guid
                    || retriedPayload == null
                    || retriedPayload.PayUpdateDate.Date != stpPayload.PayUpdateDate.Date
                    || !string.Equals(retriedPayload.OrgABN, stpPayload.OrgABN, StringComparison.Ordinal)
                    || !string.Equals(retriedPayload.BMSID, stpPayload.BMSID, StringComparison.Ordinal)
                    || !preparedPayeeIds.SequenceEqual(retriedPayeeIds))
                {
                    return ResultMessage<StpHistory>.Fail("The rejected sandbox record is not an exact eligible retry target.");
                }
                // The target keeps its own Guid and receives the draft's payload. On success the
                // target record is returned, not the draft.
                StpHistory.UpdateFromPayload(rejectedRetryTarget, stpPayload, username, stationName);
                var regenerateCmd = new RegenerateStpCommand(Guid.NewGuid(), rejectedRetryTarget.Guid, rejectedRetryTarget.Payload);
                var replaced = await mediator.SendAsync(regenerateCmd);
                return replaced.Success
                    ? ResultMessage.Succeed(rejectedRetryTarget)
                    : ResultMessage<StpHistory>.Fail("The rejected sandbox draft could not be regenerated. " + replaced.Message);
            }

            var createCmd = new CreateStpCommand(Guid.NewGuid(), draft);
            var result = await mediator.SendAsync(createCmd);
            return result.Success
                ? ResultMessage.Succeed(draft)
                : ResultMessage<StpHistory>.Fail("The sandbox draft could not be persisted. " + result.Message);
        }

        /// <summary>
        /// Builds an unsaved zeroing draft against an accepted sandbox setup, covering every payee
        /// of the source. It derives a fresh provider key, validates the built payload and returns
        /// a record linked to the source. PersistSandboxZeroingCorrectionAsync must be called to
        /// store it.
        /// </summary>
        public ResultMessage<StpHistory> PrepareSandboxZeroingCorrection(StpHistory acceptedSource, Contractor employer, string acceptedBy)
        {
            if (!IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Sandbox zeroing correction is forbidden for a production-routed organisation.");
            }
            if (acceptedSource == null || acceptedSource.Status != StpStatus.Accepted
                || acceptedSource.SubmissionPurpose != StpHistory.SubmissionPurpose_SandboxPriorYearSetup
                || acceptedSource.ContractorId != employer?.Id)
            {
                return ResultMessage<StpHistory>.Fail("An accepted sandbox prior-year setup and matching employer are required.");
            }
            var sourcePayload = acceptedSource.GetSTPEvent() as Stp2EventPayer;
            if (sourcePayload == null
                || sourcePayload.ProductID != SandboxProductId
                || sourcePayload.EventRecords.Count < 1 || sourcePayload.EventRecords.Count > 3)
            {
                return ResultMessage<StpHistory>.Fail("The accepted sandbox source payload is not eligible for zeroing.");
            }

            var sourceKey = sourcePayload.PayrollTrxID;
            // Example: for a source key X1.update.9f the index is 2, so the base is X1 and the new
            // key is X1.update. followed by a 32-character hex guid. A key that has no '.update.'
            // after its first character is kept whole as the base.
            var update = sourceKey.LastIndexOf(".update.", StringComparison.Ordinal);
            var baseKey = update > 0 ? sourceKey.Substring(0, update) : sourceKey;
            var providerKey = baseKey + ".update." + Guid.NewGuid().ToString("N");
            // Every source payee id is passed, so the draft zeroes the whole source cohort.
            var build = StpZeroingUpdateBuilder.Build(
                sourcePayload, sourcePayload.EventRecords.Select(a => a.PayeePayrollID),
                acceptedSource.PaymentDate, DateTimeOffset.UtcNow, acceptedBy, providerKey);
            if (!build.Success)
            {
                return ResultMessage<StpHistory>.Fail(build.Message);
            }
            var validationErrors = Stp2EventPayer.Validate(build.Result);
            if (validationErrors.Length > 0)
            {
                return ResultMessage<StpHistory>.Fail("The zeroing preview is invalid: " + string.Join("; ", validationErrors));
            }
            try
            {
                return ResultMessage.Succeed(StpHistory.CreateLinkedFromPayload(
                    build.Result, employer, username, stationName, acceptedSource, StpHistory.SubmissionPurpose_AdHocZeroingUpdate));
            }
            catch (Exception ex)
            {
                return ResultMessage<StpHistory>.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Checks that the draft is an initialised zeroing record linked to this accepted sandbox
        /// setup, with the same contractor and reporting case, signed-in identity and intact hash.
        /// Its payload must be a non-final, non-replacement update with a new PayrollTrxID, the
        /// same date, ABN and BMSID as the source, and every payee component equal to "0". Only
        /// then is the draft created.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> PersistSandboxZeroingCorrectionAsync(StpHistory acceptedSource, StpHistory draft)
        {
            if (!IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Sandbox zeroing correction is forbidden for a production-routed organisation.");
            }
            // Unlike the setup check, this check has no exemption for final payees: every payee's
            // components must be "0".
            if (acceptedSource == null || draft == null || acceptedSource.Status != StpStatus.Accepted
                || acceptedSource.SubmissionPurpose != StpHistory.SubmissionPurpose_SandboxPriorYearSetup
                || draft.Status != StpStatus.Initialised || draft.SubmissionPurpose != StpHistory.SubmissionPurpose_AdHocZeroingUpdate
                || draft.SourceStpGuid != acceptedSource.Guid
                || draft.ReportingCaseGuid != acceptedSource.ReportingCaseGuid
                || draft.ContractorId != acceptedSource.ContractorId
                || string.IsNullOrWhiteSpace(SignedInUsername)
                || !string.Equals(SignedInUsername, draft.AcceptedBy, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(draft.PayloadSha256, StpHistory.ComputePayloadSha256(draft.Payload), StringComparison.Ordinal)
                || !(acceptedSource.GetSTPEvent() is Stp2EventPayer sourcePayload)
                || !(draft.GetSTPEvent() is Stp2EventPayer payload)
                || payload.ProductID != SandboxProductId || !payload.IsUpdate || payload.IsFullFileReplacement
                || payload.IsEOFYFinal()
                || payload.PayrollTrxID == sourcePayload.PayrollTrxID
                || payload.PayUpdateDate.Date != sourcePayload.PayUpdateDate.Date
                || !string.Equals(payload.OrgABN, sourcePayload.OrgABN, StringComparison.Ordinal)
                || !string.Equals(payload.BMSID, sourcePayload.BMSID, StringComparison.Ordinal)
                || payload.EmployerPeriodW1 != 0
                || payload.EmployerPeriodW2 != 0
                || payload.ChildSupportTotalDeductionsAmount != 0
                || payload.ChildSupportTotalGarnisheeAmount != 0
                || payload.EventRecords.Any(a => !a.PeriodStartDate.HasValue || !a.PeriodEndDate.HasValue
                    || a.PeriodStartDate.Value.Date != payload.PayUpdateDate.Date
                    || a.PeriodEndDate.Value.Date != payload.PayUpdateDate.Date
                    || StpPayeeFinancialSnapshot.Create(a).Components.Values.Any(value => !string.Equals(value, "0", StringComparison.Ordinal))))
            {
                return ResultMessage<StpHistory>.Fail("The prepared zeroing record failed its source, identity, hash or shape check.");
            }
            // Both sourcePayload and payload are bound by the type tests in the condition above
            // and are definitely assigned here.
            var validationErrors = Stp2EventPayer.Validate(payload);
            if (validationErrors.Length > 0)
            {
                return ResultMessage<StpHistory>.Fail("The prepared zeroing payload is invalid: " + string.Join("; ", validationErrors));
            }
            var createCmd = new CreateStpCommand(Guid.NewGuid(), draft);
            var result = await mediator.SendAsync(createCmd);
            return result.Success
                ? ResultMessage.Succeed(draft)
                : ResultMessage<StpHistory>.Fail("The zeroing draft could not be persisted. " + result.Message);
        }

        /// <summary>
        /// Builds an unsaved zeroing draft for production. The source must be an accepted non-final
        /// legacy update dated 30 June that matches its record's payment date. The payees to zero
        /// come from GetProductionZeroingCohort, checked against the authoritative target-year YTD,
        /// rather than from every source payee.
        /// </summary>
        public ResultMessage<StpHistory> PrepareProductionZeroingCorrection(
            StpHistory acceptedSource,
            Contractor employer,
            IEnumerable<PaymentSummaryYtd> authoritativeTargetYearYtd,
            string acceptedBy)
        {
            if (IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Production zeroing correction is forbidden for a sandbox-routed organisation.");
            }
            if (acceptedSource == null || employer == null
                || acceptedSource.Status != StpStatus.Accepted
                || acceptedSource.SubmissionPurpose != StpHistory.SubmissionPurpose_LegacyUpdate
                || acceptedSource.ContractorId != employer.Id
                || !acceptedSource.IsUpdate || acceptedSource.IsEOFYFinal || acceptedSource.IsReplacement)
            {
                return ResultMessage<StpHistory>.Fail("An accepted legacy non-final update and matching employer are required.");
            }
            var sourcePayload = acceptedSource.GetSTPEvent() as Stp2EventPayer;
            if (sourcePayload == null
                || sourcePayload.ProductID != ProductId
                || !sourcePayload.IsUpdate || sourcePayload.IsFullFileReplacement || sourcePayload.IsEOFYFinal()
                || sourcePayload.PayUpdateDate.Date != acceptedSource.PaymentDate.Date
                || sourcePayload.PayUpdateDate.Month != 6 || sourcePayload.PayUpdateDate.Day != 30
                || sourcePayload.EventRecords.Count == 0)
            {
                return ResultMessage<StpHistory>.Fail("The accepted production source payload is not an eligible prior-year update.");
            }

            var cohort = GetProductionZeroingCohort(
                sourcePayload, acceptedSource.ContractorId, authoritativeTargetYearYtd);
            if (!cohort.Success)
            {
                return ResultMessage<StpHistory>.Fail(cohort.Message);
            }

            var sourceKey = sourcePayload.PayrollTrxID;
            // The search has no trailing dot, so a key ending in .update is trimmed too. Example:
            // X1.update gives base X1 and a new key of X1.update. followed by a fresh 32-character
            // hex guid.
            var update = sourceKey.LastIndexOf(".update", StringComparison.Ordinal);
            var baseKey = update > 0 ? sourceKey.Substring(0, update) : sourceKey;
            var providerKey = baseKey + ".update." + Guid.NewGuid().ToString("N");
            var build = StpZeroingUpdateBuilder.Build(
                sourcePayload, cohort.Result, acceptedSource.PaymentDate,
                DateTimeOffset.UtcNow, acceptedBy, providerKey);
            if (!build.Success)
            {
                return ResultMessage<StpHistory>.Fail(build.Message);
            }
            var validationErrors = Stp2EventPayer.Validate(build.Result);
            if (validationErrors.Length > 0)
            {
                return ResultMessage<StpHistory>.Fail("The production zeroing preview is invalid: " + string.Join("; ", validationErrors));
            }
            try
            {
                return ResultMessage.Succeed(StpHistory.CreateLinkedFromPayload(
                    build.Result, employer, username, stationName,
                    acceptedSource, StpHistory.SubmissionPurpose_AdHocZeroingUpdate));
            }
            catch (Exception ex)
            {
                return ResultMessage<StpHistory>.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Checks a production zeroing draft step by step, returning a distinct message for a wrong
        /// link, a wrong identity, a changed hash or a non-STP2 payload. It then derives the cohort
        /// again from the YTD supplied now, so if payroll data changed since Prepare and the payee
        /// ids no longer match, nothing is persisted.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> PersistProductionZeroingCorrectionAsync(
            StpHistory acceptedSource,
            StpHistory draft,
            IEnumerable<PaymentSummaryYtd> authoritativeTargetYearYtd)
        {
            if (IsTestMode)
            {
                return ResultMessage<StpHistory>.Fail("Production zeroing correction is forbidden for a sandbox-routed organisation.");
            }
            if (acceptedSource == null || draft == null || acceptedSource.Status != StpStatus.Accepted
                || acceptedSource.SubmissionPurpose != StpHistory.SubmissionPurpose_LegacyUpdate
                || draft.Status != StpStatus.Initialised || draft.SubmissionPurpose != StpHistory.SubmissionPurpose_AdHocZeroingUpdate
                || draft.SourceStpGuid != acceptedSource.Guid
                || draft.ReportingCaseGuid != acceptedSource.ReportingCaseGuid
                || draft.ContractorId != acceptedSource.ContractorId)
            {
                return ResultMessage<StpHistory>.Fail("The prepared production zeroing record is not linked to its accepted source.");
            }
            if (string.IsNullOrWhiteSpace(SignedInUsername)
                || !string.Equals(SignedInUsername, draft.AcceptedBy, StringComparison.OrdinalIgnoreCase))
            {
                return ResultMessage<StpHistory>.Fail("Sign in as the declaration identity before creating this draft.");
            }
            if (!string.Equals(draft.PayloadSha256, StpHistory.ComputePayloadSha256(draft.Payload), StringComparison.Ordinal))
            {
                return ResultMessage<StpHistory>.Fail("The prepared production zeroing payload no longer matches its SHA-256.");
            }
            var sourcePayload = acceptedSource.GetSTPEvent() as Stp2EventPayer;
            var payload = draft.GetSTPEvent() as Stp2EventPayer;
            if (sourcePayload == null || payload == null)
            {
                return ResultMessage<StpHistory>.Fail("The source or prepared payload is not STP2.");
            }

            var currentCohort = GetProductionZeroingCohort(
                sourcePayload, acceptedSource.ContractorId, authoritativeTargetYearYtd);
            if (!currentCohort.Success)
            {
                return ResultMessage<StpHistory>.Fail(currentCohort.Message);
            }
            // Both id lists are sorted ordinally so that SequenceEqual compares sets, not orders.
            var expectedPayeeIds = currentCohort.Result
                .OrderBy(a => a, StringComparer.Ordinal).ToArray();
            var payloadPayeeIds = payload.EventRecords.Select(a => a.PayeePayrollID)
                .OrderBy(a => a, StringComparer.Ordinal).ToArray();
            var hasChangedPayee = payload.EventRecords.Any(zeroPayee =>
                {
                    // SingleOrDefault throws if the source payload holds the same payroll id
                    // twice. Nothing in this method catches that exception.
                    var sourcePayee = sourcePayload.EventRecords.SingleOrDefault(a => string.Equals(
                        a.PayeePayrollID, zeroPayee.PayeePayrollID, StringComparison.Ordinal));
                    if (sourcePayee == null || sourcePayee.FinalEventIndicator != zeroPayee.FinalEventIndicator)
                    {
                        return true;
                    }
                    // Each zeroed payee must keep exactly the component names of its source payee
                    // and the same final indicator. Only the values may change, and the check
                    // below requires them to be "0".
                    var componentProperties = StpPayeeFinancialSnapshot.Create(sourcePayee)
                        .Components.Keys.OrderBy(a => a, StringComparer.Ordinal).ToArray();
                    var payloadComponentProperties = StpPayeeFinancialSnapshot.Create(zeroPayee)
                        .Components.Keys.OrderBy(a => a, StringComparer.Ordinal).ToArray();
                    return !payloadComponentProperties.SequenceEqual(componentProperties);
                });
            // The header must stay a non-final, non-replacement update for the production product.
            // It needs a new PayrollTrxID, the source's date, ABN and BMSID, and exactly the
            // freshly derived cohort.
            var hasChangedHeaderOrPayee = payload.ProductID != ProductId
                || !payload.IsUpdate || payload.IsFullFileReplacement || payload.IsEOFYFinal()
                || payload.PayrollTrxID == sourcePayload.PayrollTrxID
                || payload.PayUpdateDate.Date != sourcePayload.PayUpdateDate.Date
                || !string.Equals(payload.OrgABN, sourcePayload.OrgABN, StringComparison.Ordinal)
                || !string.Equals(payload.BMSID, sourcePayload.BMSID, StringComparison.Ordinal)
                || !payloadPayeeIds.SequenceEqual(expectedPayeeIds)
                || hasChangedPayee;
            if (hasChangedHeaderOrPayee || payload.EmployerPeriodW1 != 0 || payload.EmployerPeriodW2 != 0
                || payload.ChildSupportTotalDeductionsAmount != 0 || payload.ChildSupportTotalGarnisheeAmount != 0
                || payload.EventRecords.Any(a => !a.PeriodStartDate.HasValue || !a.PeriodEndDate.HasValue
                    || a.PeriodStartDate.Value.Date != payload.PayUpdateDate.Date
                    || a.PeriodEndDate.Value.Date != payload.PayUpdateDate.Date
                    || StpPayeeFinancialSnapshot.Create(a).Components.Values.Any(
                        value => !string.Equals(value, "0", StringComparison.Ordinal))))
            {
                return ResultMessage<StpHistory>.Fail(
                    "The production zeroing payload failed its final source, payroll-cohort or shape check.");
            }
            var validationErrors = Stp2EventPayer.Validate(payload);
            if (validationErrors.Length > 0)
            {
                return ResultMessage<StpHistory>.Fail("The prepared production zeroing payload is invalid: " + string.Join("; ", validationErrors));
            }

            // The immutable payload and payroll cohort were checked immediately above.
            var createCmd = new CreateStpCommand(Guid.NewGuid(), draft);
            var result = await mediator.SendAsync(createCmd);
            return result.Success
                ? ResultMessage.Succeed(draft)
                : ResultMessage<StpHistory>.Fail("The production zeroing draft could not be persisted. " + result.Message);
        }

        /// <summary>
        /// Shared by Prepare and Persist, so both compute the production cohort the same way.
        /// </summary>
        private static ResultMessage<string[]> GetProductionZeroingCohort(
            Stp2EventPayer payload,
            int contractorId,
            IEnumerable<PaymentSummaryYtd> authoritativeTargetYearYtd)
        {
            return StpZeroingUpdateBuilder.DerivePayeesAbsentFromPayroll(
                payload, contractorId, authoritativeTargetYearYtd);
        }

        private async Task<ResultMessage<StpHistory>> CreateIndividualCurrentYearUpdateAsync(
            Contractor employer,
            PaymentSummaryYtd payg,
            OrgEmployeeDto employee,
            DateTime generatedAt,
            bool finalise,
            string acceptedBy)
        {
            // Mismatched ids throw instead of returning a failure.
            if (payg == null) { throw new ArgumentException("need a payg"); }
            if (payg.ContractorId != employer.Id) { throw new ArgumentException("employer ID mismatch"); }
            if (payg.EmployeeId != employee.EmployeeId) { throw new ArgumentException("employee ID mismatch"); }

            // The YTD must start on this year's StartDate, and none of its payments may be dated
            // after generatedAt.
            var currentYear = YummyFinYear.CreateFrom(generatedAt);
            if (payg.FinancialYearStart.Date != currentYear.StartDate)
            {
                return ResultMessage<StpHistory>.Fail("The employee YTD does not belong to the update financial year.");
            }
            if (payg.PaymentEndDate.Date > generatedAt.Date)
            {
                return ResultMessage<StpHistory>.Fail("The employee YTD contains payments after the update date.");
            }

            var payResult = GenerateIndividualCurrentYearUpdatePayload(
                employer, payg, employee, generatedAt, finalise, acceptedBy);
            if (!payResult.Success)
            {
                return new ResultMessage<StpHistory>(false, payResult.Message, null);
            }

            // Creates a standalone record that is not linked to any source.
            var stpRecord = StpHistory.CreateFromPayload(payResult.Result, employer, username, stationName);
            var createCmd = new CreateStpCommand(Guid.NewGuid(), stpRecord);
            var createResult = await mediator.SendAsync(createCmd);
            if (!createResult.Success)
            {
                stpRecord.SetSTPEvent(null);
                return ResultMessage<StpHistory>.Fail("Error sending create command");
            }
            return ResultMessage.Succeed(stpRecord);
        }

        /// <summary>
        /// Builds an EOFY-final payload from YTD data with the builder, using the current UTC time,
        /// and persists it as a new record through the final-update create command. An empty list
        /// throws. If the build fails, the method returns Success=false with a null record.
        /// </summary>
        public async Task<ResultMessage<StpHistory>> AddEmployerFinalUpdateAsync(
            Contractor employer, 
            IEnumerable<PaymentSummaryYtd> paygs,
            IEnumerable<OrgEmployeeDto> employees,
            string acceptedBy,
            string previousBMSId)
        {
            var wholeEvent = paygs.FirstOrDefault();
            if (wholeEvent == null) { throw new ArgumentException("need a payg or two!"); }

            var payResult = StpEofyFinalPayloadBuilder.Build(
                employer, org, paygs, employees, acceptedBy, stpProductId, DateTimeOffset.UtcNow,
                previousBMSId, payeeTestCaseMarker);

            StpHistory stpRecord = null;
            if (payResult.Success)
            {
                Stp2EventPayer payEvent = payResult.Result;

                stpRecord = StpHistory.CreateFromPayload(payEvent, employer, username, stationName);


                var createCmd = new CreateStpFinalUpdateCommand(Guid.NewGuid(), stpRecord);
                var createResult = await mediator.SendAsync(createCmd);

                if (!createResult.Success)
                {
                    stpRecord.SetSTPEvent(null);
                    return ResultMessage<StpHistory>.Fail("Error sending create command");
                }
            }

            return new ResultMessage<StpHistory>(payResult.Success, payResult.Message, stpRecord);
        }

        /// <summary>
        /// Produces the payload used by the in-place final update. Header totals are zero and the
        /// caller supplies the period end and payment date. The payee list comes from the YTD
        /// entries, and any exception while building payees becomes a failure with a null payload.
        /// </summary>
        private ResultMessage<Stp2EventPayer> GenerateFinalUpdatePayload(Contractor employer, IEnumerable<PaymentSummaryYtd> paygs, IEnumerable<OrgEmployeeDto> employees, DateTime payPeriodEnd, DateTime paymentDate, string acceptedBy)
        {
            var wholeEvent = paygs.FirstOrDefault();
            if (wholeEvent == null) { throw new ArgumentException("need a payg or two!"); }

            string result = "";
            bool ok = true;
            bool replacement = true;
            bool isReplacement = false;

            // Placeholder data for the whole pay run
            decimal totalGross = 0;
            decimal totalTax = 0;
            decimal deductionsAmt = 0;
            decimal garnisheesAmt = 0;
            // Placeholder run date
            DateTime runDate = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Unspecified);

            // The replacement flags are passed as the literals true and false, unlike the regular
            // path, which passes false and the caller's isReplacement.
            var payEvent = Stp2EventPayer.CreatePayEvent(employer, org, totalGross, totalTax, deductionsAmt, garnisheesAmt, payPeriodEnd, paymentDate, runDate, replacement, isReplacement, acceptedBy);
            // This method sets the product id directly.
            payEvent.ProductID = stpProductId;

            try
            {
                foreach (PaymentSummaryYtd payg in paygs)
                {
                    var empData = employees.FirstOrDefault(a => a.EmployeeId == payg.EmployeeId);
                    
                    // FromPayg receives whatever the employee lookup returned.
                    Stp2EventPayee payee = Stp2EventPayee.FromPayg(payg, empData, payeeTestCaseMarker);

                    payEvent.AddEmployee(payee);
                }
            }
            catch (Exception ex)
            {
                ok = false;
                result = ex.Message;
            }

            return new ResultMessage<Stp2EventPayer>(ok, result, ok ? payEvent : null);
        }

        /// <summary>
        /// Builds a one-payee update dated on the day of generatedAt. Both the period end and the
        /// payment date are that day, and the header totals are zero. The payee's own period is
        /// also that day, and its final indicator is set to finalise.
        /// </summary>
        private ResultMessage<Stp2EventPayer> GenerateIndividualCurrentYearUpdatePayload(
            Contractor employer,
            PaymentSummaryYtd payg,
            OrgEmployeeDto employee,
            DateTime generatedAt,
            bool finalise,
            string acceptedBy)
        {
            if (payg == null) { throw new ArgumentException("need a payg"); }

            string result = "";
            bool ok = true;
            const bool replacement = true;
            bool isReplacement = false;
            var paymentDate = generatedAt.Date;

            // An individual YTD is not itself an employer's total pay for one week.
            decimal totalGross = 0;
            decimal totalTax = 0;
            decimal deductionsAmt = 0;
            decimal garnisheesAmt = 0;
            // Unlike paymentDate, the run date keeps the time of day from generatedAt. Only its
            // kind is marked Unspecified.
            var runDate = DateTime.SpecifyKind(generatedAt, DateTimeKind.Unspecified);

            var payEvent = Stp2EventPayer.CreatePayEvent(
                employer, org, totalGross, totalTax, deductionsAmt, garnisheesAmt,
                paymentDate, paymentDate, runDate, replacement, isReplacement, acceptedBy);
            payEvent.ProductID = stpProductId;

            // Each single-employee quick update needs a globally unique provider key.
            payEvent.PayrollTrxID = payEvent.PayrollTrxID + ".individual." + Guid.NewGuid().ToString("N").Substring(0, 5);

            try
            {
                var payee = Stp2EventPayee.FromPayg(payg, employee, payeeTestCaseMarker);
                payee.PeriodStartDate = paymentDate;
                payee.PeriodEndDate = paymentDate;
                payee.FinalEventIndicator = finalise;
                payEvent.AddEmployee(payee);
            }
            catch (Exception ex)
            {
                ok = false;
                result = ex.Message;
            }

            return new ResultMessage<Stp2EventPayer>(ok, result, ok ? payEvent : null);
        }

        // Well, this is more of an "add employer event" thing
        private bool MakeMegaUpdate(Stp2EventPayer payEvent, DateTime fyStart)
        {
            // Rewrites a payload into the year-end update shape: 30 June after the financial year
            // start, zero employer amounts, marked as an update and not as a full file
            // replacement. Every payee is marked final, and its period starts and ends on that
            // date.
            var updateDate = new DateTime(fyStart.Year+1, 6, 30);
            payEvent.PayUpdateDate = updateDate;
            payEvent.EmployerPeriodW1 = 0m;
            payEvent.EmployerPeriodW2 = 0m;
            payEvent.IsUpdate = true;
            payEvent.IsFullFileReplacement = false;
            foreach (var payee in payEvent.EventRecords)
            {
                payee.FinalEventIndicator = true;
                payee.PeriodStartDate = updateDate;
                payee.PeriodEndDate = updateDate;
            }

            return true;
        }

        public async Task<ResultMessage<string>> SignInAsync()
        {
            if (stpSender == null) { return ResultMessage<string>.Fail("Something is wrong, no stpSender"); }

            // An existing session is reused. The interactive sign-in runs only when the sender
            // reports no session.
            var status = await stpSender.IsSignedIn();
            if (!status.signedIn)
            {
                status = await stpSender.SignIn();
            }

            if (!status.signedIn)
            {
                // A failed sign-in also clears SignedInUsername, so the Persist checks fail until
                // the user signs in again.
                SignedInUsername = null;
                return ResultMessage<string>.Fail("Failed sign in. " + status.message);
            }
            SignedInUsername = status.Username;
            return ResultMessage<string>.Succeed(status.Username, status.message);
        }

        /// <summary>
        /// Refreshes SignedInUsername from the sender's current session without prompting for
        /// sign-in.
        /// </summary>
        public async Task<ResultMessage<string>> IsSignedInAsync()
        {
            if (stpSender == null) { return ResultMessage<string>.Fail("Something is wrong, no stpSender"); }

            var status = await stpSender.IsSignedIn();

            if (!status.signedIn)
            {
                SignedInUsername = null;
                return ResultMessage<string>.Fail("Not signed in. " + status.message);
            }
            SignedInUsername = status.Username;
            return ResultMessage<string>.Succeed(status.Username, status.message);
        }

        public async Task<ResultMessage> SignOutAsync()
        {
            if (stpSender == null) { return ResultMessage.Fail("Something is wrong, no stpSender"); }

            // The username is cleared whatever the sender returns. A reply beginning with Error is
            // reported as a failure.
            string result = await stpSender.SignOut();

            SignedInUsername = null;

            if (result.StartsWith("Error"))
            {
                return ResultMessage.Fail(result);
            }

            return ResultMessage.Succeed(result);
        }

        /// <summary>
        /// Signs in, refuses records that cannot be submitted or that hold older STPEventViewModel
        /// payloads, checks that the environment still matches, then sends the single STP2 event.
        /// The outcome is written as an evidence event and applied to the record.
        /// </summary>
        public async Task<ResultMessage> SubmitPayEventAsync(StpHistory stp)
        {
            // Always log in
            var signInResult = await this.SignInAsync();
            string result = signInResult.Message;
            bool ok = signInResult.Success;

            // When sign-in failed, its message is kept and CanSubmit is not consulted.
            if (ok && !stp.CanSubmit())
            {
                ok = false;
                result = "No records can be submitted in this state";
            }

            var evt = stp.GetSTPEvent();

            // If this is an old payload, no bueno now.
            if (evt is STPEventViewModel)
            {
                ok = false;
                result = "We won't be sending old STP v1 payloads from here";
            }

            if (ok)
            {
                if (evt is Stp2EventPayer realEvent)
                {
                    // Belt-and-braces: never hand a production credential-environment mismatch to the lodger.
                    bool orgIsTest = StpTestMode.IsActive(org);
                    // The organisation's current test mode is compared with the endpoint fixed at
                    // construction. If the organisation changed environment after this service was
                    // built, the send is refused.
                    bool endpointIsSandbox = ApiEndPoint == ApiEndPointSandbox2020;
                    if (orgIsTest != endpointIsSandbox)
                    {
                        return new ResultMessage(false, $"STP environment mismatch for org '{org?.Code}': org is {(orgIsTest ? "TEST" : "PRODUCTION")} but endpoint is {(endpointIsSandbox ? "sandbox" : "live")}. Refusing to send.");
                    }

                    var signedInUser = signInResult.Result;
                    // The declaration on the payload is overwritten with the identity that just
                    // signed in, replacing the value stored when the payload was built.
                    evt.DeclarationAcceptedBy = signedInUser;
                    List<Stp2EventPayer> events = new List<Stp2EventPayer>();

                    events.Add(realEvent);

                    var sendResult = await stpSender.SingleTouchSendMessage(events);
                    ok = sendResult.Success;
                    result = sendResult.Message;



                    // A send counts as lodged only when it succeeded and its message does not
                    // contain the record's ABN. Any other outcome takes the else branch and is
                    // recorded as Rejected.
                    var resultContains = result.Contains(stp.ABN);
                    if (ok && !resultContains)
                    {
                        var msg = new StpSentEvent(Guid.NewGuid(), stp.Guid, stp.PayPeriodStart, stp.EmployerName, DateTime.Now, signedInUser, result);
                        var transmissionWrite = await evidencePersistence.PersistAsync(msg);
                        // The sent event is applied to the record even when persisting it failed.
                        // The returned message then tells the user not to submit again and to
                        // check the response instead.
                        stp.Apply(msg);
                        // The correlation code is the only durable local handle to a remote lodgement.
                        if (!transmissionWrite.Success)
                        {
                            ok = false;
                            result = "Single Touch returned a successful lodgement response, but FMS could not persist the transmission evidence. " +
                                "Do not submit this payload again. Keep FMS open and use Check Response for transaction '" + stp.PayrollTrxId + "'. " +
                                transmissionWrite.Message;
                        }
                    }
                    else
                    {
                        var msg = new StpResponseReceivedEvent(Guid.NewGuid(), stp.Guid, stp.PayPeriodStart, stp.EmployerName, StpStatus.Rejected, DateTime.Now, result);
                        var responseWrite = await evidencePersistence.PersistAsync(msg);
                        stp.Apply(msg);
                        if (!responseWrite.Success)
                        {
                            // A failed evidence write is appended to the message but does not
                            // change ok.
                            result = result + " " + responseWrite.Message;
                        }
                    }

                }
            }

            return new ResultMessage(ok, result);

        }

        /// <summary>
        /// Signs in, then polls the provider using the record's ABN, AcceptedBy and PayrollTrxId.
        /// An empty reply writes no event. Otherwise the reply is mapped to a status, persisted as
        /// a response event and applied to the record.
        /// </summary>
        public async Task<ResultMessage> CheckResponseAsync(StpHistory stp, string registeredEmail)
        {
            // Always log in
            var signInResult = await this.SignInAsync();
            string result = signInResult.Message;
            bool ok = signInResult.Success;

            if (ok)
            {
                var responseResult = await stpSender.CheckResponse(
                    stp.ABN,
                    stp.AcceptedBy,
                    stp.PayrollTrxId);
                ok = responseResult.Success;
                if (!ok)
                {  // a processing error in CheckResponse
                    result = responseResult.message;
                }
                else
                {
                    if (String.IsNullOrEmpty(responseResult.response))
                    {
                        result = "The information provided did not match any pay events";
                    }
                    else
                    {

                        string newStatus;
                        string notes = responseResult.response;
                        // Success maps to Accepted and Pending to Pending. Failure maps to
                        // Rejected, returns ok=false and keeps the provider message as notes. Any
                        // other text is stored verbatim as the status.
                        if (responseResult.response == "Success")
                        {
                            newStatus = StpStatus.Accepted;
                        }
                        else if (responseResult.response == "Pending")
                        {
                            newStatus = StpStatus.Pending;
                        }
                        else if (responseResult.response == "Failure")
                        {
                            ok = false;
                            newStatus = StpStatus.Rejected;
                            notes = responseResult.message;
                        }
                        else
                        {
                            newStatus = responseResult.response;
                        }
                        result = responseResult.response;

                        var msg = new StpResponseReceivedEvent(Guid.NewGuid(), stp.Guid, stp.PayPeriodStart, stp.EmployerName, newStatus, DateTime.Now, notes);
                        var responseWrite = await evidencePersistence.PersistAsync(msg);
                        stp.Apply(msg);
                        // A provider response cannot be confirmed without durable response evidence.
                        if (!responseWrite.Success)
                        {
                            // If persisting the response evidence fails, the method reports
                            // failure even though the event was applied in memory.
                            ok = false;
                            result = "The provider response was read, but FMS could not persist that response evidence. " + responseWrite.Message;
                        }
                    }
                }
            }

            return new ResultMessage(ok, result);
        }

        private DateTime GetBestDate(IEnumerable<DateTime> dates)
        {
            // Returns the most frequent calendar day, dropping the time of day. Example: payment
            // dates on day 8, day 9 and day 9 give day 9. The descending sort is stable and
            // GroupBy keeps first-seen order, so in a tie the day seen first in the input wins. An
            // empty input throws at First().
            return dates.GroupBy(d => d.Date)
               .Select(g => new { Date = g.Key, Count = g.Count() })
               .OrderByDescending(a => a.Count)
               .First().Date;
        }

        /// <summary>
        /// Work out the date that people who look at me will expect to be the
        /// time of the pay run. It's the day before the latest payslip's
        /// timestamp, pulled back to before the payment date and limited to
        /// shortly after the period end.
        /// </summary>
        /// <param name="payslipsCreatedAtMin"></param>
        /// <param name="payslipsCreatedAtMax"></param>
        /// <param name="periodEnd"></param>
        /// <param name="paymentDate"></param>
        /// <param name="isReplacement"></param>
        /// <param name="isUpdate"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        private DateTime GetRunDate(DateTime payslipsCreatedAtMin, DateTime payslipsCreatedAtMax, DateTime periodEnd, DateTime paymentDate, bool isReplacement, bool isUpdate, DateTime now)
        {
            // The latest creation time is always the one used here.
            const bool useMax = true;

            if (!isUpdate)
            {
                // Record the run time as late on the day preceding the pay cheques.
                DateTime dateOfDate = useMax ? payslipsCreatedAtMax.AddDays(-1) : payslipsCreatedAtMin.AddDays(-1);
                var replacementPenalty = isReplacement ? 0 : 0;
                // Example: latest payslip created on day 10 at 14:00 with a payment date of day 8
                // at 00:00. The candidate is day 9 at 14:00, which is after the payment date.
                // TotalDays 1.58 truncates to 1 and adds 1 for 2 days, giving day 7 at 14:00.
                if (dateOfDate > paymentDate)
                {
                    var fixUpDays = (int)(dateOfDate - paymentDate).TotalDays + 1;
                    dateOfDate = dateOfDate.AddDays(replacementPenalty - fixUpDays);
                }
                // A candidate more than 30 days after the period end is replaced by the period end
                // plus 36 hours.
                if (dateOfDate > periodEnd.AddDays(30))
                {
                    dateOfDate = periodEnd.AddHours(36+replacementPenalty);
                }

                return dateOfDate;
            }     
            else
            {
                // For updates the caller's now is returned unchanged. GenerateRegularPayload
                // always passes isUpdate=false, so it never reaches this branch.
                return now;
            }

        }



    }
}
