/*
 * Immutable progress snapshot with a message, session counts and an offset-aware update time.
 */
using System;

namespace NorraRel.Farm.Contracts
{
    public sealed record PickingHistorySyncProgress(
        string Message,
        int TotalSessions,
        int CompletedSessions,
        int FailedSessions,
        DateTimeOffset UpdatedAt);
}
