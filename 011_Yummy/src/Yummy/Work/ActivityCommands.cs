namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// Adds a timesheet activity; the server gives it its id. Accept gives the event with the same id.
/// </summary>
public record AddActivityCommand(Guid Id, TimesheetActivity Activity) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<AddActivityCommand>.Create(this, orgCode, username, stationName);

    public ActivityAddedEvent Accept() => new(Id, Activity);
}

public record ActivityAddedEvent(Guid Id, TimesheetActivity Activity, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ActivityAddedEvent>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Replaces OldActivity's details with NewActivity's. Accept gives the event with the same id.
/// </summary>
public record EditActivityCommand(Guid Id, TimesheetActivity OldActivity, TimesheetActivity NewActivity) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<EditActivityCommand>.Create(this, orgCode, username, stationName);

    public ActivityEditedEvent Accept() => new(Id, OldActivity, NewActivity);
}

public record ActivityEditedEvent(Guid Id, TimesheetActivity OldActivity, TimesheetActivity NewActivity, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ActivityEditedEvent>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Deletes a timesheet activity. Accept gives the event with the same id.
/// </summary>
public record DeleteActivityCommand(Guid Id, TimesheetActivity Activity) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeleteActivityCommand>.Create(this, orgCode, username, stationName);

    public ActivityDeletedEvent Accept() => new(Id, Activity);
}

public record ActivityDeletedEvent(Guid Id, TimesheetActivity Activity, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ActivityDeletedEvent>.Create(this, orgCode, username, stationName);
}
