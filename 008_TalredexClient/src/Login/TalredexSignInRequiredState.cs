/*
 * Login state carrying a suggested username and a message, with Preferences going to the base
 * record.
 */
namespace Talredex.Client.Login;

public sealed record TalredexSignInRequiredState(TalredexLoginPreferences Preferences, string SuggestedUsername,
    string Message) : TalredexLoginState(Preferences);
