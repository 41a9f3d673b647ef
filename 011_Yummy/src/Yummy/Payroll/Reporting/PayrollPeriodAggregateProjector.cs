/*
 * Folds a period's earning breakdowns into per-employer totals and a sorted detail list, packaged
 * with the source watermark, warnings and calculation version. Each identity is paired with the
 * breakdowns sharing its EmployerId, and BuildTotals sums those through a CostBucket.
 */
namespace Yummy.Payroll.Reporting;

public static class PayrollPeriodAggregateProjector
{
    public const string CalculationVersion = "payroll-semantic-v1";

    /// <summary>Fold immutable earning breakdowns into immutable employer totals.</summary>
    public static PayrollPeriodAggregate Project(
        PayrollReportingPeriod period,
        IEnumerable<PayrollEmployerIdentity> employerIdentities,
        IEnumerable<PayrollEarningBreakdown> breakdowns,
        Yummy.Payroll.Reconciliation.ReconciliationSourceWatermark watermark,
        IEnumerable<string>? warnings = null)
    {
        // Throws InvalidOperationException for an end date before the start date before any
        // breakdown is read.
        period.Validate();
        // Materialised once because it is filtered again for every employer and then sorted for
        // the detail list.
        var detail = breakdowns.ToArray();
        // An identity with no matching breakdowns still gets a row built from an empty bucket,
        // while breakdowns whose EmployerId matches no identity stay in the detail list but add to
        // no totals; equal names, compared ignoring case, fall back to EmployerId.
        var employers = employerIdentities
            .Select(identity => BuildTotals(identity, detail.Where(a => a.EmployerId == identity.EmployerId)))
            .OrderBy(a => a.EmployerName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(a => a.EmployerId)
            .ToArray();
        // A null warnings argument becomes an empty array.
        return new PayrollPeriodAggregate(
            CalculationVersion, period, PayrollReportingPeriod.AllocationBasis,
            employers,
            detail.OrderBy(a => a.EmployerId)
                .ThenBy(a => a.PayItemTypeName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(a => a.ActivityName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(a => a.LocationName, StringComparer.OrdinalIgnoreCase)
                .ToArray(),
            watermark,
            warnings is null ? [] : warnings.ToArray());
    }

    private static PayrollEmployerTotals BuildTotals(
        PayrollEmployerIdentity identity, IEnumerable<PayrollEarningBreakdown> breakdowns)
    {
        // The breakdowns are read as ICost entries so the bucket can derive the wage, tax and
        // super figures below.
        IPayCosts report = new CostBucket(breakdowns.Cast<ICost>().ToArray());
        // Cost type ids 141 through 156, inclusive, are summed as the eligible allowances.
        var eligibleAllowances = report.GetCosts()
            .Where(a => a.CostTypeId >= (int)PayslipItemTypes.AllowanceDeductableNonOTEMin && a.CostTypeId <= (int)PayslipItemTypes.AllowanceDeductableNonOTEMax).Sum(a => a.Cost);
        // Tax and both child support amounts go through Math.Abs, so they are reported as
        // magnitudes whatever sign the bucket gives them.
        return new PayrollEmployerTotals(
            identity.EmployerId, identity.EmployerName, identity.EmployerAbn,
            identity.PayslipCount, identity.EmployeeCount,
            report.GrossWages,
            eligibleAllowances,
            report.SuperSalarySacrifice,
            report.GrossPay,
            Math.Abs(report.Tax),
            report.NetPay,
            report.SuperGuarantee,
            report.SuperEmployerContribution,
            report.SuperPayable,
            Math.Abs(report.ChildSupportDeduction),
            Math.Abs(report.ChildSupportGarnishee));
    }
}
