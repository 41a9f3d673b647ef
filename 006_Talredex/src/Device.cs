/*
 * Device identity and app details, with a replaceable IP address.
 */
namespace Talredex;

public record Device
(
    Guid DeviceId,
    string DeviceName,
    string Username,
    string AppName,
    string AppVersion,
    string HardwarePlatform,
    string IpAddress
)
{
    public const string LocationUnknown = "unknown";
    /// <summary>
    /// Private setter makes SetIpAddress the only way to change the address.
    /// </summary>
    public string IpAddress { get; private set; } = IpAddress;

    public void SetIpAddress(string ipAddress)
    {
        IpAddress = ipAddress;
    }

    /// <summary>
    /// Copies the command body but leaves IpAddress null until SetIpAddress is called.
    /// </summary>
    public static Device From(IPostcard<RegisterDevice> card) =>
        new
        (
            card.Body.DeviceId,
            card.Body.DeviceName,
            card.Body.Username,
            card.Body.AppName,
            card.Body.AppVersion,
            card.Body.HardwarePlatform,
            null!
        );
}
