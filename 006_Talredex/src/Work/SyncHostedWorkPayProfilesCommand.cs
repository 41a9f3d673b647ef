/*
 * Queued command requesting pay profile sync for the listed workers as of one date.
 */
using Talredex.Security;

namespace Talredex.Work;

public sealed record SyncHostedWorkPayProfilesCommand(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime EffectiveDate,
    long[] WorkerIds) : IQueuedCommand;
