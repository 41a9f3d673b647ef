using Talredex;

namespace NorraRel.Startup;

/// <summary>
/// The start screen's steps over the workspace session.
/// </summary>
public interface IWorkspaceStartupFlow
{
    WorkspaceStartupState State { get; }
    WorkspaceStartupSnapshot Snapshot { get; }

    event Action? Changed;

    Task EnsureStartedAsync();
    Task<Result> SignInAsync(string username, string password, bool rememberUsername);
    Task<Result> RetryAsync();
    Task<Result> ChangeUserAsync();
    Task<Result> SignOutAsync();
}
