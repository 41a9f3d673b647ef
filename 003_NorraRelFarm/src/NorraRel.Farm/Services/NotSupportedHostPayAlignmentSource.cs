/*
 * Reports host pay alignment as unsupported. All three methods return a finished payload with an
 * empty list and the shared Message constant, ignoring host code, date range and cancellation
 * token, so callers get no hosts, no counts and no discrepancy rows, and never an exception.
 */
using Yummy.Employees.Groups;
using NorraRel.Farm.Contracts;
namespace NorraRel.Farm.Services;
public sealed class NotSupportedHostPayAlignmentSource : IHostPayAlignmentSource
{
    private const string Message = "Host pay alignment is unavailable in this application.";

    public Task<HostPayHostListPayload> ListEnabledHostsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
        Task.FromResult(new HostPayHostListPayload([], Message));

    public Task<HostPayHostCountPayload> ScanHostCountsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
        Task.FromResult(new HostPayHostCountPayload([], Message));

    public Task<PeopleGroupListPayload<HostPayDiscrepancyRow>> ScanHostAsync(string hostCode, DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
        Task.FromResult(new PeopleGroupListPayload<HostPayDiscrepancyRow>([], Message));
}
