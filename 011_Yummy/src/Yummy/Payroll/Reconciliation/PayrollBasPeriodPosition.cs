/*
 * Defines two sealed records, compared by value, for a contractor's BAS period. One holds the
 * payroll totals, from the W1 and W2 figures through super and child support. The other holds an
 * accounting position with precision, source, evidence hash and load time. Both carry a source
 * watermark.
 */
namespace Yummy.Payroll.Reconciliation;

public sealed record PayrollBasPeriodPosition(
    int ContractorId,
    BasPeriodWindow Period,
    decimal W1CompatibleGross,
    decimal W2Paygw,
    decimal GrossWages,
    decimal DeductibleAllowances,
    decimal GrossPay,
    decimal StpGross,
    decimal NetPay,
    decimal SuperLiability,
    decimal SalarySacrificeSuper,
    decimal ChildSupportDeduction,
    decimal ChildSupportGarnishee,
    ReconciliationSourceWatermark SourceWatermark);

public sealed record BasAccountingPosition(
    int ContractorId,
    BasPeriodWindow Period,
    decimal? W1,
    decimal? W2,
    BasAmountPrecision AmountPrecision,
    string SourceKind,
    string SourceReference,
    string EvidenceSha256,
    DateTimeOffset LoadedAt,
    ReconciliationSourceWatermark SourceWatermark);
