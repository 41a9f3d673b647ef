/*
 * Describes the known application settings as lists of key metadata, grouped by domain, and
 * defines the events raised when settings are saved. Each settings class has a static SettingInfos
 * list, and GlobalAppSettings.GetAllKnownSettings joins the global, server and client lists.
 * ClientAppLocalSettings reads its values from a SettingTool and checks them before it builds an
 * instance. It can also write them back as a key/value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talredex.App;

/// <summary>
/// Metadata for one setting: its lookup key, its owning domain and an optional default. The
/// remaining flags are false when omitted.
/// </summary>
public record AppSettingInfo(
    string Key,
    ApplicationDomain Domain,
    object? DefaultValue = null,
    bool HistoryEnabled = false,
    bool IsPrefix = false, //behaves like a prefix to all other settings. can also have defaults
    bool IsDeviceTargeted = false
    );


public record SettingsSavedEvent(
    Guid MessageGuid,
    IEnumerable<(string, string)> Settings,
    DateTime EffectiveDate
    ) : IEvent
{
    /// <summary>
    /// Returns a fresh Guid on every call, so two calls on the same event never give the same id.
    /// </summary>
    public Guid GetAggregateId()
    {
        return Guid.NewGuid();
    }
}

/// <summary>
/// Carries the same settings pairs as SettingsSavedEvent but has no effective date, and it also
/// implements IStayLocal.
/// </summary>
public record LocalSettingsSavedEvent(
    Guid MessageGuid,
    IEnumerable<(string, string)> Settings
    ) : IEvent, IStayLocal
{
    public Guid GetAggregateId()
    {
        // Like SettingsSavedEvent, this creates a new Guid each time it is called.
        return Guid.NewGuid();
    }
}


public class GlobalAppSettings
{
    public decimal FullTimeHoursPerWeek { get; private set; }
    public decimal HourlyRateBase { get; private set; }

    /// <summary>
    /// The defaults are decimal literals, 38 and 21.38. Only HourlyRateBase has HistoryEnabled set.
    /// </summary>
    public static List<AppSettingInfo> SettingInfos = new List<AppSettingInfo> {
        //global
        new AppSettingInfo("FullTimeHoursPerWeek", ApplicationDomain.Global, 38m),
        new AppSettingInfo("HourlyRateBase", ApplicationDomain.Global, 21.38m, HistoryEnabled: true),
    };

    public static IEnumerable<AppSettingInfo> GetAllKnownSettings()
    {
        IEnumerable<AppSettingInfo> theSettings = SettingInfos;
        // Concat is deferred, so the sequence is read from the lists when it is enumerated. The
        // order is global, then server, then client.
        theSettings = theSettings.Concat(ServerAppSettings.SettingInfos);
        theSettings = theSettings.Concat(ClientAppSettings.SettingInfos);

        return theSettings;
    }
}


public record ServerAppSettings(
    string? ServiceAlertEmail
    )
{
    public static List<AppSettingInfo> SettingInfos = new List<AppSettingInfo> {
         new AppSettingInfo("ServiceAlertEmail", ApplicationDomain.Server),
    };
}


public record ClientAppSettings(
    bool EnableTelemetry,
    bool EnableGps
    )
{
    /// <summary>
    /// Client entries have no default and are flagged as device targeted.
    /// </summary>
    public static List<AppSettingInfo> SettingInfos = new List<AppSettingInfo> {
        new AppSettingInfo("EnableTelemetry", ApplicationDomain.Client, null, IsDeviceTargeted: true),
        new AppSettingInfo("EnableGps", ApplicationDomain.Client, null, IsDeviceTargeted: true),
    };
}

public record ClientAppLocalSettings(
    Guid DeviceId,
    string DeviceName,
    string Username,
    string CurrentOrgCode,
    string CurrentLocation
    )
{
    /// <summary>
    /// Checks the five keys in a fixed order and returns only the first failure. DeviceId must come
    /// back as a Guid from GetGuid, while the other keys need only a non-null value.
    /// </summary>
    public static Result Validate(SettingTool s)
    {
        if (!s.GetGuid("DeviceId").HasValue) return Result.Fail("missing deviceId");
        if (s.Get("DeviceName") == null) return Result.Fail("missing device name");
        if (s.Get("Username") == null) return Result.Fail("missing username");
        if (s.Get("CurrentOrgCode") == null) return Result.Fail("missing orgcode");
        if (s.Get("CurrentLocation") == null) return Result.Fail("missing location");

        return Result.Succeed("ok");
    }

    public static Result<ClientAppLocalSettings> Create(SettingTool s)
    {
        var validatemessage = Validate(s);
        if (!validatemessage.Success) return Result.Fail<ClientAppLocalSettings>(validatemessage.Message);

        // The null-forgiving operators rely on Validate having just confirmed that each value is
        // present.
        var result = new ClientAppLocalSettings(
                    s.GetGuid("DeviceId")!.Value,
                    s.Get("DeviceName")!,
                    s.Get("Username")!,
                    s.Get("CurrentOrgCode")!,
                    s.Get("CurrentLocation")!
                );

        return Result.Succeed(result, "ok");
    }

    /// <summary>
    /// The keys match those that Create reads, so the output uses the same names. DeviceId is
    /// written in Guid.ToString's default hyphenated format.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        return new Dictionary<string, string> {
                    {"DeviceId",DeviceId.ToString()},
                    {"DeviceName",DeviceName},
                    {"Username",Username},
                    {"CurrentOrgCode",CurrentOrgCode},
                    {"CurrentLocation",CurrentLocation},
                };
    }
}
