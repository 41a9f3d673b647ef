/*
 * Command holding a new worker's personal details, optional employer and message guid.
 */
using System;

namespace Talredex.Worker;

public record CreateNewWorker(Guid MessageGuid, string FirstName, string LastName, string KnownAs, DateTime DateOfBirth, string PassportNumber, string Email, int? EmployerId) : IWorkerCommand
{
    /// <summary>
    /// Copies all fields unchanged and adds the caller's worker guid and id.
    /// </summary>
    public WorkerCreatedEvent Accept(Guid workerGuid, long workerId)
        =>new (MessageGuid, workerGuid, workerId, FirstName, LastName, KnownAs, DateOfBirth, PassportNumber, Email, EmployerId);
}
