using Talredex;

namespace NorraRel.Services;

/// <summary>
/// The signed-in user as the workspace sees it; the host supplies it (a credential sign-in, or a
/// desktop shell that owns sign-in itself).
/// </summary>
public interface IWorkspaceSession
{
    bool SupportsCredentialSignIn { get; }
    bool IsSignedIn { get; }
    bool IsBusy { get; }
    string DisplayName { get; }
    string SuggestedUsername { get; }
    string StatusMessage { get; }
    IReadOnlyList<int> EmployerIds { get; }

    /// <summary>
    /// Raised after sign-in state, user or status changes.
    /// </summary>
    event Action? Changed;

    Task EnsureStartedAsync();
    Task<Result> SignInAsync(string username, string password, bool rememberUsername = true);
    Task SignOutAsync();
}
