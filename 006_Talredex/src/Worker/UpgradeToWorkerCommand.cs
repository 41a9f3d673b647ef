/*
 * Command carrying an employee id, with CreateAnyway and RequestedModifier defaulting to false and
 * null when omitted.
 */
using System;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Talredex.Worker
{
    public record UpgradeToWorkerCommand(
        Guid MessageGuid, 
        int EmployeeId,
        bool CreateAnyway = false,
        string? RequestedModifier = null
        ) : IWorkerCommand
    {
        /// <summary>
        /// Copies MessageGuid and EmployeeId into the event, so it stays tied to this command.
        /// </summary>
        public WorkerUpgradedEvent Accept(long WorkerId, Guid WorkerGuid)
            => new(MessageGuid, EmployeeId, WorkerId, WorkerGuid);
    }
}
