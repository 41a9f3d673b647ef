/*
 * Declares enqueuing a queued command under a username and station name; the Result carries a Guid
 * and cancellation is optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talredex.Central.Provisioning;

public interface ICentralQueuedCommandService
{
    Task<Result<Guid>> EnqueueCentralAsync<T>(
        T command,
        string username,
        string stationName,
        CancellationToken cancellationToken = default) where T : Talredex.IQueuedCommand;
}
