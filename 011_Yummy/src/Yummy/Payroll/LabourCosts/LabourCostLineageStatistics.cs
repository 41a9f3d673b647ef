/*
 * Gathers entity counts, missing and unallocated tallies, an optional work-date span and
 * per-warning counts into one positional record with init-only members and no logic of its own.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record LabourCostLineageStatistics(
    int ItemCount,
    int EmployerCount,
    IReadOnlyList<int> EmployerIds,
    int EmployeeCount,
    int SessionCount,
    int PayslipCount,
    int PayslipItemCount,
    int MissingWorkDateCount,
    int MissingSessionCount,
    int MissingPayslipItemCount,
    int UnallocatedActivityCount,
    int UnallocatedLocationCount,
    DateTime? FirstWorkDate,
    DateTime? LastWorkDate,
    bool PostedFallbackRowsIndistinguishable,
    IReadOnlyList<LabourCostWarningCount> WarningCounts);
