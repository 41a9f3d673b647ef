/*
 * Event carrying message, employee and worker ids, whose aggregate id is WorkerGuid.
 */
using System;

namespace Talredex.Worker
{
    public record RegisterEmailSentEvent(Guid MessageGuid, int EmployeeId, Guid WorkerGuid) : IWorkerEvent
    {
        public Guid GetAggregateId() => WorkerGuid;
    }
}
