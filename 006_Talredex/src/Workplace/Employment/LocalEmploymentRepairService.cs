/*
 * Result records for repairing employment timelines: counts per outcome plus one item per employee
 * with its success flag, already-applied flag and message.
 */
namespace Talredex.Workplace.Employment;

public sealed record RepairLocalEmploymentTimelinesResult(
    int SuccessCount,
    int AlreadyAppliedCount,
    int FailureCount,
    IReadOnlyList<RepairLocalEmploymentTimelineResultItem> Items);

public sealed record RepairLocalEmploymentTimelineResultItem(
    int EmployeeId,
    string DisplayName,
    bool Success,
    bool AlreadyApplied,
    string Message);
