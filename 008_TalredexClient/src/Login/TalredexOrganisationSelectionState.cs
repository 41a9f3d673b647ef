/*
 * Login state holding a user, device, a read-only list of organisation codes and a nullable
 * suggested code.
 */
namespace Talredex.Client.Login;

public sealed record TalredexOrganisationSelectionState(TalredexLoginPreferences Preferences,
    TalredexSessionUser User, Device Device,
    IReadOnlyList<string> OrganisationCodes, string? SuggestedOrganisationCode) : TalredexLoginState(Preferences);
