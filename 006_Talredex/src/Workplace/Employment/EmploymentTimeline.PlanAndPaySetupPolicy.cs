using System;
using System.Collections.Generic;
using System.Linq;

namespace Talredex.Workplace.Employment;

// Older second copies, not built: EmploymentTimelineModels.cs holds the enums the planner and its
// callers use.
#if SECOND_COPY
public enum EmploymentTimelineIssueCode { FutureEffectiveDate, UnknownEmployee, UnknownEmployeeCompany, InvalidTaxType, InvalidEmploymentBasis, InvalidClassificationLevel, InvalidHourlyRateBase, OpenEmploymentConflict, OverlappingEmploymentRecord }
public enum EmploymentTimelineIssueSeverity { Warning, Error }
public enum EmploymentTimelineChangeKind { Hire, Rehire, ClassificationChanged, BaseRateChanged, TerminationProposed }
#endif

public sealed record EmploymentTimelineIssue(EmploymentTimelineIssueCode Code, EmploymentTimelineIssueSeverity Severity, string Message, int? EmployeeId = null, DateTime? Date = null);
public sealed record EmploymentTimelineChange(EmploymentTimelineChangeKind Kind, int EmployeeId, DateTime EffectiveDate, string Description);

/// <summary>
/// Immutable result of a timeline plan. Only issues of error severity make it unsuccessful.
/// </summary>
public sealed record EmploymentTimelinePlan(EmploymentTimelineState Original, EmploymentTimelineState Proposed, IReadOnlyList<EmploymentTimelineIssue> Issues, IReadOnlyList<EmploymentTimelineChange> Changes)
{
    /// <summary>
    /// An empty issue list counts as success; warnings alone never block.
    /// </summary>
    public bool Success => Issues.All(a => a.Severity != EmploymentTimelineIssueSeverity.Error);
    public static EmploymentTimelinePlan Failed(EmploymentTimelineState original, params EmploymentTimelineIssue[] issues) => new(original, original, issues, []);
}

public interface IEmploymentPaySetupPolicy
{
    IReadOnlyList<EmploymentTimelineIssue> Validate(EmploymentPaySetup setup, int employeeId, DateTime effectiveDate);
}

public sealed class StandardEmploymentPaySetupPolicy : IEmploymentPaySetupPolicy
{
    /// <summary>
    /// Basis and level lookups ignore case, so "f" and "level 3" are accepted.
    /// </summary>
    private static readonly HashSet<string> Bases = new(StringComparer.OrdinalIgnoreCase) { "C", "P", "F" };
    private static readonly HashSet<string> Levels = new(StringComparer.OrdinalIgnoreCase)
        { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5" };

    public IReadOnlyList<EmploymentTimelineIssue> Validate(EmploymentPaySetup setup, int employeeId, DateTime effectiveDate)
    {
        // All checks read the normalized setup, so the rules apply to its output rather than to
        // the raw input.
        var normalized = setup.Normalize();
        var issues = new List<EmploymentTimelineIssue>();
        // Each check adds its own issue without returning early, so one call reports every problem
        // at once.
        if (string.IsNullOrWhiteSpace(normalized.TaxType))
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidTaxType, "Tax type is required."));
        else if (normalized.TaxType.Length > 20 || normalized.TaxType.Any(character => !char.IsLetterOrDigit(character) && character != '_'))
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidTaxType, "Tax type must be a FarmDb tax-table code of at most 20 letters, digits, or underscores."));
        // Every issue is an error tagged with the employee and the date part of the effective
        // date, so any issue from this policy makes a plan unsuccessful.
        EmploymentTimelineIssue Error(EmploymentTimelineIssueCode code, string message) =>
            new(code, EmploymentTimelineIssueSeverity.Error, message, employeeId, effectiveDate.Date);
        if (!Bases.Contains(normalized.EmploymentBasis)) issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmploymentBasis, "Employment basis must be C, P, or F."));
        if (!Levels.Contains(normalized.ClassificationLevel)) issues.Add(Error(EmploymentTimelineIssueCode.InvalidClassificationLevel, "Classification level must be Level 1 through Level 5."));
        // A null rate passes both checks and means the configured rate applies; "is <= 0m" is
        // false for null, so only a supplied zero or negative rate is rejected here.
        if (normalized.HourlyRateBase is <= 0m)
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidHourlyRateBase, "A custom hourly base rate must be greater than zero; use null for the configured rate."));
        else if (normalized.HourlyRateBase.HasValue && decimal.Round(normalized.HourlyRateBase.Value, 4) != normalized.HourlyRateBase.Value)
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidHourlyRateBase, "A custom hourly base rate can have at most four decimal places."));
        return issues;
    }
}
