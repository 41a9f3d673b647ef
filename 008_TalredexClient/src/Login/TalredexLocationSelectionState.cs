/*
 * Immutable login state carrying a user, device, one organisation code and a nullable suggested
 * location name; Preferences pass to the base record.
 */
namespace Talredex.Client.Login;

public sealed record TalredexLocationSelectionState(TalredexLoginPreferences Preferences, TalredexSessionUser User,
    Device Device, string OrganisationCode,
    string? SuggestedLocationName) : TalredexLoginState(Preferences);
