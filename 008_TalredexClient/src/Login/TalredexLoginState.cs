/*
 * Base for every login step; each state carries the current preferences.
 */
using Talredex.Security;

namespace Talredex.Client.Login;

public abstract record TalredexLoginState(TalredexLoginPreferences Preferences);
