/*
 * Turns a request to set the piecework flag on a batch of timesheet records into its matching
 * event. Accept copies Id, IsPiecework and the same RecordIds array into that event, and each type
 * wraps itself with the caller's org, user and station.
 */
namespace Yummy.Work;

using System;

using Yummy.Types;

public record FlipTimesheetPieceworkFlagCommand(Guid Id, bool IsPiecework, int[] RecordIds) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<FlipTimesheetPieceworkFlagCommand>.Create(this, orgCode, username, stationName);
    }

    public TimesheetPieceworkFlagFlippedEvent Accept() =>
        new TimesheetPieceworkFlagFlippedEvent(Id, IsPiecework, RecordIds);
}

/// <summary>
/// EventStream defaults to 30 unless a caller supplies another.
/// </summary>
public record TimesheetPieceworkFlagFlippedEvent(Guid Id, bool IsPiecework, int[] RecordIds, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<TimesheetPieceworkFlagFlippedEvent>.Create(this, orgCode, username, stationName);
    }
}
