namespace Yummy.List;

using System;

using Yummy.Types;

/// <summary>
/// Adds a farm location; the server gives it its id.
/// </summary>
public record CreateLocationCommand(Guid Id, string LocationName, string? Timezone, string? Region, string? State, string? OrgCode, string? CostCentreCode) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<CreateLocationCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Replaces the details of location LocationId.
/// </summary>
public record UpdateLocationCommand(Guid Id, int LocationId, string LocationName, string? Timezone, string? State, string? OrgCode, string? Region, string? CostCentreCode) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<UpdateLocationCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Archives location LocationId; Accept gives the event with the same id.
/// </summary>
public record ArchiveLocationCommand(Guid Id, int LocationId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ArchiveLocationCommand>.Create(this, orgCode, username, stationName);

    public LocationArchivedEvent Accept() => new(Id, LocationId);
}

public record LocationArchivedEvent(Guid Id, int LocationId, int EventStream = 5) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<LocationArchivedEvent>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Brings archived location LocationId back; Accept gives the event with the same id.
/// </summary>
public record ExhumeLocationCommand(Guid Id, int LocationId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ExhumeLocationCommand>.Create(this, orgCode, username, stationName);

    public LocationExhumedEvent Accept() => new(Id, LocationId);
}

public record LocationExhumedEvent(Guid Id, int LocationId, int EventStream = 5) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<LocationExhumedEvent>.Create(this, orgCode, username, stationName);
}
