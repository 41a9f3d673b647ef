namespace Yummy.Work.Timesheet;
using System;
using System.Collections.Generic;

using Yummy.Types;

/// <summary>
/// Represents a command to create work times for workers.
/// </summary>
/// <param name="Id">Unique identifier for the command.</param>
/// <param name="SessionId">Session identifier.</param>
/// <param name="ActivityId">Activity identifier.</param>
/// <param name="LocationId">Location identifier.</param>
/// <param name="StartedAt">Start time of work.</param>
/// <param name="FinishedAt">End time of work.</param>
/// <param name="LunchTime">Duration of lunch break.</param>
/// <param name="IsPieceWork">Indicates if the work is piece-based.</param>
/// <param name="EmployeeIds">Collection of employee identifiers.</param>
public record CreateWorkerTimesCommand(
    Guid Id,
    int SessionId,
    int ActivityId,
    int LocationId,
    DateTimeOffset StartedAt,
    DateTimeOffset FinishedAt,
    double LunchTime,
    bool IsPieceWork,
    IEnumerable<int> EmployeeIds)
    : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CreateWorkerTimesCommand>.Create(
            this,
            orgCode: orgCode,
            username: username,
            stationName: stationName);
    }

    /// <summary>
    /// The event gets stream 30 explicitly and the same EmployeeIds sequence, not a copy, so a lazy
    /// source is enumerated again by whoever reads the event.
    /// </summary>
    public WorkerTimesCreatedEvent Accept()
    {
        // LocationId is a plain int here, unlike the nullable location on other work events, so
        // every created time carries a location.
        return new WorkerTimesCreatedEvent(
            this.Id,
            this.SessionId,
            this.ActivityId,
            this.LocationId,
            this.StartedAt,
            this.FinishedAt,
            this.LunchTime,
            this.IsPieceWork,
            this.EmployeeIds,
            30);
    }
}
