using Talredex.EventSource;

namespace Talredex;

/// <summary>
/// All the messages that are used for Device Projector.
/// Always record types.
/// </summary>
public record DeviceHeartBeatEvent(Guid MessageGuid, Guid DeviceId, DateTimeOffset MachineTime,
    DateTimeOffset ServerSyncTime, string IpAddress) : IEvent {
    /// <summary>
    /// The heartbeat event is keyed by its device, so all of one device's events share an
    /// aggregate.
    /// </summary>
    public Guid GetAggregateId() => DeviceId;
}
