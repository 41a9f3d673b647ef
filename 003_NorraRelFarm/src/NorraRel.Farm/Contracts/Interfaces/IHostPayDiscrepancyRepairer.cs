using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

public interface IHostPayDiscrepancyRepairer
{
    bool CanRepair { get; }

    Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<HostPayDiscrepancyRow> rows, CancellationToken cancellationToken = default);

    Task<HostPayRepairCommandProgress> GetProgressAsync(HostPayRepairCommand command, long? afterLogId = null, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(CancellationToken cancellationToken = default);
}
