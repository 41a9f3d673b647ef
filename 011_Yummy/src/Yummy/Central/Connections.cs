using Talredex;

namespace Yummy.Central;

/// <summary>
/// The service addresses and connection strings of one organisation, keyed by ConnectionKeys.
/// The built-in sets come from AppUrls for each run mode; the server can send its own.
/// </summary>
public class Connections
{
	private readonly Dictionary<string, string> dic;

	public Connections(Dictionary<string, string> dic)
	{
		this.dic = dic is null ? new Dictionary<string, string>() : new Dictionary<string, string>(dic);
	}

	public string? Get(string key) => dic.TryGetValue(key, out var value) ? value : null;

	public Dictionary<string, string> ToDic() => new Dictionary<string, string>(dic);

	public string? AuthServer => Get(ConnectionKeys.AuthServer);
	public string? ApiRoot => Get(ConnectionKeys.ApiRoot);
	public string? ApiToken => Get(ConnectionKeys.ApiToken);
	public string? ApiCentral => Get(ConnectionKeys.ApiCentral);
	public string? ApiFarm => Get(ConnectionKeys.ApiFarm);
	public string? FieldBusSender => Get(ConnectionKeys.FieldBusSender);
	public string? FieldAppQueueName => Get(ConnectionKeys.FieldAppQueueName);
	public string? InstallerBlobStorage => Get(ConnectionKeys.InstallerBlobStorage);
	public string? IbexLicenceV6 => Get(ConnectionKeys.IbexLicenceV6);
	public string? AzureDiagnosticsBlobStorage => Get(ConnectionKeys.AzureDiagnosticsBlobStorage);

	public static Connections GetDefault(string orgCode) => ForApi(AppUrls.YapiProduction, AppUrls.AuthServer);
	public static Connections GetDeadly(string orgCode) => ForApi(AppUrls.YapiDeadlyProduction, AppUrls.AuthServer);
	public static Connections GetTesting(string orgCode) => ForApi(AppUrls.YapiTesting, AppUrls.AuthServer);
	public static Connections GetStaging(string orgCode) => ForApi(AppUrls.YapiStaging, AppUrls.AuthServer);
	public static Connections GetTransition(string orgCode) => ForApi(AppUrls.YapiProductionTransition, AppUrls.AuthServer);

	/// <summary>
	/// The built-in set of the run mode; the debug modes point at this machine.
	/// </summary>
	public static Connections ForRunMode(string orgCode, string runMode) => runMode switch
	{
		RunModeApi.DeadlyProduction => GetDeadly(orgCode),
		RunModeApi.Testing => GetTesting(orgCode),
		RunModeApi.Staging => GetStaging(orgCode),
		RunModeApi.ProductionTransition => GetTransition(orgCode),
		RunModeApi.Debug or RunModeApi.DebugAuth => ForApi(AppUrls.YapiDebug, AppUrls.AuthServerDev),
		_ => GetDefault(orgCode),
	};

	/// <summary>
	/// Fills every address the connections lack (missing or empty) from the run mode's built-in
	/// set, so a partial set from the server or the local cache still reaches the API.
	/// </summary>
	public static void HardenConnections(string orgCode, Connections connections, string runMode)
	{
		if (connections is null) return;
		foreach (var (key, value) in ForRunMode(orgCode, runMode).dic)
		{
			if (string.IsNullOrEmpty(connections.Get(key)))
				connections.dic[key] = value;
		}
	}

	private static Connections ForApi(string api, string authServer) => new(new Dictionary<string, string>
	{
		[ConnectionKeys.AuthServer] = authServer,
		[ConnectionKeys.ApiToken] = authServer,
		[ConnectionKeys.ApiRoot] = api,
		[ConnectionKeys.ApiCentral] = api,
		[ConnectionKeys.ApiFarm] = api,
	});
}
