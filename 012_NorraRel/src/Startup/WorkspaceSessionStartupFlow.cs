/*
 * Runs a workspace session's startup as a small state machine: restoring a saved session,
 * requiring sign-in, signing in, ready, or restore failed. A one-slot semaphore serializes
 * restore, sign-in and sign-out, so these session calls never overlap. Every state change goes
 * through SetState, which raises Changed. Session Changed events re-derive the state from
 * IsSignedIn, except during a restore or sign-in, when they are only forwarded. A status-message
 * override replaces the session's own message in Snapshot until an operation clears it.
 */
using Talredex;
using NorraRel.Services;

namespace NorraRel.Startup;

public sealed class WorkspaceSessionStartupFlow : IWorkspaceStartupFlow, IDisposable
{
    private readonly IWorkspaceSession workspaceSession;
    /// <summary>
    /// Capacity one; callers that overlap wait their turn instead of interleaving session calls.
    /// </summary>
    private readonly SemaphoreSlim gate = new(1, 1);
    /// <summary>
    /// When non-null this wins over the session's StatusMessage in Snapshot; null means "show the
    /// session's message".
    /// </summary>
    private string? stateMessageOverride;

    public WorkspaceSessionStartupFlow(IWorkspaceSession workspaceSession)
    {
        this.workspaceSession = workspaceSession;
        this.workspaceSession.Changed += HandleWorkspaceSessionChanged;
    }

    public WorkspaceStartupState State { get; private set; }

    /// <summary>
    /// Built fresh on each read; IsBusy is also true while this flow is mid-restore or mid-sign-in,
    /// even if the session reports idle.
    /// </summary>
    public WorkspaceStartupSnapshot Snapshot => new(
        State,
        workspaceSession.SupportsCredentialSignIn,
        workspaceSession.IsBusy || State is WorkspaceStartupState.RestoringSession or WorkspaceStartupState.SigningIn,
        workspaceSession.IsSignedIn,
        workspaceSession.DisplayName,
        workspaceSession.SuggestedUsername,
        stateMessageOverride ?? workspaceSession.StatusMessage);

    public event Action? Changed;

    public async Task EnsureStartedAsync()
    {
        // Unlocked fast path; rechecked under the gate because a waiting caller may find startup
        // already finished by the caller ahead of it.
        if (State == WorkspaceStartupState.Ready)
        {
            return;
        }

        await gate.WaitAsync();
        try
        {
            if (State == WorkspaceStartupState.Ready)
            {
                return;
            }

            stateMessageOverride = null;
            SetState(WorkspaceStartupState.RestoringSession);

            try
            {
                await workspaceSession.EnsureStartedAsync();
                // A restore that completes without a signed-in user leads to SignInRequired, not
                // to a failure.
                SetState(workspaceSession.IsSignedIn
                    ? WorkspaceStartupState.Ready
                    : WorkspaceStartupState.SignInRequired);
            }
            catch (Exception ex)
            {
                // The exception text is kept so Snapshot.StatusMessage explains the failure;
                // RetryAsync reads it from there.
                stateMessageOverride = "Unable to restore the saved session: " + ex.Message;
                SetState(WorkspaceStartupState.RestoreFailed);
            }
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task<Result> SignInAsync(string username, string password, bool rememberUsername)
    {
        // Checked before taking the gate; returns without touching state.
        if (!workspaceSession.SupportsCredentialSignIn)
        {
            return Result.Fail("This host uses an external sign-in flow.");
        }

        await gate.WaitAsync();
        try
        {
            stateMessageOverride = null;
            SetState(WorkspaceStartupState.SigningIn);

            try
            {
                var result = await workspaceSession.SignInAsync(username, password, rememberUsername);
                // Both are required: a successful result that leaves the session signed out is
                // turned into a failure below.
                if (result.Success && workspaceSession.IsSignedIn)
                {
                    SetState(WorkspaceStartupState.Ready);
                    return result;
                }

                // Falls back to the session's own message when the result carries none.
                stateMessageOverride = result.Message ?? workspaceSession.StatusMessage;
                SetState(WorkspaceStartupState.SignInRequired);
                return result.Success ? Result.Fail(stateMessageOverride) : result;
            }
            catch (Exception ex)
            {
                stateMessageOverride = "Sign in failed: " + ex.Message;
                SetState(WorkspaceStartupState.SignInRequired);
                return Result.Fail(stateMessageOverride);
            }
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task<Result> RetryAsync()
    {
        await EnsureStartedAsync();
        // Only RestoreFailed counts as failure, so ending in SignInRequired still reports "ok".
        return State == WorkspaceStartupState.RestoreFailed
            ? Result.Fail(Snapshot.StatusMessage)
            : Result.Succeed("ok");
    }

    public async Task<Result> ChangeUserAsync()
    {
        var signOutResult = await SignOutAsync();
        if (!signOutResult.Success)
        {
            return signOutResult;
        }

        // Set after SignOutAsync has released the gate, replacing the null override a successful
        // sign-out leaves.
        stateMessageOverride = "Sign in with a different user.";
        SetState(WorkspaceStartupState.SignInRequired);
        return Result.Succeed("ok");
    }

    public async Task<Result> SignOutAsync()
    {
        await gate.WaitAsync();
        try
        {
            await workspaceSession.SignOutAsync();
            stateMessageOverride = null;
            SetState(WorkspaceStartupState.SignInRequired);
            return Result.Succeed("ok");
        }
        catch (Exception ex)
        {
            stateMessageOverride = "Sign out failed: " + ex.Message;
            // After a failed sign-out the state follows whether the session still reports a
            // signed-in user.
            SetState(workspaceSession.IsSignedIn
                ? WorkspaceStartupState.Ready
                : WorkspaceStartupState.SignInRequired);
            return Result.Fail(stateMessageOverride);
        }
        finally
        {
            gate.Release();
        }
    }

    private void HandleWorkspaceSessionChanged()
    {
        // The running restore or sign-in sets the final state itself, so here the event is only
        // passed on.
        if (State is WorkspaceStartupState.RestoringSession or WorkspaceStartupState.SigningIn)
        {
            NotifyChanged();
            return;
        }

        stateMessageOverride = null;
        SetState(workspaceSession.IsSignedIn
            ? WorkspaceStartupState.Ready
            : WorkspaceStartupState.SignInRequired);
    }

    private void SetState(WorkspaceStartupState state)
    {
        State = state;
        NotifyChanged();
    }

    private void NotifyChanged()
    {
        Changed?.Invoke();
    }

    public void Dispose()
    {
        // Detaches from the session so it stops calling into this disposed instance.
        workspaceSession.Changed -= HandleWorkspaceSessionChanged;
        gate.Dispose();
    }
}
