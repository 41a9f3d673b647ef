/*
 * Holds one payslip with its line items, year-to-date item totals, accruals, account balances,
 * piecework sessions and income streams, and serializes it with protobuf-net. The public
 * constructor swaps null collections for empty ones and builds the YTD totals at once. The private
 * parameterless constructor serves deserialization, where the YTD totals are built only on the
 * first GetYtd call. Period amounts are read through the explicit IPayCosts view over
 * PayslipItems, and YTD amounts through PayeePeriodTotals over ItemsYtd. Apply calls flip the
 * Finalised flag.
 */
using System.Linq;
using Yummy.Payroll.Sessions;
using Yummy.Employees;

namespace Yummy.Payroll;

[ProtoBuf.ProtoContract]
public class PayslipYtd : IPayrollCostSource, IPayCosts
{
    // For serialization
    PayslipYtd()
    {
        // Each collection starts as an empty list, so a payslip built through this constructor
        // never has null collections. The ytd field is left null here and filled lazily by GetYtd.
        PayslipItems = new List<PayslipItem>();
        ItemsYtd = new List<PayeeItemTotal>();
        PeriodAccruals = new List<PayeeAccrual>();
        EntitlementTotals = new List<PayeeAccrual>();
        AccountBalances = new List<EmployeeAccountBalance>();
        PieceworkRecords = new List<SessionPieceworkRecord>();
        IncomeStreams = new List<PayeeIncomeStreamYtd>();
    }

