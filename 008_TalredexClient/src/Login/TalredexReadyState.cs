/*
 * Login state wrapping a ready session; Preferences pass through to the base record.
 */
namespace Talredex.Client.Login;

public sealed record TalredexReadyState(TalredexLoginPreferences Preferences, TalredexReadySession Session)
    : TalredexLoginState(Preferences);
