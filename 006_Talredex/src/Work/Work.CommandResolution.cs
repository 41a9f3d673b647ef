/*
 * Carries a request to import an employer's work from a host database over a date range. Accept
 * turns the queued command into an event with identical fields, keyed by its message Guid. A
 * separate record reports whether destination metadata is ready.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Talredex.Work
{
    public sealed record DestinationMetadataReadiness(
        string DestinationDivisionCode,
        int? DestinationLocationId,
        int? DestinationActivityId,
        bool DivisionReady,
        bool LocationReady,
        bool ActivityReady)
    {
        /// <summary>
        /// True only when all three flags are true; the division code and ids play no part.
        /// </summary>
        public bool Ready => DivisionReady && LocationReady && ActivityReady;
    }

    public record ImportWorkFromHostCommand(
        Guid MessageGuid,
        string HomeDb,
        string HostDb,
        int EmployerId,
        DateTime StartDate,
        DateTime EndDate,
        int? SourceSessionId = null,
        int? SourceTable = null) : IQueuedCommand
    {
        public HostWorkImportedEvent Accept()
        {
            // Copies each field unchanged, so an absent source session and table stay null.
            return new HostWorkImportedEvent(
                MessageGuid,
                HomeDb,
                HostDb,
                EmployerId,
                StartDate,
                EndDate,
                SourceSessionId,
                SourceTable);
        }
    }

    public record HostWorkImportedEvent(
        Guid MessageGuid,
        string HomeDb,
        string HostDb,
        int EmployerId,
        DateTime StartDate,
        DateTime EndDate,
        int? SourceSessionId = null,
        int? SourceTable = null) : IEvent
    {
        public Guid GetAggregateId() => MessageGuid;
    }
}
