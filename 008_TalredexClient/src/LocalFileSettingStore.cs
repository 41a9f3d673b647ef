/*
 * Maps device identity, app settings and tokens onto string keys in one flat dictionary saved by
 * LocalFileStore. Every write reads the whole dictionary, changes only its own keys and writes
 * everything back, so the other entries survive. Keys come from nameof of the property names, so
 * DeviceCoreInfo and ClientAppLocalSettings share the DeviceId and DeviceName entries.
 */
using Talredex.App;
using Talredex.Client.Auth;

namespace Talredex.Client;

public class LocalFileSettingStore : ILocalSettingStore, ILocalTokenStore
{
    private readonly LocalFileStore store;

    public LocalFileSettingStore(LocalFileStore store)
    {
        this.store = store;
    }

    /// <summary>
    /// check if there are the basics
    /// </summary>
    public Result IsValid()
    {
        var all = store.Read();
        // An empty dictionary, which is also what a missing or unreadable file produces, fails
        // before validation is attempted.
        if (all.Count == 0)
        {
            return Result.Fail("no settings found");
        }
        var s = new SettingTool(all);
        return ClientAppLocalSettings.Validate(s);
    }

    public Result<DeviceCoreInfo> GetDeviceInfo()
    {
        var all = store.Read();
        var s = new SettingTool(all);
        var devIdnr = s.GetGuid(nameof(DeviceCoreInfo.DeviceId));
        var devNamestr = s.Get(nameof(DeviceCoreInfo.DeviceName));
        // Both values must be present, and the id must also parse as a Guid; otherwise the device
        // counts as missing.
        if (!devIdnr.HasValue || string.IsNullOrEmpty(devNamestr))
        {
            return Result.Fail<DeviceCoreInfo>("missing device info");
        }

        return Result.Succeed(new DeviceCoreInfo(devIdnr.Value, devNamestr), "ok");
    }

    public Result<ClientAppLocalSettings> GetClientAppLocalSettings()
    {
        var all = store.Read();
        var s = new SettingTool(all);
        return ClientAppLocalSettings.Create(s);
    }



    public Task<IResult> WriteAsync(DeviceCoreInfo? s)
    {
        var all = store.Read();
        // These keys are the same ones ClientAppLocalSettings reads, so a rename also changes the
        // device name seen in the app settings.
        all[nameof(DeviceCoreInfo.DeviceId)] = s.DeviceId.ToString();
        all[nameof(DeviceCoreInfo.DeviceName)] = s.DeviceName;
        return store.Write(all);
    }

    public Task<IResult> WriteAsync(ClientAppLocalSettings? s)
    {
        var all = store.Read();
        all[nameof(ClientAppLocalSettings.DeviceId)] = s.DeviceId.ToString();
        all[nameof(ClientAppLocalSettings.DeviceName)] = s.DeviceName;
        all[nameof(ClientAppLocalSettings.Username)] = s.Username;
        all[nameof(ClientAppLocalSettings.CurrentOrgCode)] = s.CurrentOrgCode;
        all[nameof(ClientAppLocalSettings.CurrentLocation)] = s.CurrentLocation;
        return store.Write(all);
    }


    public async Task SaveTokenAsync(ClientTokenInfo ti, CancellationToken cancellationToken = default)
    {
        var all = store.Read();
        all[nameof(ClientTokenInfo.AccessToken)] = ti.AccessToken;
        all[nameof(ClientTokenInfo.RefreshToken)] = ti.RefreshToken;
        all[nameof(ClientTokenInfo.ExpiresAt)] = ti.ExpiresAt.ToString();
        await store.Write(all);
    }

    public async Task<ClientTokenInfo?> GetTokenAsync(CancellationToken cancellationToken = default)
    {
        var all = store.Read();
        // A missing or incomplete token entry gives null instead of a failure.
        Result<ClientTokenInfo> str = ClientTokenInfo.Create(new SettingTool(all));
        if (str.Success)
        {
            return str.Value;
        }
        return null;
    }

    public Task RemoveTokenAsync(CancellationToken cancellationToken = default)
    {
        var all = store.Read();
        // Only the three token keys are removed, and the device and settings entries stay in the
        // file.
        all.Remove(nameof(ClientTokenInfo.AccessToken));
        all.Remove(nameof(ClientTokenInfo.RefreshToken));
        all.Remove(nameof(ClientTokenInfo.ExpiresAt));
        return store.Write(all);

    }
}
