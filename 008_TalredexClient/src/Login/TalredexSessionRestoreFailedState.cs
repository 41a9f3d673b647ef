/*
 * Login state pairing a suggested username with a message, forwarding Preferences to the base
 * record.
 */
namespace Talredex.Client.Login;

public sealed record TalredexSessionRestoreFailedState(TalredexLoginPreferences Preferences,
    string SuggestedUsername, string Message) : TalredexLoginState(Preferences);
