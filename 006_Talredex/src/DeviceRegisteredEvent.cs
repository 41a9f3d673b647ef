/*
 * Event recording a device registration, keyed by its device id.
 */
namespace Talredex;

public record DeviceRegisteredEvent
(
    Guid MessageGuid,
    Guid DeviceId,
    string DeviceName,
    string AppName,
    string AppVersion,
    string HardwarePlatform,
    string Username,
    string LocationName,
    string IpAddress
) : IEvent
{
    /// <summary>
    /// Returns DeviceId as the aggregate id.
    /// </summary>
    public Guid GetAggregateId() => DeviceId;
}
