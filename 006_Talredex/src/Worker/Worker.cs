/*
 * Declares two immutable positional records: a command implementing IQueuedCommand that carries a
 * host org code, a start date and an array of per-employee items.
 */
using Talredex;
using Talredex.Security;
using System;

namespace Talredex.Worker;

public record ReverseAllocateHostEmployeesCommand(
    Guid MessageGuid,
    string HostOrgCode,
    DateTime EmploymentStartDate,
    ReverseAllocateHostEmployeeItem[] Employees
) : IQueuedCommand;

/// <summary>
/// Only the last four flags have defaults, all false, so callers may omit them; every earlier
/// parameter must be passed in order.
/// </summary>
public record ReverseAllocateHostEmployeeItem(
    Guid MutationId,
    int HostEmployeeId,
    string DisplayName,
    int ExpectedEmployerId,
    int? HomeContractorId,
    DateTime EmploymentStartDate,
    long? ExpectedWorkerId,
    long? SelectedWorkerId,
    int? SelectedHomeEmployeeId,
    bool CreateWorker,
    bool CreateWorkerAnyway,
    bool IdentityCreationConfirmed,
    bool SwitchExistingHomeEmployeeToSelectedContractor = false,
    bool CreateHomeEmploymentRecordWhenConflict = false,
    bool AddAsNewHomeEmployeeWhenConflict = false,
    bool OverwriteHomeEmployeeDetailsWhenCreatingEmployment = false
);
