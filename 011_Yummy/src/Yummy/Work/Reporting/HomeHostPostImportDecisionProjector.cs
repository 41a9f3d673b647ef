/*
 * Turns one recorded-evidence comparison and one payroll-ready comparison for the same pair of
 * linked sessions into one decision: a status, a resolution, a short label, a message and a list
 * of causes. Project validates both inputs and checks that they name the same host and imported
 * sessions. It then rejects identity and worker-link differences as integrity errors, and only
 * after that picks one of three outcomes. Recorded payable differences outrank payroll
 * differences, so a re-import is advised before a pay-setup review.
 */
namespace Yummy.Work.Reporting;

/// <summary>
/// Turns execution-validated Work and payroll-ready comparison evidence into one
/// explicit post-import action. It does not read files, import rows, or decide money.
/// </summary>
public static class HomeHostPostImportDecisionProjector
{
    public static HomeHostPostImportDecision Project(
        bool hostEvidenceChangedAfterImport,
        HomeHostRecordedEvidenceComparison recorded,
        HomeHostPayrollReadyComparison payrollReady)
    {
        ArgumentNullException.ThrowIfNull(recorded);
        ArgumentNullException.ThrowIfNull(payrollReady);
        recorded.Validate();
        payrollReady.Validate();
        // Both session ids must match. Otherwise the two comparisons could describe different
        // imports and their verdicts could not be combined.
        if (recorded.HostSessionId != payrollReady.HostSessionId
            || recorded.ImportedSessionId != payrollReady.ImportedSessionId)
        {
            throw new InvalidOperationException(
                "Recorded and payroll-ready evidence must describe the same linked sessions.");
        }

        // This runs before any status is chosen, so identity or link changes end in an exception
        // and never in a Different decision.
        EnforcePreImportGuarantees(recorded, payrollReady);
        // RateApprovalState rows are excluded here. A recorded comparison whose only rows are
        // rate-approval rows counts as not different.
        var recordedDifferent = recorded.HasPayableDifferences;
        var payrollDifferent = !payrollReady.IsEquivalent;
        // Causes are built for every outcome, but the Match branch attaches an empty array
        // instead.
        var causes = Causes(recorded, payrollReady);

        HomeHostPostImportDecision decision;
        // The changed-after-import flag only alters the label and message here. A touched but
        // content-identical host still yields Match with no resolution.
        if (!recordedDifferent && !payrollDifferent)
        {
            decision = new HomeHostPostImportDecision(
                "home-host-post-import-decision-v1",
                recorded.HostSessionId,
                recorded.ImportedSessionId,
                hostEvidenceChangedAfterImport,
                HomeHostPostImportStatus.Match,
                HomeHostPostImportResolution.None,
                hostEvidenceChangedAfterImport ? "Changed timestamp; content matches" : "Match",
                hostEvidenceChangedAfterImport
                    ? "Host evidence was touched after import, but recorded Work and payroll-ready results still match. No re-import is required."
                    : "Recorded Work and payroll-ready results match. No action is required.",
                Array.Empty<string>());
        }
        else if (recordedDifferent)
        {
            // This branch is taken whenever recorded Work differs, even if the payroll comparison
            // also differs, because payroll results depend on the recorded Work.
            decision = new HomeHostPostImportDecision(
                "home-host-post-import-decision-v1",
                recorded.HostSessionId,
                recorded.ImportedSessionId,
                hostEvidenceChangedAfterImport,
                HomeHostPostImportStatus.Different,
                HomeHostPostImportResolution.ReimportWorkThenRecheck,
                "Host / imported Work differ",
                "Recorded Work differs. Re-import this session, then run the comparison again before relying on its payroll result.",
                causes);
        }
        else
        {
            // This branch is reached only when recorded Work has no payable differences but the
            // payroll comparison is not equivalent.
            decision = new HomeHostPostImportDecision(
                "home-host-post-import-decision-v1",
                recorded.HostSessionId,
                recorded.ImportedSessionId,
                hostEvidenceChangedAfterImport,
                HomeHostPostImportStatus.Different,
                HomeHostPostImportResolution.ReviewPaySetup,
                "Payroll result differs",
                "Recorded Work matches, so re-importing the same evidence is unlikely to help. Review Home/Host pay setup and recalculate.",
                causes);
        }

        // The assembled decision is validated before it is returned, so a bad combination fails
        // here instead of at a caller.
        decision.Validate();
        return decision;
    }

    private static void EnforcePreImportGuarantees(
        HomeHostRecordedEvidenceComparison recorded,
        HomeHostPayrollReadyComparison payrollReady)
    {
        // Each of these kinds is treated as a broken guarantee. One such row in either comparison
        // aborts the whole projection.
        if (recorded.Differences.Any(row =>
                row.Kind is
                    HomeHostRecordedEvidenceDifferenceKind.EmployeeIdentityChanged
                    or HomeHostRecordedEvidenceDifferenceKind.WorkerLinkChanged)
            || payrollReady.Differences.Any(row =>
                row.Kind is
                    HomeHostPayrollReadyDifferenceKind.EmployeeIdentityChanged
                    or HomeHostPayrollReadyDifferenceKind.WorkerLinkChanged
                    or HomeHostPayrollReadyDifferenceKind.AmbiguousWorkerSessionOutcome))
        {
            throw new InvalidOperationException(
                "A pre-import identity/readiness guarantee was violated. Report this as an execution/data-integrity error, not a comparison status.");
        }
    }

    /// <summary>
    /// Rate-approval rows are left out of the causes, matching how Project decides whether recorded
    /// Work differs.
    /// </summary>
    private static IReadOnlyList<string> Causes(
        HomeHostRecordedEvidenceComparison recorded,
        HomeHostPayrollReadyComparison payrollReady)
    {
        var causes = new List<string>();
        causes.AddRange(recorded.Differences
            .Where(row => row.Kind != HomeHostRecordedEvidenceDifferenceKind.RateApprovalState)
            .Select(row => $"Recorded {row.Kind}: Host {row.HostValue}; imported {row.ImportedValue}."));
        causes.AddRange(payrollReady.Differences
            .Select(row => $"Payroll {row.Kind}: {row.Explanation} Host {row.HostValue}; imported {row.ImportedValue}."));
        // Ordinal Distinct removes exact duplicate text. For example, two recorded rows with the
        // same kind and the same host and imported values produce one cause.
        return causes.Distinct(StringComparer.Ordinal).ToArray();
    }
}
