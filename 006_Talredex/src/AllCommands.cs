/*
 * Device commands carry a message id, device id, time and an IP address that can be replaced, and
 * Accept copies their fields into a matching event. The events declared here report the device id
 * as their aggregate id.
 */
namespace Talredex;

public record FixDeviceLocation(
    Guid MessageGuid,
    Guid DeviceId,
    DateTimeOffset Timestamp,
    int LocationId,
    string LocationName,
    string IpAddress
) : IDeviceCommand
{
    /// <summary>
    /// Redeclaring the positional IpAddress with a private setter lets SetIpAddress replace it
    /// after construction, and Accept copies whatever value it holds when called.
    /// </summary>
    public string IpAddress { get; private set; } = IpAddress;

    public void SetIpAddress(string ip) => IpAddress = ip;
    
    public DeviceLocationFixedEvent Accept() =>
        new(MessageGuid, DeviceId, Timestamp, LocationId, LocationName, IpAddress);
}

public record TrackDeviceCommand(
    Guid MessageGuid,
    Guid DeviceId,
    GpsCoords Position,
    DateTimeOffset Timestamp,
    string LocationName,
    string IpAddress
) : IDeviceCommand
{
   public string IpAddress { get; private set; } = IpAddress;

   public void SetIpAddress(string ip) => IpAddress = ip;
   public DeviceTrackedEvent Accept() =>
        new(MessageGuid, DeviceId, Position, Timestamp, LocationName, IpAddress );
}

public record SendHeartBeatCommand(Guid MessageGuid,
    Guid DeviceId,
    DateTimeOffset MachineTime,
    string IpAddress) : IDeviceCommand
{
    public string IpAddress { get; private set; } = IpAddress;

    public  void SetIpAddress(string ip) => IpAddress = ip;
    
    /// <summary>
    /// Server time comes from the caller, so the event holds both the device clock and the
    /// receiving clock.
    /// </summary>
    public DeviceHeartBeatEvent Accept(DateTimeOffset serverTime) =>
        new(MessageGuid, DeviceId, MachineTime, serverTime, IpAddress);
}

public record DeviceLocationFixedEvent(
    Guid MessageGuid,
   Guid DeviceId,
   DateTimeOffset Timestamp,
   int LocationId,
   string LocationName,
   string IpAddress
) : IEvent
{
    public Guid GetAggregateId() => DeviceId; 
}

public record DeviceTrackedEvent(
    Guid MessageGuid,
    Guid DeviceId,
    GpsCoords Position,
    DateTimeOffset Timestamp,
    string LocationName,
    string IpAddress
) : IEvent
{
    public Guid GetAggregateId() => DeviceId;
}
