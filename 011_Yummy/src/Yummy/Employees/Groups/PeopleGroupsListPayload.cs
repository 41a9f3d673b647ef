/*
 * Immutable records for a group's member rows and its count badge.
 */
namespace Yummy.Employees.Groups;

/// <summary>
/// The constraint limits rows to types implementing IPeopleGroupMember.
/// </summary>
public sealed record PeopleGroupListPayload<TRow>(
    IReadOnlyList<TRow> Rows,
    string StatusMessage = null)
    where TRow : IPeopleGroupMember;

public sealed record PeopleGroupBadge(
    string GroupId,
    int Count,
    DateTimeOffset ComputedAt,
    string StatusMessage = null);
