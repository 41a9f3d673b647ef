namespace NorraRel.Farm.Contracts;

/// <summary>
/// Outcome of triggering the host-pay repair.
/// </summary>
/// <param name="Success">True when the repair completed without error.</param>
/// <param name="CommandsQueued">Number of UpdateEmployee commands newly queued.</param>
/// <param name="EmployeesQueued">Number of distinct employees covered by the repair.</param>
/// <param name="Message">Human-readable summary for the UI.</param>
public sealed record HostPayRepairResult(
    bool Success,
    int CommandsQueued,
    int EmployeesQueued,
    string? Message = null,
    IReadOnlyList<HostPayRepairCommand>? Commands = null);

/// <summary>
/// Information about a newly queued host-pay repair command.
/// </summary>
/// <param name="CommandGuid">GUID of the queued command.</param>
/// <param name="HostOrganisationCode">Host organisation code covered by the command.</param>
/// <param name="EmployerId">Employer targeted by the command.</param>
/// <param name="EmployeeCount">Number of pay elements included in the command.</param>
public sealed record HostPayRepairCommand(
    Guid CommandGuid,
    string HostOrganisationCode,
    int EmployerId,
    int EmployeeCount);

/// <summary>
/// Latest progress details for a queued host-pay repair command.
/// </summary>
/// <param name="CommandGuid">GUID of the queued command.</param>
/// <param name="IsRunning">True when the agent queue item is still running.</param>
/// <param name="Failed">True when the agent queue item failed.</param>
/// <param name="Message">Latest status message, if any.</param>
/// <param name="LastLogId">Highest log id included in this response.</param>
/// <param name="NewLogMessages">Log lines newer than the client's last seen log id.</param>
public sealed record HostPayRepairCommandProgress(
    Guid CommandGuid,
    bool IsRunning,
    bool Failed,
    string? Message,
    long? LastLogId,
    IReadOnlyList<string> NewLogMessages);
