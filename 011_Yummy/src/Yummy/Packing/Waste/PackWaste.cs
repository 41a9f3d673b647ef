/*
 * Models a single pack waste weighing, recording who weighed it, where, when, the container count
 * and the weights, plus an event that carries it for publishing. The waste object is filled once
 * through its constructor and is read-only afterwards. The event holds it and wraps itself in an
 * envelope with organisation, user and station details.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing.Waste;

public class PackWaste
{
    public PackWaste(int? packWasteId, Guid packWasteGuid, int employeeId, DateTime weighedAt, string stationName, int containerCount, float netWeight, float emptyWeight, string divisionCode, int locationId)
    {
        this.PackWasteGuid = packWasteGuid;
        this.PackWasteId = packWasteId;
        this.EmployeeId = employeeId;
        this.WeighedAt = weighedAt;
        this.StationName = stationName;
        this.ContainerCount = containerCount;
        this.NetWeight = netWeight;
        this.EmptyWeight = emptyWeight;
        this.DivisionCode = divisionCode;
        this.LocationId = locationId;
    }

    public Guid PackWasteGuid { get; private set; }

    /// <summary>
    /// The Guid is always supplied while this id is nullable, so a waste record can exist with only
    /// its Guid.
    /// </summary>
    public int? PackWasteId { get; private set; }
    public int EmployeeId { get; private set; }
    public DateTime WeighedAt { get; private set; }
    public string StationName { get; private set; }
    public int ContainerCount { get; private set; }
    public float NetWeight { get; private set; }
    public float EmptyWeight { get; private set; }
    public string DivisionCode { get; private set; }
    public int LocationId { get; private set; }
}

public class PackWasteWeighedEvent : IYummyEvent, IMessage
{
    public Guid Id { get; private set; }
    public PackWaste PackWaste { get; private set; }
    /// <summary>
    /// Every instance reports stream 50, the same stream PackTraysScannedEvent uses.
    /// </summary>
    public int EventStream { get; private set; }

    public PackWasteWeighedEvent(Guid id, PackWaste packWaste, int eventStream = 50)
    {
        this.Id = id;
        this.PackWaste = packWaste;
        this.EventStream = 50;
    }

    /// <summary>
    /// Envelope.Create receives this event plus the caller's organisation code, username and
    /// station name.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        var envelope = Envelope<PackWasteWeighedEvent>.Create(this, orgCode, username, stationName);
        return envelope;
    }
}
