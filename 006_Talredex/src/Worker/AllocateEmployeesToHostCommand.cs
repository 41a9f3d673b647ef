
namespace Talredex.Worker;

/// <summary>
/// Enqueues the given employees to be placed on a single target host org.
/// </summary>
public record AllocateEmployeesToHostCommand(
    System.Guid MessageGuid,
    string TargetHostOrgCode,
    System.DateTime EmploymentStartDate,
    AllocateEmployeeToHostItem[] Employees) : IQueuedCommand;
