/*
 * Immutable view of the startup state and session details for display.
 */
namespace NorraRel.Startup;

public sealed record WorkspaceStartupSnapshot(
    WorkspaceStartupState State,
    bool SupportsCredentialSignIn,
    bool IsBusy,
    bool IsSignedIn,
    string DisplayName,
    string SuggestedUsername,
    string StatusMessage);
