/*
 * Carries a request to delete imported work for one employer between two dates across a home and a
 * host database. Accept turns it into an event with the same field values.
 */
using System;

namespace Talredex.Work;

public record DeleteImportedWorkCommand(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime StartDate,
    DateTime EndDate,
    int? SourceSessionId = null,
    int? SourceTable = null
) : IQueuedCommand
{
    public ImportedWorkDeletedEvent Accept() => new(
        MessageGuid,
        HomeDb,
        HostDb,
        EmployerId,
        StartDate,
        EndDate,
        SourceSessionId,
        SourceTable
    );
}

public record ImportedWorkDeletedEvent(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime StartDate,
    DateTime EndDate,
    int? SourceSessionId = null,
    int? SourceTable = null
) : IEvent
{
    /// <summary>
    /// The command's message GUID serves as the event's aggregate id.
    /// </summary>
    public Guid GetAggregateId() => MessageGuid;
}
