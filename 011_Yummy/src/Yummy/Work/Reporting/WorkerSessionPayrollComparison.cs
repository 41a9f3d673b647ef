/*
 * Holds the result of comparing a Host session's payroll-ready earnings with an imported
 * session's, as per-worker outcomes on each side plus a list of differences. Equivalence depends
 * only on that differences list being empty, while the two earnings totals sum each side's
 * amounts. Validate checks the version string, both session ids, the presence of all three lists,
 * and then every outcome on both sides for positive ids and payroll-ready earnings.
 */
using Yummy.Payroll.LabourCosts;

namespace Yummy.Work.Reporting;

/// <summary>
/// One comparison difference between Host and Home payroll-ready evidence.
/// </summary>
public sealed record HomeHostPayrollReadyDifference(
    HomeHostPayrollReadyDifferenceKind Kind,
    long? WorkerId,
    int? HostEmployeeId,
    int? ImportedEmployeeId,
    string? LineKey,
    string? HostValue,
    string? ImportedValue,
    string Explanation
);

/// <summary>
/// One worker's payroll-ready earnings outcome.
/// </summary>
public sealed record HomeHostPayrollReadyWorkerOutcome(
    long WorkerId,
    int EmployeeId,
    bool? IsFloored,
    RecordedWorkAmountAssessment Earnings
);

/// <summary>
/// Session-level comparison of Host and imported payroll-ready outcomes.
/// </summary>
public sealed record HomeHostPayrollReadyComparison(
    string CalculationVersion,
    int HostSessionId,
    int ImportedSessionId,
    IReadOnlyList<HomeHostPayrollReadyWorkerOutcome> HostOutcomes,
    IReadOnlyList<HomeHostPayrollReadyWorkerOutcome> ImportedOutcomes,
    IReadOnlyList<HomeHostPayrollReadyDifference> Differences
)
{
    public const string CurrentCalculationVersion = "home-host-payroll-ready-v1";

    /// <summary>
    /// The outcome lists are not compared here, so two sessions with different totals still count
    /// as equivalent when no difference was recorded.
    /// </summary>
    public bool IsEquivalent => Differences.Count == 0;

    /// <summary>
    /// A missing amount counts as zero, so amounts of 10, null and 5 total 15.
    /// </summary>
    public decimal HostEarnings => HostOutcomes.Sum(row => row.Earnings.Amount ?? 0m);

    public decimal ImportedEarnings => ImportedOutcomes.Sum(row => row.Earnings.Amount ?? 0m);

    public void Validate()
    {
        if (CalculationVersion != CurrentCalculationVersion)
        {
            throw new InvalidOperationException(
                "The Home/Host payroll-ready comparison version is unsupported.");
        }

        // These checks run before the loop, so the Concat below never sees a null list.
        if (HostSessionId <= 0 ||
            ImportedSessionId <= 0 ||
            HostOutcomes is null ||
            ImportedOutcomes is null ||
            Differences is null)
        {
            throw new InvalidOperationException(
                "Complete linked payroll-ready comparison evidence is required.");
        }

        foreach (var row in HostOutcomes.Concat(ImportedOutcomes))
        {
            if (row.WorkerId <= 0 ||
                row.EmployeeId <= 0 ||
                row.Earnings is null)
            {
                throw new InvalidOperationException(
                    "Every payroll-ready outcome requires stable worker evidence.");
            }

            // The earnings record's own Validate runs before its basis and scope are checked, so
            // any exception it throws comes first.
            row.Earnings.Validate();
            if (row.Earnings.Basis != RecordedWorkAmountBasis.PayrollCompatibleOutcome ||
                row.Earnings.Scope != WorkerSessionPayLens.PayrollReadyEarnings.ToString())
            {
                throw new InvalidOperationException(
                    "Home/Host payroll parity requires payroll-ready earnings outcomes.");
            }
        }
    }
}
