using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

public interface IHostPayAlignmentSource
{
    Task<HostPayHostListPayload> ListEnabledHostsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default);

    Task<HostPayHostCountPayload> ScanHostCountsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default);

    Task<PeopleGroupListPayload<HostPayDiscrepancyRow>> ScanHostAsync(string hostCode, DateOnly from, DateOnly to, CancellationToken cancellationToken = default);
}
