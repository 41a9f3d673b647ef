/*
 * Message pairing a supplied creation attempt with the id of an existing worker.
 */
using System;

namespace Talredex.Worker;

public record WorkerAlreadyExists(Guid MessageGuid, TryCreateNewWorker Supplied, long ExistingWorkerId) : IMessage
{
}
