/*
 * Reports that repair is not possible and answers repair, progress and lookup calls with fixed
 * failure or empty results. No row or command is acted upon.
 */
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Services;

public sealed class NotSupportedEmploymentAlignmentRepairer : IEmploymentAlignmentRepairer
{
    public bool CanRepair => false;

    public Task<HostPayRepairResult> RepairAsync(
        IReadOnlyCollection<EmploymentTimelineIssueRow> rows,
        CancellationToken cancellationToken = default)
    {
        // The rows are ignored, so a null or empty collection returns the same false result with
        // zero values.
        return Task.FromResult(new HostPayRepairResult(
            false,
            0,
            0,
            "Employment repair is unavailable in this application.",
            null));
    }

    public Task<NorraRel.Farm.Contracts.HostPayRepairCommandProgress> GetProgressAsync(
        HostPayRepairCommand command,
        long? afterLogId = null,
        CancellationToken cancellationToken = default)
    {
        // Reads command.CommandGuid, so the command must not be null. afterLogId is echoed back
        // and no log lines follow.
        return Task.FromResult(new NorraRel.Farm.Contracts.HostPayRepairCommandProgress(
            command.CommandGuid,
            false,
            true,
            "Employment repair status is unavailable in this application.",
            afterLogId,
            Array.Empty<string>()));
    }

    public Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<IReadOnlyList<HostPayRepairCommand>>(
            Array.Empty<HostPayRepairCommand>());
    }
}
