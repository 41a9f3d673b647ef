/*
 * The start screen's steps, as IWorkspaceStartupFlow.State reports them.
 */
namespace NorraRel.Startup;

public enum WorkspaceStartupState
{
    Initializing,
    RestoringSession,
    RestoreFailed,
    SignInRequired,
    SigningIn,
    Ready
}
