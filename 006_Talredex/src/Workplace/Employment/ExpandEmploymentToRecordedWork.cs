using Talredex.Security;

namespace Talredex.Workplace.Employment;

/// <summary>
/// Queued repair that expands employment to cover already-recorded work.
/// </summary>
[CommandPermission("people.modify")]
[CommandPermission("people.payroll")]
public sealed record ExpandEmploymentToRecordedWorkCommand(
    Guid MessageGuid,
    ExpandEmploymentToRecordedWorkItem[] Employees
) : IQueuedCommand;

/// <summary>
/// Item carrying both a mutation identifier and the caller's expectations
/// for the employee being repaired.
/// </summary>
public sealed record ExpandEmploymentToRecordedWorkItem(
    Guid MutationId,
    int EmployeeId,
    string DisplayName,
    int ExpectedContractorId,
    DateTime ExpectedStartDate,
    DateTime ExpectedFirstWorkDate
);

/// <summary>
/// The three counts summarize Items, and each item reports an already-applied outcome separately
/// from success.
/// </summary>
public sealed record ExpandEmploymentToRecordedWorkResult(
    int SuccessCount,
    int AlreadyAppliedCount,
    int FailureCount,
    IReadOnlyList<ExpandEmploymentToRecordedWorkResultItem> Items
);

public sealed record ExpandEmploymentToRecordedWorkResultItem(
    int EmployeeId,
    string DisplayName,
    bool Success,
    bool AlreadyApplied,
    string Message
);

/// <summary>
/// Pure classifier for the compliance repair service. A set of findings may be
/// reconciled from home only when it is non-empty and every finding code is
/// one of the supported codes.
/// </summary>
public static class HostedEmploymentPayRepairPolicy
{
    /// <summary>
    /// Five entries come from the enum names and the rest are literal strings that must match the
    /// reported codes character for character.
    /// </summary>
    private static readonly HashSet<string> SupportedFindingCodes = new(StringComparer.Ordinal)
    {
        EmploymentTimelineIssueCode.EmploymentNotFound.ToString(),
        EmploymentTimelineIssueCode.RecordedWorkOutsideEmployment.ToString(),
        EmploymentTimelineIssueCode.MissingPayAnchor.ToString(),
        EmploymentTimelineIssueCode.PayTransitionOutsideEmployment.ToString(),
        EmploymentTimelineIssueCode.RedundantPayTransition.ToString(),
        "EmploymentBasisMismatch",
        "ClassificationLevelMismatch",
        "TaxTypeMismatch",
        "CustomHourlyRateMismatch",
        "HostPayDifference",
    };

    public static bool CanReconcileFromHome(IEnumerable<string> findingCodes)
    {
        ArgumentNullException.ThrowIfNull(findingCodes);

        // Blank or whitespace-only codes are dropped before the check, so they neither block
        // repair nor count toward the non-empty requirement. Codes are trimmed and compared by
        // ordinal, so case must match exactly.
        string[] codes = findingCodes
            .Where(code => !string.IsNullOrWhiteSpace(code))
            .Select(code => code.Trim())
            .Distinct(StringComparer.Ordinal)
            .ToArray();

        // An input with no usable codes returns false, because All would be true on an empty set.
        return codes.Length > 0 &&
            codes.All(SupportedFindingCodes.Contains);
    }
}
