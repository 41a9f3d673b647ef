/*
 * Adapts FmsBlazorHostState to IWorkspaceSession, so the dashboard treats the desktop shell's
 * loaded farm as its signed-in session. Sign-in always fails with a message and sign-out does
 * nothing. EnsureStartedAsync and each host change copy the host's current organisation into
 * OrganisationSelectionState, and host changes then raise Changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talredex;
using NorraRel.Services;

namespace ZensaRix.Blazor;

public sealed class FmsWorkspaceSession : IWorkspaceSession
{
    private readonly FmsBlazorHostState hostState;
    private readonly OrganisationSelectionState organisationSelection;

    public FmsWorkspaceSession(FmsBlazorHostState hostState, OrganisationSelectionState organisationSelection)
    {
        this.hostState = hostState;
        this.organisationSelection = organisationSelection;
        // Subscribing in the constructor keeps the organisation selection following the host from
        // creation on, even before EnsureStartedAsync runs.
        this.hostState.Changed += HandleHostChanged;
    }

    public bool SupportsCredentialSignIn => false;

    public bool IsSignedIn => hostState.HasFarm;

    public bool IsBusy => false;

    public string DisplayName => hostState.DisplayName;

    public string? AccessToken => null;

    public string SuggestedUsername => DisplayName;

    public string StatusMessage => IsSignedIn ? "FMS has an active farm session." : "Open a farm in FMS to start the embedded dashboard.";

    public IReadOnlyList<int> EmployerIds => hostState.EmployerIds;

    public event Action? Changed;

    public Task EnsureStartedAsync()
    {
        organisationSelection.Select(hostState.CurrentOrganisation);
        return Task.CompletedTask;
    }

    public Task<Result> SignInAsync(string username, string password, bool rememberUsername = true)
    {
        return Task.FromResult(Result.Fail("Sign in is owned by the FMS desktop shell."));
    }

    public Task SignOutAsync()
    {
        return Task.CompletedTask;
    }

    private void HandleHostChanged()
    {
        // Selection is updated before Changed is raised, so subscribers already see the new
        // organisation.
        organisationSelection.Select(hostState.CurrentOrganisation);
        Changed?.Invoke();
    }
}
