/*
 * Keeps the record of one pay-event submission: employer and period fields, the JSON payload with
 * a SHA-256 hash of it, a cached parsed event, a status string and the response and its
 * timestamps. The status decides what may change. The payload can only be replaced while the
 * status is Uninitialised, Initialised, Regenerated or Rejected, and any other status makes
 * EnsurePayloadMutable throw. The factory methods build a record in Initialised status and then
 * call SetSTPEvent to serialise the event into Payload. The Apply methods move an existing record
 * through sending, response, regeneration and replacement. StpReportingCase groups records that
 * share a ReportingCaseGuid and picks the latest one and the last accepted one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;


using Yummy.Payroll.Stp;
using System.Linq;
using System.Security.Cryptography;
using Yummy.Serialisation;

namespace Yummy.Payroll;

public class StpHistory
{
    /// <summary>
    /// Statuses are plain strings compared with == and switch, so they are case-sensitive.
    /// Apply(StpResponseReceivedEvent) copies whatever status the message carries.
    /// </summary>
    public const string SubmitStatus_Uninitialised = "Uninitialised";
    public const string SubmitStatus_Initialised = "Initialised";
    public const string SubmitStatus_Sent = "Sent";
    public const string SubmitStatus_Pending = "Pending";
    public const string SubmitStatus_Accepted = "Accepted";
    public const string SubmitStatus_Rejected = "Rejected";
    public const string SubmitStatus_Regenerated = "Regenerated";

    /// <summary>
    /// When no purpose is given, the constructor and CreateFromPayload derive one from the three
    /// flags through GetSubmissionPurpose. The ad-hoc and sandbox purposes are only set through
    /// CreateAdHocFromPayload, and the linked purposes through CreateLinkedFromPayload.
    /// </summary>
    public const string SubmissionPurpose_Regular = "Regular";
    public const string SubmissionPurpose_FullFileReplacement = "FullFileReplacement";
    public const string SubmissionPurpose_EofyFinalUpdate = "EofyFinalUpdate";
    public const string SubmissionPurpose_LegacyUpdate = "LegacyUpdate";
    public const string SubmissionPurpose_AdHocZeroingUpdate = "AdHocZeroingUpdate";
    public const string SubmissionPurpose_AdHocYtdUpdate = "AdHocYtdUpdate";
    public const string SubmissionPurpose_SandboxPriorYearSetup = "SandboxPriorYearSetup";

    public enum PayloadMutationPolicy
    {
        Mutable,
        Immutable
    }

    /// <summary>
    /// Payload must be assigned before GetSTPEvent runs, because that method reads Payload. The
    /// cached stpEvent field is still null here, so the payload is parsed afresh.
    /// </summary>
    public StpHistory( int? id,
        Guid guid,
        DateTime payPeriodStart, DateTime payPeriodEnd,
        string abn, string employerName, string branchId, int contractorId, string bmsId,
        DateTime eventDate, DateTime paymentDate, string payrollTrxId,
        string creator, string stationName, string acceptedBy,
        string payload, string status, string response, DateTimeOffset? sentAt, DateTimeOffset? responseReceivedAt,
        string tradingName, bool isEOFYFinal, bool isReplacement, bool isUpdate,
        Guid? reportingCaseGuid = null, Guid? sourceStpGuid = null,
        string submissionPurpose = null, string payloadSha256 = null)
    {
        Id = id;
        Guid = guid;
        PayPeriodStart = payPeriodStart;
        PayPeriodEnd = payPeriodEnd;
        ABN = abn;
        TradingName = tradingName;
        EmployerName = employerName;
        BranchId = branchId;
        ContractorId = contractorId;
        BmsId = bmsId;
        EventDate = eventDate;
        PaymentDate = paymentDate;
        PayrollTrxId = payrollTrxId;
        Creator = creator;
        StationName = stationName;
        AcceptedBy = acceptedBy;
        Payload = payload;
        stpEvent = GetSTPEvent();
        // GetSTPEvent may have set Status to Uninitialised for an empty or unparsable payload;
        // this assignment overwrites that with the caller's status.
        Status = status;
        Response = response;
        SentAt = sentAt;
        ResponseReceivedAt = responseReceivedAt;
        if (stpEvent != null)
        {
            employerPeriodW1 = stpEvent.EmployerPeriodW1;
            employerPeriodW2 = stpEvent.EmployerPeriodW2;
        }
        else
        {
            employerPeriodW1 = decimal.Zero;
            employerPeriodW2 = decimal.Zero;
        }
        IsEOFYFinal = isEOFYFinal;
        IsReplacement = isReplacement;
        IsUpdate = isUpdate;
        // Without an explicit case, the record's own Guid is used, so a standalone record forms a
        // reporting case of one.
        ReportingCaseGuid = reportingCaseGuid ?? guid;
        SourceStpGuid = sourceStpGuid;
        // The caller's purpose wins. Otherwise it is derived, e.g. isEOFYFinal and isReplacement
        // both true gives EofyFinalUpdate, because the final flag is checked first.
        SubmissionPurpose = submissionPurpose ?? GetSubmissionPurpose(isEOFYFinal, isReplacement, isUpdate);
        // A supplied hash is stored as given and is not checked against the payload.
        PayloadSha256 = payloadSha256 ?? ComputePayloadSha256(payload);
    }

    public int? Id { get; private set; }

    public Guid Guid { get; private set; }


    public DateTime PayPeriodStart { get; private set; }
    public DateTime PayPeriodEnd { get; private set; }
    public string ABN { get; private set; }
    public string TradingName { get; private set; }
    public string EmployerName { get; private set; }
    public string BranchId { get; private set; }
    public int ContractorId { get; private set; }
    public string BmsId { get; private set; }

    public DateTime EventDate { get; private set; }
    public DateTime PaymentDate { get; private set; }
    public string PayrollTrxId { get; private set; }
    public string Creator { get; private set; }
    public string StationName { get; private set; }
    public string AcceptedBy { get; private set; }
    public string Payload { get; private set; }

    /// <summary>
    /// Cache of the parsed payload. It is null when Payload is empty or could not be parsed, and it
    /// is reset whenever the payload changes.
    /// </summary>
    private IStpPayEvent stpEvent;


    public string Status { get; private set; }
    public string Response { get; private set; }
    public DateTimeOffset? SentAt { get; private set; }
    public DateTimeOffset? ResponseReceivedAt { get; private set; }

    /// <summary>
    /// Copied from the parsed event at construction, in SetSTPEvent and in the regenerate and
    /// replace handlers; zero when no event is available.
    /// </summary>
    private decimal employerPeriodW1;
    private decimal employerPeriodW2;

    public decimal EmployerPeriodW1 => employerPeriodW1;
    public decimal EmployerPeriodW2 => employerPeriodW2;

    public bool IsEOFYFinal { get; private set; }
    public bool IsReplacement { get; private set; }
    public bool IsUpdate { get; private set; }
    public Guid ReportingCaseGuid { get; private set; }
    public Guid? SourceStpGuid { get; private set; }
    public string SubmissionPurpose { get; private set; }
    public string PayloadSha256 { get; private set; }
    /// <summary>
    /// Computed from the cached event rather than stored, so JSON output leaves them out. Both are
    /// zero when no event is cached.
    /// </summary>
    [JsonIgnore] public decimal GrossYtd =>  this.stpEvent != null ? this.stpEvent.GetGrossPay() : decimal.Zero;
    [JsonIgnore] public decimal TaxYtd =>  this.stpEvent != null ? this.stpEvent.GetTax() : decimal.Zero;

    // Statuses for when an STP can be sent
    public static string[] SubmitStates = [SubmitStatus_Initialised, SubmitStatus_Regenerated];
    // Statuses for when an STP can be regenerated
    public static string[] RegenStates = [SubmitStatus_Uninitialised, SubmitStatus_Initialised, SubmitStatus_Regenerated, SubmitStatus_Rejected];

    // Statuses for when an STP can be polled
    public static string[] PollStates = [SubmitStatus_Sent, SubmitStatus_Pending, SubmitStatus_Rejected];

    // Stats for when a STP can be replaced
    public static string[] ReplaceStates = [SubmitStatus_Accepted];

    // STP states

    // not sent, yummy states
    public static string[] NotSentStates = [SubmitStatus_Uninitialised, SubmitStatus_Initialised, SubmitStatus_Regenerated];

    // sent, ETO states
    public static string[] SentStates = [SubmitStatus_Sent, SubmitStatus_Pending, SubmitStatus_Accepted];

    /// <summary>
    /// Rejected is the only failure status. It also appears in PollStates and RegenStates, so a
    /// rejected record can be both polled and regenerated.
    /// </summary>
    public static string[] NotGoodStates = [SubmitStatus_Rejected];

    public static string[] GoodStates = [SubmitStatus_Accepted];

    /// <summary>
    /// A null or unknown status falls to the discard arm and is treated as Immutable. The Mutable
    /// statuses are exactly the members of RegenStates.
    /// </summary>
    public static PayloadMutationPolicy GetPayloadMutationPolicy(string status)
        => status switch
        {
            SubmitStatus_Uninitialised => PayloadMutationPolicy.Mutable,
            SubmitStatus_Initialised => PayloadMutationPolicy.Mutable,
            SubmitStatus_Regenerated => PayloadMutationPolicy.Mutable,
            SubmitStatus_Rejected => PayloadMutationPolicy.Mutable,
            SubmitStatus_Sent => PayloadMutationPolicy.Immutable,
            SubmitStatus_Pending => PayloadMutationPolicy.Immutable,
            SubmitStatus_Accepted => PayloadMutationPolicy.Immutable,
            _ => PayloadMutationPolicy.Immutable
        };

    public static bool CanMutatePayload(string status)
        => GetPayloadMutationPolicy(status) == PayloadMutationPolicy.Mutable;

    public bool CanMutatePayload() => CanMutatePayload(Status);

    /// <summary>
    /// Called before every payload change (SetSTPEvent, the regenerate and replace handlers,
    /// UpdateFromPayload), so a sent, pending or accepted record throws before any field is
    /// touched.
    /// </summary>
    private void EnsurePayloadMutable()
    {
        if (!CanMutatePayload())
        {
            throw new InvalidOperationException(
                $"STP payloads in status '{Status ?? "[null]"}' are immutable. Create a new linked submission instead.");
        }
    }

    /// <summary>
    /// With an empty payload, this sets Status to Uninitialised and returns null. With a cached
    /// event, it returns that event. Otherwise it parses Payload, setting Status to Uninitialised
    /// if parsing fails. It never stores the result in the cache itself; callers assign it.
    /// </summary>
    public IStpPayEvent GetSTPEvent()
    {
        IStpPayEvent stp = null;
        if (string.IsNullOrEmpty(Payload))
        {
            Status = SubmitStatus_Uninitialised;
            return stp;
        }
        else if (this.stpEvent != null)
        {
            return this.stpEvent;
        }
        else
        {
           stp = ParsePayload(Payload);
           if (stp==null)
           {
               this.Status = SubmitStatus_Uninitialised;
           }
        }
        return stp;
    }

    /// <summary>
    /// A null event clears Payload, the hash and the cache but leaves W1/W2 and the flags as they
    /// were. IsReplacement is never changed here.
    /// </summary>
    public void SetSTPEvent(IStpPayEvent? stpEvent)
    {
        EnsurePayloadMutable();

        if (stpEvent == null)
        {
            Payload = null;
            PayloadSha256 = null;
            this.stpEvent = null;
            return;
        }


        this.employerPeriodW1 = stpEvent.EmployerPeriodW1;
        this.employerPeriodW2 = stpEvent.EmployerPeriodW2;
        this.IsEOFYFinal = stpEvent.IsEOFYFinal();
        this.IsUpdate = stpEvent.IsUpdate;
        // Only the two concrete event types can be serialised. The type check comes after the
        // W1/W2 and flag assignments above, so an unsupported type throws with those already
        // updated and with Payload unchanged.
        string payload  = stpEvent switch
        {
            Stp2EventPayer stp2  => JsonConvert.SerializeObject(stp2, Utils.JsonSettings),
            STPEventViewModel v1 => JsonConvert.SerializeObject(v1, Utils.JsonSettings),
            _ => throw new ArgumentException("what are you doing")
        };

        Payload = payload;
        PayloadSha256 = ComputePayloadSha256(payload);
        this.stpEvent = stpEvent;
    }

    /// <summary>
    /// Hashes the UTF-16 little-endian bytes of the string (Encoding.Unicode), not UTF-8. It
    /// returns 64 uppercase hex characters, or null for a null or empty payload.
    /// </summary>
    public static string ComputePayloadSha256(string payload)
        => string.IsNullOrEmpty(payload)
            ? null
            : Convert.ToHexString(SHA256.HashData(Encoding.Unicode.GetBytes(payload)));

    /// <summary>
    /// Checks only the cached event, so it returns false when nothing is cached, even if Payload
    /// holds a version 1 event.
    /// </summary>
    public bool IsStpV1()
    {
        return this.stpEvent is STPEventViewModel;
    }

    // events
    public void Apply(StpSentEvent msg)
    {
        // Only the Guid is checked; the current status is not, so a Sent event is applied from any
        // status.
        if (msg.StpGuid != this.Guid) throw new Exception("mismatched Stp Guid");
        Status = SubmitStatus_Sent;
        SentAt = msg.SentAt;
        Response = msg.Response;
        AcceptedBy = msg.AcceptedBy;
    }

    public void Apply(StpResponseReceivedEvent msg)
    {
        if (msg.StpGuid != this.Guid) throw new Exception("mismatched Stp Guid");
        // The status is taken verbatim from the message. A value outside the constants makes the
        // record immutable and stops it matching any state list.
        Status = msg.Status;
        ResponseReceivedAt = msg.ReceivedAt;
        Response = msg.Response;
    }

    public void Apply(StpRegeneratedEvent msg, string payload)
    {
        if (msg.StpGuid != this.Guid) throw new Exception("mismatched Stp Guid");
        // The guard checks the status before it is overwritten with Regenerated, so a sent,
        // pending or accepted record throws here.
        EnsurePayloadMutable();
        Status = SubmitStatus_Regenerated;
        Payload = payload;
        PayloadSha256 = ComputePayloadSha256(payload);
        Response = null;
        SentAt = null;
        ResponseReceivedAt = null;
        // The cache must be cleared first; otherwise GetSTPEvent would return the old event
        // instead of parsing the new payload. If the new payload is empty or unparsable,
        // GetSTPEvent sets Status back to Uninitialised, overriding Regenerated.
        this.stpEvent = null;
        this.stpEvent = GetSTPEvent();
        employerPeriodW1 = this.stpEvent?.EmployerPeriodW1 ?? decimal.Zero;
        employerPeriodW2 = this.stpEvent?.EmployerPeriodW2 ?? decimal.Zero;
        // DateTimeOffset.DateTime drops the offset and keeps the clock time as recorded.
        EventDate = msg.RegenDate.DateTime;

    }
    /// <summary>
    /// Works like the regenerate handler, but it keeps Response, SentAt and ResponseReceivedAt and
    /// marks the record as a replacement. The same mutability guard applies to the current status.
    /// </summary>
    public void Apply(StpReplacedEvent msg, string payload)
    {
        if (msg.StpGuid != this.Guid) throw new Exception("mismatched Stp Guid");
        EnsurePayloadMutable();
        Status = SubmitStatus_Regenerated;
        Payload = payload;
        PayloadSha256 = ComputePayloadSha256(payload);
        this.stpEvent = null;
        this.stpEvent = GetSTPEvent();
        employerPeriodW1 = this.stpEvent?.EmployerPeriodW1 ?? decimal.Zero;
        employerPeriodW2 = this.stpEvent?.EmployerPeriodW2 ?? decimal.Zero;
        EventDate = msg.RegenDate.DateTime;
        IsReplacement = true;

    }


    public bool CanSubmit()
    {
        // True only for Initialised or Regenerated.
        return Array.Exists(SubmitStates, (a) => a == Status);
    }

    public bool CanRegenerate()
    {
        // Same set as RegenStates, since both follow the payload mutation policy.
        return CanMutatePayload();
    }

    public bool CanPoll()
    {
        // The response text check is an ordinal, case-sensitive substring match that ignores
        // status. For example, an Initialised record whose Response contains that phrase can still
        // be polled.
        return Array.Exists(PollStates, (a) => a == Status) || (this.Response != null && this.Response.Contains("has already been lodged"));
    }

    public bool CanReplace(bool isLatestEvent)
    {
        // The caller decides whether this record is the latest, for example through
        // StpReportingCase.IsLatest. Update submissions can never be replaced.
        return isLatestEvent && !IsUpdate && Array.Exists(ReplaceStates, (a) => a == Status);
    }

    public bool IsMegaFinalUpdate()
    {
        // All five must hold. A record whose PayrollTrxId contains "_ind_" is excluded even when
        // its purpose and flags match.
        return this.SubmissionPurpose == SubmissionPurpose_EofyFinalUpdate &&
               this.IsEOFYFinal &&
               this.IsUpdate &&
               !this.IsReplacement &&
               !this.IsIndividual();
    }

    /// <summary>
    /// Checks only month and day, not the years. End and payment must be equal DateTime values,
    /// time included, so a payment date with a time component fails.
    /// </summary>
    [Obsolete("Use IsMegaFinalUpdate; date-range inference is not an STP submission identity.")]
    public bool LooksMega()
    {
        return this.PayPeriodStart.Month == 7
            && this.PayPeriodStart.Day == 1
            && this.PayPeriodEnd.Month == 06
            && this.PayPeriodEnd.Day == 30
            && this.PayPeriodEnd == this.PaymentDate;
    }

    public bool IsIndividual()
    {
        // A null PayrollTrxId gives false.
        return this.PayrollTrxId?.Contains("_ind_") ?? false;
    }

    public static string GetSubmissionPurpose(bool isEOFYFinal, bool isReplacement, bool isUpdate)
    {
        // The flags are checked in priority order: final, then replacement, then update. For
        // example, (false, true, true) gives FullFileReplacement, not LegacyUpdate.
        if (isEOFYFinal) return SubmissionPurpose_EofyFinalUpdate;
        if (isReplacement) return SubmissionPurpose_FullFileReplacement;
        return isUpdate ? SubmissionPurpose_LegacyUpdate : SubmissionPurpose_Regular;
    }

    /// <summary>
    /// Starts a new reporting case with no source, and the purpose is derived from the payload's
    /// flags.
    /// </summary>
    public static StpHistory CreateFromPayload(IStpPayEvent e, Contractors.Contractor employer, string username, string stationName)
        => CreateFromPayload(e, employer, username, stationName, null, null, null);

    /// <summary>
    /// Ad-hoc records start their own reporting case with no source link. Both checks run before
    /// anything is built, so invalid input creates nothing.
    /// </summary>
    public static StpHistory CreateAdHocFromPayload(
        IStpPayEvent e,
        Contractors.Contractor employer,
        string username,
        string stationName,
        string submissionPurpose)
    {
        if (e == null) throw new ArgumentNullException(nameof(e));
        if (!e.IsUpdate || e.IsEOFYFinal() || e.IsFullFileReplacement)
        {
            throw new InvalidOperationException("An ad-hoc STP payload must be a non-final update and not a replacement.");
        }

        if (submissionPurpose != SubmissionPurpose_AdHocZeroingUpdate &&
            submissionPurpose != SubmissionPurpose_AdHocYtdUpdate &&
            submissionPurpose != SubmissionPurpose_SandboxPriorYearSetup)
        {
            throw new ArgumentException("Unsupported ad-hoc STP submission purpose.", nameof(submissionPurpose));
        }

        return CreateFromPayload(e, employer, username, stationName, null, null, submissionPurpose);
    }

    /// <summary>
    /// The new record inherits the source's ReportingCaseGuid and records the source's Guid as
    /// SourceStpGuid, so it joins the source's case. The source must be Accepted, and each purpose
    /// has its own rules for the source and the payload.
    /// </summary>
    public static StpHistory CreateLinkedFromPayload(IStpPayEvent e, Contractors.Contractor employer, string username, string stationName, StpHistory source, string submissionPurpose)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));
        if (source.Status != SubmitStatus_Accepted)
        {
            throw new InvalidOperationException("A linked STP submission must originate from an accepted record.");
        }

        if (submissionPurpose == SubmissionPurpose_FullFileReplacement)
        {
            if (source.IsEOFYFinal || source.IsUpdate || source.IsReplacement)
            {
                throw new InvalidOperationException("A full file replacement must originate from an accepted regular submission.");
            }
            if (!e.IsFullFileReplacement || e.IsUpdate)
            {
                throw new InvalidOperationException("The linked payload is not a full file replacement.");
            }
            // A replacement keeps the source's transaction ID, while the repeated-final and
            // zeroing branches require a different one.
            if (e.PayrollTrxID != source.PayrollTrxId)
            {
                throw new InvalidOperationException("A full file replacement must retain the source payroll transaction ID.");
            }
        }
        else if (submissionPurpose == SubmissionPurpose_EofyFinalUpdate)
        {
            if (!source.IsEOFYFinal || !source.IsUpdate)
            {
                throw new InvalidOperationException("A repeated EOFY final must originate from an accepted EOFY final.");
            }
            if (!e.IsEOFYFinal() || !e.IsUpdate || e.IsFullFileReplacement)
            {
                throw new InvalidOperationException("The linked payload is not an EOFY final update.");
            }
            if (e.PayrollTrxID == source.PayrollTrxId)
            {
                throw new InvalidOperationException("A repeated EOFY final must have a new payroll transaction ID.");
            }
        }
        else if (submissionPurpose == SubmissionPurpose_AdHocZeroingUpdate)
        {
            if (!source.IsUpdate || source.IsEOFYFinal || source.IsReplacement)
            {
                throw new InvalidOperationException("A zeroing correction must originate from an accepted non-final update.");
            }
            if (!e.IsUpdate || e.IsEOFYFinal() || e.IsFullFileReplacement)
            {
                throw new InvalidOperationException("The linked payload is not a non-final zeroing update.");
            }
            if (e.PayrollTrxID == source.PayrollTrxId)
            {
                throw new InvalidOperationException("A zeroing correction must have a new payroll transaction ID.");
            }
            // Ordinal comparison, so a case difference fails. Two null values count as equal.
            if (!string.Equals(e.OrgABN, source.ABN, StringComparison.Ordinal) ||
                !string.Equals(e.BMSID, source.BmsId, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("A zeroing correction must retain the source ABN and BMS ID.");
            }
        }
        else
        {
            throw new ArgumentException("Unsupported linked STP submission purpose.", nameof(submissionPurpose));
        }

        return CreateFromPayload(
            e,
            employer,
            username,
            stationName,
            source.ReportingCaseGuid,
            source.Guid,
            submissionPurpose);
    }

    /// <summary>
    /// Payload is passed as null, so the constructor caches no event, leaves W1/W2 and the hash
    /// unset, and its Uninitialised status is overwritten by Initialised. SetSTPEvent then fills
    /// the payload, hash and W1/W2; its guard passes because Initialised is mutable.
    /// </summary>
    private static StpHistory CreateFromPayload(
        IStpPayEvent e,
        Contractors.Contractor employer,
        string username,
        string stationName,
        Guid? reportingCaseGuid,
        Guid? sourceStpGuid,
        string submissionPurpose)
    {
        Guid stpGuid = Guid.NewGuid();
        var instance = new StpHistory(
            null,
            stpGuid,
            e.GetPeriodStart(),
            e.GetPeriodEnd(),
            e.OrgABN,
            e.OrgName,
            e.BranchID,
            employer.Id,
            e.BMSID,
            e.RunDateTimeStamp,
            e.PayUpdateDate,
            e.PayrollTrxID,
            username,
            stationName,
            e.DeclarationAcceptedBy,
            null,
            SubmitStatus_Initialised,
            null,
            null,
            null,
            employer.ContractorName,
            e.IsEOFYFinal(),
            e.IsFullFileReplacement,
            e.IsUpdate,
            reportingCaseGuid ?? stpGuid,
            sourceStpGuid,
            submissionPurpose ?? GetSubmissionPurpose(e.IsEOFYFinal(), e.IsFullFileReplacement, e.IsUpdate));
        instance.SetSTPEvent(e);
        return instance;
    }

    /// <summary>
    /// Dispatches on the runtime type to the typed overloads. It returns true or throws; it never
    /// returns false.
    /// </summary>
    public static bool UpdateFromPayload( StpHistory s, IStpPayEvent e, string username, string stationName)
    {
        switch (e)
        {
            case Stp2EventPayer ee:
                UpdateFromPayload(s, ee, username, stationName);
                break;
            case STPEventViewModel v1:
                UpdateFromPayload(s, v1, username, stationName);
                break;
            default:
                throw new Exception("bad pay event");
        }
        return true;
    }

    public static bool UpdateFromPayload(StpHistory s, Stp2EventPayer e, string username, string stationName)
    {
        // The guard must run before the fields are rewritten. Setting Status to Regenerated below
        // would otherwise let SetSTPEvent's own guard pass on an accepted record.
        s.EnsurePayloadMutable();

        // Min and Max throw on an empty EventRecords, and .Value throws if any record lacks a
        // date.
        s.PayPeriodStart = e.EventRecords.Min(a => a.PeriodStartDate.Value);
        s.PayPeriodEnd = e.EventRecords.Max(a => a.PeriodEndDate.Value);
        s.ABN = e.OrgABN;
        s.EmployerName = e.OrgName;
        s.BranchId = e.BranchID;
        s.BmsId = e.BMSID;
        s.EventDate = e.RunDateTimeStamp;
        s.PaymentDate = e.PayUpdateDate;
        s.PayrollTrxId = e.PayrollTrxID;
        s.Creator = username;
        s.StationName = stationName;
        s.AcceptedBy = e.DeclarationAcceptedBy;
        s.Payload = null;
        s.Status = SubmitStatus_Regenerated;
        s.Response = null;
        s.SentAt = null;
        s.ResponseReceivedAt = null;
        // SetSTPEvent below overwrites IsEOFYFinal with the event's own IsEOFYFinal() result.
        s.IsEOFYFinal = e.EventRecords.Any(a => a.FinalEventIndicator.Value );
        s.IsReplacement = e.IsFullFileReplacement;
        s.IsUpdate = e.IsUpdate;
        s.SetSTPEvent(e);
        return true;
    }

    /// <summary>
    /// For an argument whose static type is STPEventViewModel, overload resolution picks this
    /// method over the IStpPayEvent one. The trailing nulls let the constructor use the record's
    /// own Guid as the case and derive the purpose.
    /// </summary>
    public static StpHistory CreateFromPayload(STPEventViewModel e, Contractors.Contractor employer, string username, string stationName)
    {
        var instance = new StpHistory(
            null,
            Guid.NewGuid(),
            e.EventRecords.Min(a => a.PeriodStartDate.Value),
            e.EventRecords.Max(a => a.PeriodEndDate.Value),
            e.OrgABN,
            e.OrgName,
            e.BranchID,
            employer.Id,
            e.BMSID,
            e.EventDate,
            e.PaymentDate,
            e.PayrollTrxID,
            username,
            stationName,
            e.DeclarationAcceptedBy,
            null,
            SubmitStatus_Initialised,
            null,
            null,
            null,
            employer.ContractorName,
            e.EventRecords.Any(a => a.FinalEventIndicator.Value),
            e.IsFullFileReplacement,
            e.IsUpdate,
            null, null, null, null

            );
        instance.SetSTPEvent(e);
        return instance;
    }

    /// <summary>
    /// Unlike the version 2 update, this leaves Response, SentAt and ResponseReceivedAt as they
    /// were.
    /// </summary>
    public static bool UpdateFromPayload(StpHistory s, STPEventViewModel e, string username, string stationName)
    {
        s.EnsurePayloadMutable();

        s.PayPeriodStart = e.EventRecords.Min(a => a.PeriodStartDate.Value);
        s.PayPeriodEnd = e.EventRecords.Max(a => a.PeriodEndDate.Value);
        s.ABN = e.OrgABN;
        s.EmployerName = e.OrgName;
        s.BranchId = e.BranchID;
        s.BmsId = e.BMSID;
        s.EventDate = e.EventDate;
        s.PaymentDate = e.PaymentDate;
        s.PayrollTrxId = e.PayrollTrxID;
        s.Creator = username;
        s.StationName = stationName;
        s.AcceptedBy = e.DeclarationAcceptedBy;
        s.Payload = null;
        s.Status = SubmitStatus_Regenerated;
        s.IsEOFYFinal = e.EventRecords.Any(a => a.FinalEventIndicator.Value);
        s.IsReplacement = e.IsFullFileReplacement;
        s.IsUpdate = e.IsUpdate;
        s.SetSTPEvent(e);
        return true;
    }

    /// <summary>
    /// First reads the payload into StpPayEventQuick only to test whether StpVersion equals "2".
    /// Any failure there is treated as version 1. Every exception is swallowed, so the method
    /// returns null for an empty or unparsable payload and never changes a status.
    /// </summary>
    public static IStpPayEvent ParsePayload(string payload)
    {
        var serializer = Utils.GetSerializer(SerializationMethod.JSON);
        IStpPayEvent? result = null;
        if (!string.IsNullOrEmpty(payload))
        {
            var isStpV2 = false;
            try
            {
                isStpV2 = serializer.Deserialize<StpPayEventQuick>(payload).StpVersion == "2";
            }
            catch
            {
                /* ignore */
            }

            if (isStpV2)
            {
                try
                {
                    result = serializer.Deserialize<Stp2EventPayer>(payload);
                }
                catch
                {
                    /* ignore */
                }
            }
            else
            {
                try
                {
                    result = serializer.Deserialize<STPEventViewModel>(payload);
                }
                catch
                {
                    /* ignore */
                }
            }
        }
        
        return result;
    }
}

