
/*
 * Defines a worker command that places one home-org employee on a host org, reusing the four
 * conflict-handling flags from AllocateEmployeeToHostItem.
 */
namespace Talredex.Worker;

/// <summary>
/// Each bool defaults to false, and the requested start date and modifier default to null.
/// </summary>
public record PlaceEmployeeOnHost(
    System.Guid MessageGuid,
    string HomeOrgCode,
    string HostOrgCode,
    int HostContractorId,
    int EmployerId,
    int HomeEmployeeId,
    long WorkerId,
    bool SwitchExistingHostEmployeeToSelectedContractor = false,
    bool CreateHostEmploymentRecordWhenConflict = false,
    bool AddAsNewHostEmployeeWhenConflict = false,
    bool OverwriteHostEmployeeDetailsWhenCreatingEmployment = false,
    bool RequireMatchingHostWorkerIdForEmployment = false,
    System.DateTime? RequestedHostEmploymentStartDate = null,
    string? RequestedModifier = null) : IWorkerCommand;
