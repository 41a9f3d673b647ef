/*
 * Immutable records carrying host lists and per-organisation worker counts, each with a status
 * message that defaults to null.
 */
namespace Yummy.Employees.Groups;

/// <summary>
/// ComputedAt carries the time tied to this WorkerCount.
/// </summary>
public sealed record HostPayHostCount(
    string OrganisationCode,
    int WorkerCount,
    DateTimeOffset ComputedAt,
    string StatusMessage = null);

public sealed record HostPayHostListPayload(
    IReadOnlyList<HostPayHostOption> Hosts,
    string StatusMessage = null);

public sealed record HostPayHostCountPayload(
    IReadOnlyList<HostPayHostCount> Counts,
    string StatusMessage = null);