/// <summary>
/// Each transmission must carry this case's Guid. Nulls are dropped, and an empty or mismatched
/// input throws.
/// </summary>
public sealed class StpReportingCase
{
    public StpReportingCase(Guid reportingCaseGuid, IEnumerable<StpHistory> transmissions)
    {
        if (transmissions == null) throw new ArgumentNullException(nameof(transmissions));
        // Saved records sort by Id, unsaved ones (null Id) last, then by EventDate and Guid. For
        // example, Ids 5 Accepted, 9 Rejected and null Initialised give the unsaved record as
        // latest and Id 5 as the effective accepted one.
        var ordered = transmissions
            .Where(a => a != null)
            .OrderBy(a => a.Id ?? int.MaxValue)
            .ThenBy(a => a.EventDate)
            .ThenBy(a => a.Guid)
            .ToArray();
        if (ordered.Length == 0) throw new ArgumentException("A reporting case requires at least one transmission.", nameof(transmissions));
        if (ordered.Any(a => a.ReportingCaseGuid != reportingCaseGuid))
            throw new ArgumentException("All transmissions must belong to the reporting case.", nameof(transmissions));
        this.ReportingCaseGuid = reportingCaseGuid;
        this.Transmissions = ordered;
        this.LatestTransmission = ordered[^1];
        // Null when no transmission is Accepted, which is what HasAcceptedPosition reports.
        this.EffectiveAcceptedTransmission = ordered.LastOrDefault(a => a.Status == StpHistory.SubmitStatus_Accepted);
    }

