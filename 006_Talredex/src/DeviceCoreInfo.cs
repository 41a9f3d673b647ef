/*
 * Pairs a device id and name, and expands them into a full Device.
 */
namespace Talredex;

public record DeviceCoreInfo
(
    Guid DeviceId,
    string DeviceName
)
{
    /// <summary>
    /// Casts AppVersion to string explicitly; IpAddress starts null.
    /// </summary>
    public Device CreateDevice
    (
        string Username,
        string AppName,
        SemVersion AppVersion,
        string HardwarePlatform
    ) =>
        new
        (
            DeviceId,
            DeviceName,
            Username,
            AppName,
            (string)AppVersion,
            HardwarePlatform,
            null!
        );
}
