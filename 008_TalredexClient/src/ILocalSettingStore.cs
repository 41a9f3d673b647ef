/*
 * Reads device and client app settings synchronously as results, and writes each one back
 * asynchronously.
 */
using Talredex.App;

namespace Talredex.Client;

public interface ILocalSettingStore
{
    Result<DeviceCoreInfo> GetDeviceInfo();
    Result<ClientAppLocalSettings> GetClientAppLocalSettings();

    Task<IResult> WriteAsync(DeviceCoreInfo settings);
    Task<IResult> WriteAsync(ClientAppLocalSettings settings);
}
