/*
 * Holds a ready session: the user, device, access scope, location and profile. It supplies the
 * organisation and location a Commander needs through IClientCommandContext. Only a
 * single-organisation scope has a current organisation; a multi-organisation scope lists its codes
 * but has none selected.
 */
using Talredex.Security;

namespace Talredex.Client.Login;

public sealed record TalredexReadySession(
	TalredexSessionUser User,
	Device Device,
	TalredexAccessScope AccessScope,
	string? CurrentLocation,
	bool DeviceRegistrationAttempted,
	TalredexClientProfile Profile)
	: IClientCommandContext
{
	internal WappUser? RawUser { get; init; }

	internal TalredexReadySession(
		WappUser rawUser,
		Device device,
		TalredexAccessScope accessScope,
		string? currentLocation,
		bool deviceRegistrationAttempted,
		TalredexClientProfile profile)
		: this(TalredexSessionUser.From(rawUser), device, accessScope, currentLocation, deviceRegistrationAttempted, profile)
	{
		RawUser = rawUser;
	}

	/// <summary>
	/// Any other scope kind gives an empty list.
	/// </summary>
	public IReadOnlyList<string> AccessibleOrganisations =>
		AccessScope switch
		{
			TalredexAccessScope.SingleOrganisation single => [single.OrganisationCode],
			TalredexAccessScope.MultiOrganisation multi => multi.OrganisationCodes,
			_ => Array.Empty<string>()
		};

	public string? CurrentOrganisationCode =>
		AccessScope is TalredexAccessScope.SingleOrganisation single
			? single.OrganisationCode
			: null;

	public bool HasCurrentOrganisation => CurrentOrganisationCode is not null;

	public bool CanCreateCommander => CurrentOrganisationCode is not null;

	/// <summary>
	/// Throws unless a single organisation is selected. It passes on RawUser, which the internal
	/// constructor sets, and uses "unknown" when there is no location.
	/// </summary>
	public ClientAppInfoService ToLegacyAppInfoService()
	{
		if (CurrentOrganisationCode is null)
			throw new InvalidOperationException("A single organisation must be selected before creating legacy app info.");

		return new ClientAppInfoService(RawUser!, Device, CurrentOrganisationCode, CurrentLocation ?? "unknown");
	}

	/// <summary>
	/// Throws instead of returning null when no single organisation is selected.
	/// </summary>
	string IClientCommandContext.CurrentOrgCode =>
		CurrentOrganisationCode
		?? throw new InvalidOperationException("A single organisation must be selected before creating a Commander.");

	string IClientCommandContext.CurrentLocation => CurrentLocation ?? "unknown";
}