    public Guid ReportingCaseGuid { get; }
    public IReadOnlyList<StpHistory> Transmissions { get; }
    public StpHistory LatestTransmission { get; }
    public StpHistory EffectiveAcceptedTransmission { get; }
    public bool HasAcceptedPosition => this.EffectiveAcceptedTransmission != null;
    public bool HasMultipleTransmissions => this.Transmissions.Count > 1;
    public bool IsLatest(Guid stpGuid) => this.LatestTransmission.Guid == stpGuid;
    public bool ContributesToCurrentAcceptedPosition(Guid stpGuid) => this.EffectiveAcceptedTransmission?.Guid == stpGuid;

    /// <summary>
    /// Every group has at least one member and its key matches, so the constructor's checks cannot
    /// fail here. Cases are ordered by their first transmission's PaymentDate, ContractorId and Id,
    /// then by the case Guid.
    /// </summary>
    public static IReadOnlyList<StpReportingCase> Assemble(IEnumerable<StpHistory> transmissions)
    {
        if (transmissions == null) throw new ArgumentNullException(nameof(transmissions));
        return transmissions
            .Where(a => a != null)
            .GroupBy(a => a.ReportingCaseGuid)
            .Select(a => new StpReportingCase(a.Key, a))
            .OrderBy(a => a.Transmissions[0].PaymentDate)
            .ThenBy(a => a.Transmissions[0].ContractorId)
            .ThenBy(a => a.Transmissions[0].Id ?? int.MaxValue)
            .ThenBy(a => a.ReportingCaseGuid)
            .ToArray();
    }
}
