/*
 * Turns host pay repair off. CanRepair is false, a repair attempt returns a failed result with
 * both counts zero, and FindActiveRepairsAsync returns an empty list, so no repair is reported as
 * running.
 */
using Yummy.Employees.Groups;
using NorraRel.Farm.Contracts;
namespace NorraRel.Farm.Services;
public sealed class NotSupportedHostPayDiscrepancyRepairer : IHostPayDiscrepancyRepairer
{
    public bool CanRepair => false;
    public Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<HostPayDiscrepancyRow> rows, CancellationToken cancellationToken = default) => Task.FromResult(new HostPayRepairResult(false, 0, 0, "Host pay repair is unavailable in this application."));
    /// <summary>
    /// Echoes the command's CommandGuid and the afterLogId cursor with an empty log list. command
    /// must be non-null because its CommandGuid is read.
    /// </summary>
    public Task<HostPayRepairCommandProgress> GetProgressAsync(HostPayRepairCommand command, long? afterLogId = null, CancellationToken cancellationToken = default) => Task.FromResult(new HostPayRepairCommandProgress(command.CommandGuid, false, true, "Host pay repair status is unavailable in this application.", afterLogId, []));
    public Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<HostPayRepairCommand>>([]);
}
