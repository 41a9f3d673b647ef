/*
 * Models the projected state of one device: identity, app details, sync times, current location
 * and a history of GPS positions. A DeviceState is built either by the projector from a
 * registration event or by From from a registration command. After that it changes only through
 * its Apply methods, which check the device id, update fields and pass the card to
 * Positions.ApplyVersion.
 */
using Talredex.EventSource;
using System.Collections.Generic;

namespace Talredex;

public struct GpsCoords {
    public GpsCoords(double longitude, double latitude) {
        Longitude = longitude;
        Latitude = latitude;
    }

    public double Longitude { get; }
    public double Latitude { get; }

    /// <summary>
    /// Longitude comes first, so longitude 10.5 and latitude 59.9 print as "(10.5, 59.9)".
    /// </summary>
    public override string ToString() => $"({Longitude}, {Latitude})";
}

public record PositionRecord(
    DateTimeOffset Timestamp,
    GpsCoords Position);

public class DeviceState : IDomainModel {
    public const string LocationUnknown = "unknown";

    public DeviceState(
        AggregateVersion positions,
        Guid deviceId,
        string deviceName,
        string iPAddress,
        string username,
        string appName,
        string appVersion,
        string? hardwarePlatform,

        DateTimeOffset machineSyncTime,
        DateTimeOffset serverSyncTime,

        string? currentLocation,
        List<PositionRecord>? pathHistory) {
        Positions = positions;
        DeviceId = deviceId;
        DeviceName = deviceName;
        IpAddress = iPAddress;
        Username = username;
        AppName = appName;
        AppVersion = appVersion;

        HardwarePlatform = hardwarePlatform;
        MachineSyncTime = machineSyncTime;
        CurrentLocation = currentLocation;
        ServerSyncTime = serverSyncTime;

        // A list passed in is kept by reference, not copied, so a replacing state shares it with
        // the state it replaced.
        PathHistory = pathHistory ?? new List<PositionRecord>();
    }

    public AggregateVersion Positions { get; private set; }

    public Guid DeviceId { get; }
    public string DeviceName { get; private set; }
    public string IpAddress { get; private set; }
    public string Username { get; private set; }
    public string AppName { get; private set; }
    public string AppVersion { get; private set; }
    public string? HardwarePlatform { get; private set; }
    public DateTimeOffset MachineSyncTime { get; private set; }
    public DateTimeOffset ServerSyncTime { get; private set; }
    public string? CurrentLocation { get; private set; }

    public List<PositionRecord> PathHistory { get; }

    public string GetAggregateType() => "device";

    public void Apply(IPostcard<DeviceTrackedEvent> card) {
        // A card for another device throws before any field changes, so the state is left as it
        // was.
        var domainEvent = card.Body;
        // Mutate state with inner event.
        if (domainEvent.DeviceId != this.DeviceId)
            throw new Exception("DeviceId does not match");
        var position = new PositionRecord(domainEvent.Timestamp, domainEvent.Position);

        this.PathHistory.Add(position);
        // An event without a location name keeps the previous location.
        this.CurrentLocation = domainEvent.LocationName ?? this.CurrentLocation;
        Positions.ApplyVersion(card);
    }

    public void Apply(IPostcard<DeviceHeartBeatEvent> card) {
        var domainEvent = card.Body;
        // Mutate state with inner event.
        if (domainEvent.DeviceId != this.DeviceId)
            throw new Exception("DeviceId does not match");

        // Machine sync time comes from the postcard's creation time, not from the event's own
        // MachineTime.
        MachineSyncTime = card.CreatedAt;
        ServerSyncTime = domainEvent.ServerSyncTime;
        Positions.ApplyVersion(card);
    }

    /// <summary>
    /// Unlike the projector's registration handler, this starts with an empty version and leaves a
    /// null location as null instead of substituting LocationUnknown.
    /// </summary>
    public static DeviceState From(IPostcard<RegisterDevice> card) {
        var regDevCmd = card.Body;

        return new DeviceState(
            AggregateVersion.Empty(),
            regDevCmd.DeviceId,

            regDevCmd.DeviceName,
            regDevCmd.IpAddress,
            regDevCmd.Username,
            regDevCmd.AppName,
            regDevCmd.AppVersion,
            regDevCmd.HardwarePlatform,

            card.CreatedAt,
            DateTimeOffset.Now,

            regDevCmd.LocationName,
            null
        );
    }
}
