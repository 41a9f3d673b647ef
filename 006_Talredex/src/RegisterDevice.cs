/*
 * Device registration command that Accept converts into a matching event.
 */
namespace Talredex;

public record RegisterDevice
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
) : IDeviceCommand
{
    /// <summary>
    /// Only SetIpAddress can change this after construction.
    /// </summary>
    public string IpAddress { get; private set; } = IpAddress;
    public void SetIpAddress(string ip) => IpAddress = ip;

    /// <summary>
    /// Reads IpAddress at call time, so call SetIpAddress first to include a replaced address.
    /// </summary>
    public DeviceRegisteredEvent Accept() =>
        new
        (
            MessageGuid,
            DeviceId,
            DeviceName,
            AppName,
            AppVersion,
            HardwarePlatform,
            Username,
            LocationName,
            IpAddress
        );
}
