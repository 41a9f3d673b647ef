/*
 * Worker command tying an employer's employee at a farm to an existing worker.
 */
using System;

namespace Talredex.Worker;

public record UpgradeEmployeeToExistingWorker(Guid MessageGuid, string FarmCode, int EmployeeId, int EmployerId, long WorkerId, int LocalContractorId) : IWorkerCommand;
