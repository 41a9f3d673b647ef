/*
 * Runs client startup in four stages: it reads the device identity from the local setting store,
 * fetches the current user from the server, loads the org and location settings into a
 * ClientAppInfoService, and then registers the device with the server. StartupTheApp runs the
 * first three stages in one call and reports each failure through the subjects. The numbered
 * methods run one stage each, return Results, and throw when called out of order. The stages share
 * state through the deviceCoreInfo, user, device, appInfo and initialised fields. Only
 * RegisterClientDevice sets initialised, and GetAppInfoService depends on that flag.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Talredex.App;
using Talredex.Client.Auth;
using Talredex.Security;

namespace Talredex.Client;

public class ClientAppStartup
{
    private readonly ILocalSettingStore store;
    private readonly IUserTokenService tokenService;
    private readonly ApiClient apiClient;
    private readonly UserWebQuery userQuery;
    private readonly string appName;
    private readonly string appVersion;
    private readonly string hardwarePlatform;
    private bool initialised = false;
    private DeviceCoreInfo? deviceCoreInfo;
    private WappUser? user;
    private Device? device;
    private ClientAppInfoService? appInfo;


    public ClientAppStartup(ILocalSettingStore store, IUserTokenService tokenService, ApiClient apiClient, UserWebQuery userQuery, string appName, string appVersion, string hardwarePlatform)
    {
        this.appName = appName;
        this.appVersion = appVersion;
        this.hardwarePlatform = hardwarePlatform;
        this.store = store;
        this.tokenService = tokenService;
        this.apiClient = apiClient;
        this.userQuery = userQuery;
    }


    /// <summary>
    /// Each subject carries one kind of startup outcome, so the UI can subscribe separately to
    /// general messages, missing authentication or connectivity, a missing device name, and missing
    /// settings.
    /// </summary>
    private Subject<string> messageSubject = new Subject<string>();
    public IObservable<string> Message => messageSubject.AsObservable();

    private Subject<string> authOrInternetRequiredSubject = new Subject<string>();
    public IObservable<string> AuthOrInternetRequired => authOrInternetRequiredSubject.AsObservable();

    private Subject<string> deviceNameRequiredSubject = new Subject<string>();
    public IObservable<string> DeviceNameRequired => deviceNameRequiredSubject.AsObservable();


    private Subject<string> settingsRequiredSubject = new Subject<string>();
    public IObservable<string> SettingsRequired => settingsRequiredSubject.AsObservable();


    /// <summary>
    /// complete recommend start up
    /// call this once at app start then get the outcome from the observables
    /// </summary>
    public async Task<bool> StartupTheApp()
    {
        // The flag is reset so that GetAppInfoService refuses to return anything until
        // RegisterClientDevice succeeds again after this run.
        initialised = false;

        //read device info
        DeviceCoreInfo d = GetDeviceCoreInfo();
        // Both a store failure (null) and a blank name stop startup here; the device-name event
        // lets the caller supply a name, for example through InitializeDevice.
        if (d == null || string.IsNullOrWhiteSpace(d.DeviceName))
        {
            messageSubject.OnNext("Failed to get device");
            deviceNameRequiredSubject.OnNext("Device name required");
            return false;
        }


        var ucr = await userQuery.GetCurrent();
        if (!ucr.Success)
        {
            messageSubject.OnNext($"Failed to get user info: {ucr.Message}");
            // The server's failure message is passed on unchanged, so subscribers can tell an
            // authentication problem from a connection problem.
            authOrInternetRequiredSubject.OnNext(ucr.Message);
            return false;
        }

        user = ucr.Value;
        // GetDevice returns non-null here, because the check above means deviceCoreInfo has
        // already been cached by GetDeviceCoreInfo.
        device = GetDevice(user.Username);

        var asr = store.GetClientAppLocalSettings();
        // Missing or invalid org and location settings are reported through SettingsRequired;
        // ChooseSettings is the method that writes them.
        if (asr.FailedOrNull)
        {
            messageSubject.OnNext($"Required settings not found");
            settingsRequiredSubject.OnNext("Org and location required");
            return false;
        }
        var allsettings = asr.Value!;
        // The app info is built here, but initialised stays false, so GetAppInfoService still
        // throws until RegisterClientDevice runs.
        appInfo = new ClientAppInfoService(user, device, allsettings.CurrentOrgCode, allsettings.CurrentLocation);

        messageSubject.OnNext("Did it");
        return true;
    }

    /// <summary>
    /// 1. device
    /// Populates the device service.
    /// </summary>
    public async Task<Result<DeviceCoreInfo>> Startup1TheDevice()
    {
        // A successful call also caches deviceCoreInfo, and that cache is what Startup2TheUser
        // checks.
        DeviceCoreInfo d = GetDeviceCoreInfo();
        if (d == null || string.IsNullOrWhiteSpace(d.DeviceName))
        {
            return Result.Fail<DeviceCoreInfo>("Device not initialized. Run InitializeDevice.");
        }
        return Result.Succeed(d, "ok");
    }

    /// <summary>
    /// 2. user - must come after device
    /// Populates the user service
    /// </summary>
    /// <exception cref="Exception"></exception>
    public async Task<Result<WappUser>> Startup2TheUser()
    {
        // deviceCoreInfo is only filled by GetDeviceCoreInfo, InitializeDevice or RenameDevice, so
        // one of these must run before this step.
        if (this.deviceCoreInfo == null)
        {
            throw new Exception("step 1 first");
        }

        var  ucr = await userQuery.GetCurrent();

        if (!ucr.Success)
        {
            // The failed query result is returned as-is, so its message reaches the caller.
            return ucr;
        }


        user = ucr.Value;

        // The device combines the cached id and name with the signed-in username and the app name,
        // version and platform given to the constructor.
        device = GetDevice(user.Username);
        return Result.Succeed(user,"ok");
    }

    /// <summary>
    /// 3. - settings - must come after user
    /// Populates the app info service
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<Result<ClientAppInfoService>> Startup3TheSettings()
    {
        // Calling the steps out of order is treated as a programming error and throws, while a
        // missing setting is returned as a failed Result.
        if (user == null)
        {
            throw new InvalidOperationException("step 2 before step 3");
        }
        if (device == null)
        {
            throw new InvalidOperationException("step 2 before step 3");
        }



        var str = store.GetClientAppLocalSettings();
        if (str.FailedOrNull)
        {
            return Result.Fail<ClientAppInfoService>(str.Message);
        }

        var settings = str.Value!;
        // The organisation code and location come only from the local settings file, not from the
        // server.
        appInfo = new ClientAppInfoService(user, device, settings.CurrentOrgCode, settings.CurrentLocation);

        return Result.Succeed<ClientAppInfoService>(appInfo, "ok");
    }

    /// <summary>
    /// 4. - register device on server
    /// Populates the app info service
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<Result<ClientAppInfoService>> RegisterClientDevice()
    {
        if (user == null)
        {
            throw new InvalidOperationException("user object is not set");
        }
        if (device == null)
        {
            throw new InvalidOperationException("device is not set");
        }
        if (appInfo == null)
        {
            throw new InvalidOperationException("appInfo is not set");
        }
        var d = device!;
        // Each registration gets a new command id, and the location is taken from the app info
        // rather than from the device.
        var cmd = new RegisterDevice(Guid.NewGuid(), d.DeviceId, d.DeviceName, d.AppName, d.AppVersion, d.HardwarePlatform, d.Username, appInfo.CurrentLocation, d.IpAddress);
        // The command is posted with the organisation code and the device id from the current
        // settings.
        var cr = await Commander.PostStatic(cmd, apiClient, appInfo.CurrentOrgCode, d.DeviceId);
        if (!cr.Success)
        {
            return Result.Fail<ClientAppInfoService>(cr.Message);
        }
        // This is the only place where initialised becomes true, which is why GetAppInfoService
        // needs this step to succeed first.
        initialised = true;
        return Result.Succeed<ClientAppInfoService>(appInfo, "ok");
    }

    /// <summary>
    /// Refers to startup steps 1, 2, 3, 4
    /// Populates the app info service
    /// The app does not need connection to be ok as long as the tokens are present
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public ClientAppInfoService GetAppInfoService()
    {
        //if it's not present we have a programmatic problem - not a start problem
        if (!initialised)
        {
            throw new InvalidOperationException("app must be initialised before creating app info service");
        }
        if (appInfo == null)
        {
            throw new InvalidOperationException("you must app info service");
        }
        return appInfo;
    }

    /// <summary>
    /// Returns the cached device identity, reading it from the store only on the first successful
    /// call.
    /// </summary>
    public DeviceCoreInfo? GetDeviceCoreInfo()
    {
        if (deviceCoreInfo == null)
        {
            var ri = store.GetDeviceInfo();
            if (!ri.Success)
            {
                // A failed read is not cached, so the next call asks the store again.
                return null;
            }
            deviceCoreInfo = ri.Value!;

        }

        return deviceCoreInfo;

    }

    /// <summary>
    /// Returns null until the device identity is cached; the final constructor argument is always
    /// passed as null.
    /// </summary>
    private Device? GetDevice(string username)
    {
        if (deviceCoreInfo == null)
        {
            return null;
        }
        var d = deviceCoreInfo!;
        return new Device(d.DeviceId, d.DeviceName, username, appName, appVersion, hardwarePlatform, null);

    }


    public async Task<IResult> RenameDevice(string deviceName)
    {
        // Renaming needs the cached identity, because it keeps the existing device id.
        if (deviceCoreInfo == null)
        {
            throw new Exception("you can't rename something you haven't first met");
        }
        // The existing device id is kept and only the name is replaced.
        deviceCoreInfo = new DeviceCoreInfo(deviceCoreInfo.DeviceId, deviceName);
        // Only the stored id and name change; the device and appInfo objects built earlier keep
        // the old name until step 2 runs again.
        return await store.WriteAsync(deviceCoreInfo);
    }

    /// <summary>
    /// if missing set it
    /// </summary>
    public async Task<IResult> InitializeDevice(string deviceName)
    {
        DeviceCoreInfo? d = GetDeviceCoreInfo();
        if (d == null)
        {
            deviceCoreInfo = new DeviceCoreInfo(Guid.NewGuid(), deviceName);
            return await store.WriteAsync(deviceCoreInfo);
        }
        if (d.DeviceName != deviceName)
        {
            deviceCoreInfo = new DeviceCoreInfo(d.DeviceId, deviceName);
            return await store.WriteAsync(deviceCoreInfo);
        }
        return Result.Succeed("ok");
    }

    public async Task<IResult> ChooseSettings(string orgCode, string locationName)
    {
        if (deviceCoreInfo == null)
        {
            throw new Exception("step 1 first");
        }
        if (user == null)
        {
            throw new Exception("step 2 before doing settings");
        }
        if (device == null)
        {
            throw new Exception("step 2 before doing settings");
        }

        // The device id, name and username are stored next to the chosen org and location, and
        // these settings are later read back by step 3.
        var all = new ClientAppLocalSettings(device.DeviceId, device.DeviceName, device.Username, orgCode, locationName);

        return await store.WriteAsync(all);
    }



}