    public PayslipYtd(int payslipId, DateTime createdAt, int employeeId, int contractorId, int? recruiterId, bool finalised, DateTime payPeriodStart
        , DateTime payPeriodEnd, DateTime paymentDate, string notes, string superFund, string superMemberNumber
        , string employeeName, string taxType, string employmentBasisCode, int classificationLevel
        , IEnumerable<PayslipItem> payslipItems, IEnumerable<PayeeItemTotal> itemsYtd
        , IEnumerable<PayeeAccrual> periodAccruals, IEnumerable<PayeeAccrual> entitlementTotals
        , IEnumerable<EmployeeAccountBalance> accountBalances, IEnumerable<SessionPieceworkRecord> pieceworkRecords
        , IEnumerable<PayeeIncomeStreamYtd> incomeStreams = null)
    {
        PayslipId = payslipId;
        CreatedAt = createdAt;
        EmployeeId = employeeId;
        ContractorId = contractorId;
        RecruiterId = recruiterId;
        Finalised = finalised;
        PayPeriodStart = payPeriodStart;
        PayPeriodEnd = payPeriodEnd;
        PaymentDate = paymentDate;
        Notes = notes;
        SuperFund = superFund;
        SuperMemberNumber = superMemberNumber;
        EmployeeName = employeeName;
        TaxType = taxType;
        EmploymentBasisCode = employmentBasisCode;
        ClassificationLevel = classificationLevel;
        // Null collection arguments become empty arrays, so later calls to Cast, Select and
        // ToArray on these properties do not meet null.
        PayslipItems = payslipItems ?? Array.Empty<PayslipItem>();
        ItemsYtd = itemsYtd ?? Array.Empty<PayeeItemTotal>();
        PeriodAccruals = periodAccruals ?? Array.Empty<PayeeAccrual>();
        EntitlementTotals = entitlementTotals ?? Array.Empty<PayeeAccrual>();
        AccountBalances = accountBalances ?? Array.Empty<EmployeeAccountBalance>();
        PieceworkRecords = pieceworkRecords ?? Array.Empty<SessionPieceworkRecord>();
        // incomeStreams is optional, and when it is omitted or null the collection is empty.
        // GetIncomeStreams then falls back to a single synthesized stream.
        IncomeStreams = incomeStreams ?? [];

        // Built from the already null-checked ItemsYtd, so GetYtd returns this instance without
        // rebuilding it.
        ytd = new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);
    }

    /// <summary>
    /// The protobuf tags identify fields in stored data. Changing or reusing a number would misread
    /// payslips serialized earlier.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public int PayslipId { get; private set; }

    [ProtoBuf.ProtoMember(2)]
    public DateTime CreatedAt { get; private set; }

    [ProtoBuf.ProtoMember(3)]
    public int EmployeeId { get; private set; }

    [ProtoBuf.ProtoMember(4)]
    public int ContractorId { get; private set; }

    [ProtoBuf.ProtoMember(5)]
    public int? RecruiterId { get; private set; }

    [ProtoBuf.ProtoMember(6)]
    public bool Finalised { get; private set; }

    [ProtoBuf.ProtoMember(7)]
    public DateTime PayPeriodStart { get; private set; }

    [ProtoBuf.ProtoMember(8)]
    public DateTime PayPeriodEnd { get; private set; }

    [ProtoBuf.ProtoMember(9)]
    public DateTime PaymentDate { get; private set; }

    [ProtoBuf.ProtoMember(10)]
    public string? Notes { get; private set; }

    [ProtoBuf.ProtoMember(11)]
    public string? SuperFund { get; private set; }

    [ProtoBuf.ProtoMember(12)]
    public string? SuperMemberNumber { get; private set; }

    [ProtoBuf.ProtoMember(13)]
    public IEnumerable<PayslipItem> PayslipItems { get; init; }

    [ProtoBuf.ProtoMember(14)]
    public IEnumerable<PayeeItemTotal>? ItemsYtd { get; init; }

    [ProtoBuf.ProtoMember(15)]
    public IEnumerable<PayeeAccrual>? PeriodAccruals { get; init; }

    [ProtoBuf.ProtoMember(16)]
    public IEnumerable<PayeeAccrual>? EntitlementTotals { get; init; }

    [ProtoBuf.ProtoMember(17)]
    public IEnumerable<EmployeeAccountBalance>? AccountBalances { get; init; }

    [ProtoBuf.ProtoMember(18)]
    public string? EmployeeName { get; private set; }

    [ProtoBuf.ProtoMember(19)]
    public string? TaxType { get; private set; }

    [ProtoBuf.ProtoMember(20)]
    public string? EmploymentBasisCode { get; private set; }

    [ProtoBuf.ProtoMember(21)]
    public int ClassificationLevel { get; private set; }

    [ProtoBuf.ProtoMember(22)]
    public IEnumerable<SessionPieceworkRecord> PieceworkRecords { get; init; }

    [ProtoBuf.ProtoMember(23)]
    public IEnumerable<PayeeIncomeStreamYtd> IncomeStreams { get; init; }

    /// <summary>
    /// The computed amounts carry ProtoIgnore, so they are never stored and are recomputed from the
    /// items after loading.
    /// </summary>
    [ProtoBuf.ProtoIgnore]
    public decimal GrossPayAmount => ((IPayCosts)this).GrossPay;
    [ProtoBuf.ProtoIgnore]
    public decimal TaxAmount => ((IPayCosts)this).Tax;
    [ProtoBuf.ProtoIgnore]
    public decimal SuperGuaranteeAmount => ((IPayCosts)this).SuperGuarantee;
    [ProtoBuf.ProtoIgnore]
    public decimal NetPayAmount => ((IPayCosts)this).NetPay;
    [ProtoBuf.ProtoIgnore]
    public decimal ChildSupportDAmount => ((IPayCosts)this).ChildSupportDeduction;
    [ProtoBuf.ProtoIgnore]
    public decimal ChildSupportGAmount => ((IPayCosts)this).ChildSupportGarnishee;
    /// <summary>
    /// Each YTD property calls GetYtd, and after the first call they share one cached totals
    /// object.
    /// </summary>
    [ProtoBuf.ProtoIgnore]
    public decimal GrossYtd => GetYtd().GrossPay;
    [ProtoBuf.ProtoIgnore]
    public decimal NetYtd => GetYtd().NetPay;
    [ProtoBuf.ProtoIgnore]
    public decimal TaxYtd => GetYtd().Tax;
    [ProtoBuf.ProtoIgnore]
    public decimal SuperPayableYtd => GetYtd().SuperPayable;
    /// <summary>
    /// Skip(1).Any() is true only when there are at least two distinct tax-type groups. For
    /// example, groups A and A give false, and A and B give true. The comparison is ordinal, so a
    /// and A count as different. The single fallback stream always gives false.
    /// </summary>
    [ProtoBuf.ProtoIgnore]
    public bool HasMultipleStpIncomeStreams => GetIncomeStreams().Select(a => a.StpTaxTypeGroup).Distinct(StringComparer.Ordinal).Skip(1).Any();

    /// <summary>
    /// The command's contents are not read. Finalised has a private setter, so these two Apply
    /// methods are the only way to change it after construction.
    /// </summary>
    public void Apply(FinalisePayslipCommand cmd)
    {
        Finalised = true;
    }

    public void Apply(UnfinalisePayslipCommand cmd)
    {
        Finalised = false;
    }

    /// <summary>
    /// Both interface views enumerate the same PayslipItems sequence, and each element is cast as
    /// it is enumerated.
    /// </summary>
    IEnumerable<ICost> IPayCosts.GetCosts()
    {
        return PayslipItems.Cast<ICost>();
    }

    IEnumerable<IPayCost> IPayrollCostSource.GetPayCosts()
    {
        return PayslipItems.Cast<IPayCost>();
    }

    /// <summary>
    /// Null after deserialization until GetYtd first runs.
    /// </summary>
    IPayCosts? ytd;
    public IPayCosts GetYtd()
    {
        // The totals are built on first use from whatever ItemsYtd holds at that moment and reused
        // afterwards.
        ytd ??= new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);
        return ytd;
    }

    public IReadOnlyList<PayeeIncomeStreamYtd> GetIncomeStreams()
    {
        // Stored streams are copied into a new array on every call, and a non-empty array is
        // returned as is.
        if ((IncomeStreams?.ToArray() ?? []) is { Length: > 0} streams)
        {
            return streams;
        }
        else
        {
            // With no stored streams, one stream is synthesized from TaxType and all of ItemsYtd.
            // Its start and end are both PaymentDate.
            return [new PayeeIncomeStreamYtd(TaxType, PaymentDate, PaymentDate, ItemsYtd)];
        }
    }
}
