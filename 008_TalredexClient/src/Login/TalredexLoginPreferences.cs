/*
 * Remembered login choices, saved by the store and changed through with copies.
 */
namespace Talredex.Client.Login;

public sealed record TalredexLoginPreferences(
    string? LastUsername,
    bool RememberUsername,
    string? LastOrganisationCode,
    string? LastLocationName)
{
    public static TalredexLoginPreferences Empty { get; } = new(null, false, null, null);
}
