/*
 * Builds one pay-discrepancy row per host employee for a single host organisation and employer
 * from hosted-work validation issues. Project keeps issues that have a host employee id and one of
 * six displayed kinds, groups them by that id, passes each group to ToRow, and sorts the rows by
 * name and then id. ToRow reduces each group to one issue per kind, finds the earliest work date
 * and the first known identity values, and joins the labels and values into text.
 */
using Yummy.Work.Reporting;

namespace Yummy.Employees.Groups;

public static class HostPayDiscrepancyProjector
{
    /// <summary>
    /// A null source throws, and empty or fully filtered input gives an empty array.
    /// </summary>
    public static IReadOnlyList<HostPayDiscrepancyRow> Project(
        string hostOrgCode,
        int employerId,
        string employerName,
        DateTime fallbackWorkDate,
        IEnumerable<HostedWorkValidationIssue> source)
    {
        ArgumentNullException.ThrowIfNull(source);
        return source
            .Where(issue => issue.HostEmployeeId.HasValue && IsDisplayedDifference(issue.Kind))
            .GroupBy(issue => issue.HostEmployeeId!.Value)
            .Select(group => ToRow(hostOrgCode, employerId, employerName, fallbackWorkDate.Date, group))
            .OrderBy(row => row.EmployeeName)
            .ThenBy(row => row.EmployeeId)
            .ToArray();
    }

    private static HostPayDiscrepancyRow ToRow(
        string hostOrgCode,
        int employerId,
        string employerName,
        DateTime fallbackWorkDate,
        IGrouping<int, HostedWorkValidationIssue> group)
    {
        var issues = group.ToArray();
        // Keeps one issue per kind, the first by WorkDate, and an undated issue sorts before dated
        // ones. The summary strings and the issue count use this set, so three tax-type issues
        // count as one.
        var issueGroups = issues
            .GroupBy(issue => issue.Kind)
            .Select(issueGroup => issueGroup.OrderBy(issue => issue.WorkDate).First())
            .ToArray();
        // Takes the earliest dated day, so issues on the 5th and the 2nd give the 2nd. If no issue
        // has a date, the fallback date is used.
        var workDate = issues
            .Where(issue => issue.WorkDate.HasValue)
            .Select(issue => issue.WorkDate!.Value.Date)
            .DefaultIfEmpty(fallbackWorkDate.Date)
            .Min();
        // Identity fields take the first non-null or non-blank value in group order. A missing
        // name becomes "Employee" followed by the host employee id.
        var workerId = issues.Select(issue => issue.WorkerId).FirstOrDefault(value => value.HasValue);
        var employeeName = issues
            .Select(issue => issue.EmployeeName)
            .FirstOrDefault(value => !string.IsNullOrWhiteSpace(value))
            ?? $"Employee {group.Key}";
        var homeEmployeeId = issues.Select(issue => issue.HomeEmployeeId).FirstOrDefault(value => value.HasValue);
        // A missing worker id or a missing home employee stops home pay setup from being copied,
        // even when there are field mismatches.
        var hasMissingHostWorkerId = issueGroups.Any(issue =>
            issue.Kind is HostedWorkValidationIssueKind.MissingHostWorkerId
                or HostedWorkValidationIssueKind.MissingHomeEmployee);
        var hasFieldMismatch = issueGroups.Any(issue =>
            issue.Kind is HostedWorkValidationIssueKind.TaxTypeMismatch
                or HostedWorkValidationIssueKind.EmploymentBasisMismatch
                or HostedWorkValidationIssueKind.ClassificationLevelMismatch
                or HostedWorkValidationIssueKind.CustomHourlyRateMismatch
                or HostedWorkValidationIssueKind.TaxTypeMismatch);
        var kinds = issueGroups.Select(issue => DescribeConditionDifference(issue.Kind)).Distinct().ToArray();
        bool HasComparisonValues(HostedWorkValidationIssue issue) =>
            !string.IsNullOrWhiteSpace(issue.HostValue) || !string.IsNullOrWhiteSpace(issue.HomeValue);
        // Host and home lists use the same filter, so their entries line up by position. A blank
        // value reads as "not set".
        var hostValues = issueGroups
            .Where(HasComparisonValues)
            .Select(issue => $"{DescribeConditionDifference(issue.Kind)}: {DescribeGroupValue(issue.HostValue)}")
            .ToArray();
        var homeValues = issueGroups
            .Where(HasComparisonValues)
            .Select(issue => $"{DescribeConditionDifference(issue.Kind)}: {DescribeGroupValue(issue.HomeValue)}")
            .ToArray();
        // Unlike the summary lists, details use every dated issue rather than one per kind.
        // Distinct drops repeats according to the equality of HostPayConditionDifference.
        var conditionDifferenceDetails = issues
            .Where(issue => issue.WorkDate.HasValue)
            .Where(HasComparisonValues)
            .Select(issue => new HostPayConditionDifference(
                issue.WorkDate!.Value.Date,
                issue.WorkDateEnd?.Date,
                DescribeConditionDifference(issue.Kind),
                DescribeGroupValue(issue.HostValue),
                DescribeGroupValue(issue.HomeValue)))
            .Distinct()
            .OrderBy(detail => detail.EffectiveFrom)
            .ThenBy(detail => detail.Condition)
            .ToArray();
        // Copying is offered only when a worker id exists, no missing-identity kind occurred, and
        // at least one field-mismatch kind is present.
        return new HostPayDiscrepancyRow(
            hostOrgCode,
            group.Key,
            workerId,
            employeeName,
            employerId,
            employerName,
            workDate,
            string.Join(", ", kinds),
            string.Join("; ", hostValues),
            string.Join("; ", homeValues),
            issueGroups.Length,
            CanCopyHomePaySetup: workerId.HasValue && !hasMissingHostWorkerId && hasFieldMismatch,
            homeEmployeeId,
            conditionDifferenceDetails);
    }

    /// <summary>
    /// Kinds outside this set never reach ToRow, so Project never uses the fallback branch of
    /// DescribeConditionDifference.
    /// </summary>
    private static bool IsDisplayedDifference(HostedWorkValidationIssueKind kind) =>
        kind is HostedWorkValidationIssueKind.TaxTypeMismatch
            or HostedWorkValidationIssueKind.EmploymentBasisMismatch
            or HostedWorkValidationIssueKind.ClassificationLevelMismatch
            or HostedWorkValidationIssueKind.CustomHourlyRateMismatch
            or HostedWorkValidationIssueKind.MissingHostWorkerId
            or HostedWorkValidationIssueKind.MissingHomeEmployee;

    internal static string DescribeGroupValue(string? value) =>
        string.IsNullOrWhiteSpace(value) ? "not set" : value;

    internal static string DescribeConditionDifference(HostedWorkValidationIssueKind kind) =>
        kind switch
        {
            HostedWorkValidationIssueKind.MissingHostWorkerId => "Missing Worker ID",
            HostedWorkValidationIssueKind.MissingHomeEmployee => "Missing Home employee",
            HostedWorkValidationIssueKind.TaxTypeMismatch => "Tax type",
            HostedWorkValidationIssueKind.EmploymentBasisMismatch => "Basis",
            HostedWorkValidationIssueKind.ClassificationLevelMismatch => "Classification",
            HostedWorkValidationIssueKind.CustomHourlyRateMismatch => "Custom rate",
            _ => kind.ToString()
        };
}
