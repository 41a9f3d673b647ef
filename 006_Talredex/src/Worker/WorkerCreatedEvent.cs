/*
 * Event recording a created worker's guid, id and details.
 */
using System;

namespace Talredex.Worker;

public record WorkerCreatedEvent(Guid MessageGuid, Guid WorkerGuid, long WorkerId, string FirstName, string LastName, string KnownAs, DateTime DateOfBirth, string PassportNumber, string Email, int? EmployerId) : IWorkerEvent
{
    /// <summary>
    /// The worker guid, not the message guid, keys the aggregate.
    /// </summary>
    public Guid GetAggregateId() => WorkerGuid;
}
