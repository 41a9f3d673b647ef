using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

public interface IEmploymentAlignmentRepairer
{
    bool CanRepair { get; }

    Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<EmploymentTimelineIssueRow> rows, CancellationToken cancellationToken = default);

    Task<HostPayRepairCommandProgress> GetProgressAsync(HostPayRepairCommand command, long? afterLogId = null, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(CancellationToken cancellationToken = default);
}
