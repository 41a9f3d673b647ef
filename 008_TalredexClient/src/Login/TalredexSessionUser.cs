/*
 * Copies a WappUser into an immutable record of identity, roles and permissions, with
 * organisations and employer IDs taken from GetOrgs and GetEmployerIds.
 */
using Talredex.Security;

namespace Talredex.Client.Login;

public sealed record TalredexSessionUser(
	string Username,
	string? Email,
	string? PhoneNumber,
	IReadOnlyList<string> Roles,
	IReadOnlyList<string> Permissions,
	IReadOnlyList<string> AccessibleOrganisations,
	IReadOnlyList<int> EmployerIds)
{
	internal static TalredexSessionUser From(WappUser user) =>
		new(
			user.Username,
			user.Email,
			user.PhoneNumber,
			user.Roles,
			user.Permissions,
			user.GetOrgs(),
			user.GetEmployerIds());
}
