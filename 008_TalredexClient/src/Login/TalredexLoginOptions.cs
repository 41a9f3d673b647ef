/*
 * Holds the login configuration: server addresses, client identity, app details reported for the
 * device, local storage location, requested scopes and the client profile. Everything has a
 * default except the two URIs, so Validate mostly makes sure those were set and that nothing was
 * blanked out.
 */
namespace Talredex.Client.Login;

public sealed class TalredexLoginOptions
{
    public Uri? AuthIssuer { get; set; }
    public Uri? ApiBaseUri { get; set; }
    public string ClientId { get; set; } = "talredex-client";
    public string ProviderName { get; set; } = "Local";
    public string AppName { get; set; } = "Talredex App";
    public string AppVersion { get; set; } = "1.0.0";
    /// <summary>
    /// Captured when the options object is constructed.
    /// </summary>
    public string HardwarePlatform { get; set; } = Environment.OSVersion.ToString();
    public string LocalStorageFolder { get; set; } = AppContext.BaseDirectory;
    public string LocalStorageFileName { get; set; } = "talredex-login";
    /// <summary>
    /// The property cannot be replaced, but the list can be changed; Validate rejects an empty
    /// list.
    /// </summary>
    public IList<string> Scopes { get; } = new List<string> { "farm_api", "worker_api" };
    public TalredexClientProfile Profile { get; set; } = TalredexClientProfile.SingleOrganisation("unknown");
    public TalredexApiClientLoggingOptions ApiLogging { get; set; } = new();

    /// <summary>
    /// Throws on the first problem, checked in the order written, so only one message comes out at
    /// a time.
    /// </summary>
    public void Validate()
    {
        if (AuthIssuer is null) throw new InvalidOperationException("AuthIssuer is required.");
        if (ApiBaseUri is null) throw new InvalidOperationException("ApiBaseUri is required.");
        if (string.IsNullOrWhiteSpace(ClientId)) throw new InvalidOperationException("ClientId is required.");
        if (string.IsNullOrWhiteSpace(AppName)) throw new InvalidOperationException("AppName is required.");
        if (string.IsNullOrWhiteSpace(AppVersion)) throw new InvalidOperationException("AppVersion is required.");
        if (string.IsNullOrWhiteSpace(HardwarePlatform)) throw new InvalidOperationException("HardwarePlatform is required.");
        if (string.IsNullOrWhiteSpace(LocalStorageFolder)) throw new InvalidOperationException("LocalStorageFolder is required.");
        if (string.IsNullOrWhiteSpace(LocalStorageFileName)) throw new InvalidOperationException("LocalStorageFileName is required.");
        if (Scopes.Count == 0) throw new InvalidOperationException("At least one API scope is required.");
    }
}
