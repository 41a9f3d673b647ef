/*
 * Message returning a supplied creation attempt along with identity info for similar workers.
 */
using System;

namespace Talredex.Worker;

public record WorkerIsThisYou(Guid MessageGuid, TryCreateNewWorker Supplied, WorkerIdentityInfo[] Similar) : IMessage
{
    
}
