using System.Collections.Generic;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

/// <summary>
/// Request to enumerate a single Work people group. <paramref name="Parameters"/>
/// carries the structured inputs for the group.
/// </summary>
public sealed record PeopleGroupRequest(
    string GroupId,
    IReadOnlyDictionary<string, string> Parameters)
{
    /// <summary>
    /// Creates a request with no parameters. Each call allocates its own empty dictionary, so two
    /// requests never share one parameter map, and Parameters is never null on this path.
    /// </summary>
    public static PeopleGroupRequest Empty(string groupId)
        => new(groupId, new Dictionary<string, string>());
}

/// <summary>
/// Rows of an employees-type group.
/// </summary>
public sealed record PeopleGroupListResult(
    IReadOnlyList<IPeopleGroupMember> Rows,
    string? StatusMessage = null)
{
    /// <summary>
    /// Rows is an empty array rather than null, so callers can enumerate or count the rows without
    /// a null check. The status message is then the only sign that the listing failed.
    /// </summary>
    public static PeopleGroupListResult Failed(string statusMessage)
        => new(System.Array.Empty<IPeopleGroupMember>(), statusMessage);
}

/// <summary>
/// Result of counting a people group's members.
/// </summary>
public sealed record PeopleGroupCountResult(
    int Count,
    System.DateTimeOffset ComputedAt,
    string? StatusMessage = null);

/// <summary>
/// A field write issued on behalf of the selected group.
/// </summary>
public sealed record PeopleGroupFieldWrite(
    int EmployeeId,
    string Field,
    string? Value);

/// <summary>
/// Outcome of a field write — deliberately minimal, and never carries the
/// new value.
/// </summary>
public sealed record PeopleGroupWriteResult(
    int EmployeeId,
    bool Success,
    string? Message = null);

/// <summary>
/// A fund record as listed in the group's fund selector.
/// </summary>
public sealed record PeopleGroupFundOption(
    string Usi,
    string? Name,
    string? Abn,
    string? Status);

/// <summary>
/// Funds matching the group's fund search.
/// </summary>
public sealed record PeopleGroupFundSearchResult(
    IReadOnlyList<PeopleGroupFundOption> Funds,
    string? StatusMessage = null);

/// <summary>
/// Outcome of a bulk fund-default write.
/// </summary>
public sealed record PeopleGroupFundSetResult(
    bool Success,
    int EmployeesUpdated,
    string? Message = null);
