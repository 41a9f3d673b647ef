
/*
 * Describes one employee's entry in a batch allocation; AllocateEmployeesToHostCommand holds an
 * array of these entries.
 */
namespace Talredex.Worker;

/// <summary>
/// The four conflict-handling flags default to false when omitted.
/// </summary>
public record AllocateEmployeeToHostItem(
    System.Guid MutationId,
    int HomeEmployeeId,
    string DisplayName,
    long ExpectedWorkerId,
    int ExpectedEmployerId,
    int HostContractorId,
    bool SwitchExistingHostEmployeeToSelectedContractor = false,
    bool CreateHostEmploymentRecordWhenConflict = false,
    bool AddAsNewHostEmployeeWhenConflict = false,
    bool OverwriteHostEmployeeDetailsWhenCreatingEmployment = false);
