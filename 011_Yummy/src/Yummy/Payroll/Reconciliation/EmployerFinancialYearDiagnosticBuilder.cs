/*
 * Merges payroll year-to-date positions with accepted STP positions for one contractor and
 * financial year into a single diagnostic. Both sides are keyed by the canonical string of their
 * position key. A payroll identity with more than one row raises a warning and is left out of the
 * comparison rather than summed. Each remaining identity gets a status and, when both sides exist,
 * gross and PAYGW variances taken as payroll minus STP. Warnings from the caller, the STP fold and
 * the duplicate check are pooled, and they decide completeness.
 */
namespace Yummy.Payroll.Reconciliation;

public static class EmployerFinancialYearDiagnosticBuilder
{
    public static EmployerFinancialYearDiagnostic Build(
        int contractorId,
        FinancialYearWindow financialYear,
        IEnumerable<PayrollEmployeeYtdPosition> payroll,
        AcceptedStpFoldResult acceptedStp,
        ReconciliationSourceWatermark payrollWatermark,
        ReconciliationSourceWatermark stpWatermark,
        IEnumerable<ReconciliationWarning>? payrollWarnings = null,
        DateTimeOffset? builtAt = null)
    {
        var warnings = (payrollWarnings ?? [])
            .Concat(acceptedStp.Warnings)
            .ToList();

        var payrollByIdentity = (payroll ?? [])
            .GroupBy(a => a.Key.Canonical, StringComparer.Ordinal)
            .ToDictionary(a => a.Key, a => a.ToArray(), StringComparer.Ordinal);

        // An identity with two or more payroll rows is reported here, and the comparison loop
        // later treats it as having no payroll position at all.
        foreach (var duplicate in payrollByIdentity.Where(a => a.Value.Length != 1))
        {
            warnings.Add(new ReconciliationWarning(
                "PAYROLL_STREAM_IDENTITY_DUPLICATE",
                $"Payroll produced {duplicate.Value.Length} positions for {duplicate.Key}. They were not collapsed."));
        }

        // ToDictionary throws an ArgumentException if two accepted STP positions share a canonical
        // key.
        var stpByIdentity = acceptedStp.Positions.Values
            .ToDictionary(a => a.Key.Canonical, a => a, StringComparer.Ordinal);

        var comparisons = new List<EmployeeYtdComparison>();
        // Every identity from either side gets at most one comparison, in ordinal order so output
        // is stable across runs.
        foreach (var identity in payrollByIdentity.Keys.Union(stpByIdentity.Keys, StringComparer.Ordinal).OrderBy(a => a, StringComparer.Ordinal))
        {
            // This is false both when the identity is missing and when it is duplicated, so a
            // duplicated identity that also has an STP match is compared as StpOnly.
            var hasUniquePayroll = payrollByIdentity.TryGetValue(identity, out var payrollRows) && payrollRows.Length == 1;
            PayrollEmployeeYtdPosition? payrollPosition = hasUniquePayroll ? payrollRows![0] : null;
            stpByIdentity.TryGetValue(identity, out var stpPosition);
            // When payroll had only duplicates and STP has no match, the duplicate warning
            // already covers the identity and no comparison is produced.
            if (payrollPosition is null && stpPosition is null)
            {
                continue;
            }

            // The payroll key is preferred; the STP key is used only for StpOnly rows.
            var key = payrollPosition?.Key ?? stpPosition!.Key;

            string status;
            decimal? grossVariance = null;
            decimal? paygwVariance = null;

            if (payrollPosition is null)
            {
                status = "StpOnly";
            }
            else if (stpPosition is null)
            {
                status = "PayrollOnly";
            }
            else
            {
                // For example, payroll gross 1000 against STP 950 gives a variance of 50, and
                // PAYGW 200 against 200 gives 0, so the status is Different, or FinalisedDifferent
                // when STP carries the final indicator.
                grossVariance = payrollPosition.ReportableGrossYtd - stpPosition.ReportableGrossYtd;
                paygwVariance = payrollPosition.PaygwYtd - stpPosition.PaygwYtd;

                // Both variances must be exactly zero; there is no rounding tolerance.
                var equal = grossVariance == 0m && paygwVariance == 0m;
                status = equal
                    ? stpPosition.FinalIndicator ? "FinalisedEqual" : "Equal"
                    : stpPosition.FinalIndicator ? "FinalisedDifferent" : "Different";
            }

            comparisons.Add(new EmployeeYtdComparison(
                key,
                payrollPosition,
                stpPosition,
                status,
                grossVariance,
                paygwVariance));
        }

        // Any warning at all, including a duplicate identity, downgrades the result to Incomplete
        // even if STP is complete.
        var completeness = warnings.Count == 0 && acceptedStp.Completeness == ReconciliationCompleteness.Complete
            ? ReconciliationCompleteness.Complete
            : ReconciliationCompleteness.Incomplete;

        // Passing builtAt makes the result reproducible; otherwise the current UTC time is
        // stamped.
        return new EmployerFinancialYearDiagnostic(
            contractorId,
            financialYear,
            comparisons,
            completeness,
            warnings,
            payrollWatermark,
            stpWatermark,
            builtAt ?? DateTimeOffset.UtcNow,
            EmployerFinancialYearDiagnostic.CurrentProjectionVersion);
    }
}
