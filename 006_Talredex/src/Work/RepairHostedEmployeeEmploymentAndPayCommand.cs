/*
 * Immutable queued command carrying the databases, employer, effective date and worker ids for a
 * repair.
 */
using Talredex.Security;

namespace Talredex.Work;

[CommandPermission("people.modify")]
[CommandPermission("people.payroll")]
public sealed record RepairHostedEmployeeEmploymentAndPayCommand(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime EffectiveDate,
    long[] WorkerIds) : IQueuedCommand;
