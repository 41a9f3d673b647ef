/*
 * Holds one reporting period's computed payroll employer totals and earning breakdowns, with the
 * calculation version, date basis, source watermark and warning texts.
 */
namespace Yummy.Payroll.Reporting;

public sealed record PayrollPeriodAggregate(
    string CalculationVersion,
    PayrollReportingPeriod Period,
    string DateBasis,
    IReadOnlyList<PayrollEmployerTotals> Employers,
    IReadOnlyList<PayrollEarningBreakdown> Breakdowns,
    Reconciliation.ReconciliationSourceWatermark SourceWatermark,
    IReadOnlyList<string> Warnings);
