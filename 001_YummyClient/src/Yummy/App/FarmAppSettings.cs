/*
 * Carries the context a farm app runs with: the organisation, the Yummy and farm users, the
 * station name, the output and app-data folders, the current version, the local config, the
 * logger, the settings query and the app info service. Every value is supplied once through the
 * constructor and is then exposed read-only.
 */
using Talredex;
using Talredex.Client;
using Yummy.Central;
using Yummy.Logging;

namespace Yummy.App;

/// <summary>
/// Settings for a farm app.
/// </summary>
public class FarmAppSettings
{
    private readonly Organisation org;
    private readonly OrgUser farmUser;
    private readonly YummyUser yummyUser;
    private readonly string stationName;
    private readonly SemVersion currentVersion;
    private readonly IAppConfig localConfig;
    private readonly ILoggerFacade logger;
    private readonly IAppSettingsQuery appSettingsQuery;
    private readonly ClientAppInfoService appInfo;

    public const int OrgRangeLimit = 10000;
    public const int UserClaimLimit = 100;

    /// <summary>
    /// Arguments are stored as given, with no validation or null checks. The order puts yummyUser
    /// before farmUser and places outputFolder and appDataFolder among the other arguments, so
    /// positional callers must follow it exactly.
    /// </summary>
    public FarmAppSettings(Organisation org, YummyUser yummyUser, OrgUser farmUser,
        string stationName, string outputFolder, SemVersion currentVersion, IAppConfig localConfig,
        string appDataFolder, ILoggerFacade logger, IAppSettingsQuery appSettingsQuery, ClientAppInfoService appInfo)
    {
        this.org = org;
        this.yummyUser = yummyUser;
        this.farmUser = farmUser;
        this.stationName = stationName;
        this.OutputFolder = outputFolder;
        this.currentVersion = currentVersion;
        this.localConfig = localConfig;
        this.AppDataFolder = appDataFolder;
        this.logger = logger;
        this.appSettingsQuery = appSettingsQuery;
        this.appInfo = appInfo;
    }

    public Organisation Org => org;
    public YummyUser YummyUser => yummyUser;
    public OrgUser FarmUser => farmUser;
    public string StationName => stationName;
    /// <summary>
    /// The two folder properties have private setters and are assigned only in the constructor, so
    /// after construction they stay as fixed as the readonly fields.
    /// </summary>
    public string OutputFolder { get; private set; }
    public string AppDataFolder { get; private set; }
    public SemVersion CurrentVersion => currentVersion;
    public IAppConfig LocalConfig => localConfig;
    public ILoggerFacade Logger => logger;
    public IAppSettingsQuery AppSettingsQuery => appSettingsQuery;
    public ClientAppInfoService AppInfo => appInfo;
}
