/*
 * Event carrying the upgraded worker's ids, whose aggregate id is WorkerGuid.
 */
using System;

namespace Talredex.Worker
{
    public record WorkerUpgradedEvent(Guid MessageGuid, int EmployeeId, long WorkerId, Guid WorkerGuid) : IWorkerEvent
    {
        public Guid GetAggregateId() => WorkerGuid;
    }
}
