/*
 * Holds one contractor's financial-year STP reconciliation result, with per-employee
 * payroll-versus-STP comparisons, completeness, warnings, both source watermarks, build time and
 * projection version.
 */
namespace Yummy.Payroll.Reconciliation;

/// <summary>
/// Pure employer/year STP diagnostic aggregate.
/// </summary>
public sealed record EmployerFinancialYearDiagnostic(
    int ContractorId,
    FinancialYearWindow FinancialYear,
    IReadOnlyList<EmployeeYtdComparison> EmployeePositions,
    ReconciliationCompleteness Completeness,
    IReadOnlyList<ReconciliationWarning> Warnings,
    ReconciliationSourceWatermark PayrollWatermark,
    ReconciliationSourceWatermark StpWatermark,
    DateTimeOffset BuiltAt,
    int ProjectionVersion)
{
    /// <summary>
    /// A diagnostic whose ProjectionVersion differs from this value was built under another
    /// projection version.
    /// </summary>
    public const int CurrentProjectionVersion = 1;
}
