/*
 * Persists device identity, login preferences and OAuth tokens as string key/value pairs in one
 * local file through LocalFileStore. Every method first reads the whole dictionary. Each save
 * changes only its own keys and writes the whole dictionary back, so device, preference and token
 * entries survive one another's updates. Reads give null, or preferences with empty fields, when a
 * key is absent or fails to parse, instead of throwing.
 */
using Talredex.Client.Auth;

namespace Talredex.Client.Login;

public sealed class LocalFileTalredexLoginStore : ITalredexLoginStore
{
	private readonly LocalFileStore store;

	public LocalFileTalredexLoginStore(LocalFileStore store)
	{
		this.store = store;
	}

	public async Task<DeviceCoreInfo?> GetDeviceAsync(CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		
		// A missing or non-GUID DeviceId means no stored device. Both values must be valid before
		// a DeviceCoreInfo is returned.
		if (!values.TryGetValue("DeviceId", out string? deviceIdValue) || !Guid.TryParse(deviceIdValue, out Guid deviceId))
			return null;

		if (!values.TryGetValue("DeviceName", out string? deviceName) || string.IsNullOrWhiteSpace(deviceName))
			return null;

		return new DeviceCoreInfo(deviceId, deviceName);
	}

	public async Task SaveDeviceAsync(DeviceCoreInfo device, CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		values["DeviceId"] = device.DeviceId.ToString();
		values["DeviceName"] = device.DeviceName;
		await store.Write(values);
	}

	public async Task<TalredexLoginPreferences> GetPreferencesAsync(CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		values.TryGetValue("LastUsername", out string? lastUsername);
		// True only when the key exists and parses as true. A missing, unparsable or false value
		// all yield false.
		bool rememberParsed;
		bool remember = values.TryGetValue("RememberUsername", out string? rememberValue)
			&& bool.TryParse(rememberValue, out rememberParsed)
			&& rememberParsed;
		values.TryGetValue("LastOrganisationCode", out string? lastOrganisationCode);
		values.TryGetValue("LastLocationName", out string? lastLocationName);
		return new TalredexLoginPreferences(lastUsername, remember, lastOrganisationCode, lastLocationName);
	}

	public async Task SavePreferencesAsync(TalredexLoginPreferences preferences, CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		SetOrRemove(values, "LastUsername", preferences.LastUsername);
		// Always written as bool.ToString(), which gives "True" or "False", and bool.TryParse
		// reads that back.
		values["RememberUsername"] = preferences.RememberUsername.ToString();
		SetOrRemove(values, "LastOrganisationCode", preferences.LastOrganisationCode);
		SetOrRemove(values, "LastLocationName", preferences.LastLocationName);
		await store.Write(values);
	}

	public async Task<ClientTokenInfo?> GetTokenAsync(CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		if (!values.TryGetValue("AccessToken", out string? accessToken) || string.IsNullOrWhiteSpace(accessToken))
			return null;
		if (!values.TryGetValue("RefreshToken", out string? refreshToken) || string.IsNullOrWhiteSpace(refreshToken))
			return null;
		// If any one of the three token keys is missing, blank or unparsable, the whole token is
		// treated as absent.
		if (!values.TryGetValue("ExpiresAt", out string? expiresAtText) || !DateTimeOffset.TryParse(expiresAtText, out DateTimeOffset expiresAt))
			return null;
		return new ClientTokenInfo(accessToken, refreshToken, expiresAt);
	}

	public async Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		values["AccessToken"] = token.AccessToken;
		values["RefreshToken"] = token.RefreshToken;
		// The "O" round-trip format keeps the offset and full precision, so
		// DateTimeOffset.TryParse in GetTokenAsync restores the same instant.
		values["ExpiresAt"] = token.ExpiresAt.ToString("O");
		await store.Write(values);
	}

	public async Task ClearTokenAsync(CancellationToken cancellationToken = default)
	{
		Dictionary<string, string> values = await store.ReadAsync();
		values.Remove("AccessToken");
		values.Remove("RefreshToken");
		values.Remove("ExpiresAt");
		await store.Write(values);
	}

	/// <summary>
	/// A null, empty or whitespace value removes the key instead of storing it, so a later
	/// GetPreferencesAsync sees that field as null.
	/// </summary>
	private static void SetOrRemove(IDictionary<string, string> dic, string key, string? value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			dic.Remove(key);
			return;
		}

		dic[key] = value;
	}
}
