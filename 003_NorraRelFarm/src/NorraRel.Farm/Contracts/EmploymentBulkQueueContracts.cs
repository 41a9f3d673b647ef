/*
 * Records the result of queuing a bulk employment command, optionally with the command's
 * identifier and employee count.
 */
using System;

namespace NorraRel.Farm.Contracts;

public sealed record EmploymentBulkQueuedCommand(Guid CommandGuid, int EmployeeCount);

public sealed record EmploymentBulkQueueResult(
    bool Success,
    string Message,
    EmploymentBulkQueuedCommand? Command = null);
