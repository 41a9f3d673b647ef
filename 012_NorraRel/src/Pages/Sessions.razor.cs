/*
 * Loads the active-session list for the signed-in workspace and selected organisation, and reloads
 * it whenever either raises Changed. OnInitializedAsync subscribes both events before the first
 * load, and Dispose removes both handlers. Each reload bumps a shared counter, so only the newest
 * query result is stored.
 */
using Microsoft.AspNetCore.Components;
using NorraRel.Dashboard.Contracts;
using NorraRel.Services;

namespace NorraRel.Pages;

[Route("/sessions")]
public partial class Sessions : IDisposable
{
    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IActiveSessionsQuery ActiveSessionsQuery { get; set; } = default!;

    private IReadOnlyList<ActiveSessionSummary> sessions = Array.Empty<ActiveSessionSummary>();
    private bool isLoading;
    /// <summary>
    /// Incremented at the start of every RefreshAsync. A query whose captured number no longer
    /// matches when it completes is dropped, so a slow older result cannot overwrite a newer one.
    /// </summary>
    private int refreshVersion;

    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
        await RefreshAsync();
    }

    private string ResolveSubtitle()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "Sign in first so the host can provide the active session feed through the shared query seam.";
        }

        return OrganisationSelection.Current is null
            ? "No organisation is selected, so the page shows whichever sessions the host makes broadly available."
            : $"The feed is currently focused on {OrganisationSelection.Current.Name}.";
    }

    /// <summary>
    /// Event handlers cannot be awaited, so this is async void. Exceptions are caught here because
    /// one escaping an async void method reaches no caller. A failed refresh clears the loading
    /// flag before re-rendering.
    /// </summary>
    private async void HandleChanged()
    {
        try
        {
            await RefreshAsync();
        }
        catch (Exception)
        {
            isLoading = false;
        }

        try
        {
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception)
        {
        }
    }

    private async Task RefreshAsync()
    {
        var version = Interlocked.Increment(ref refreshVersion);
        // The version was already bumped, so a query still running when the user signs out is
        // ignored on return and the emptied list stays.
        if (!WorkspaceSession.IsSignedIn)
        {
            sessions = [];
            isLoading = false;
            return;
        }

        isLoading = true;
        await InvokeAsync(StateHasChanged);
        var result = await ActiveSessionsQuery.GetActiveSessionsAsync(OrganisationSelection.Current);
        if (version != Volatile.Read(ref refreshVersion))
        {
            return;
        }

        sessions = result;
        isLoading = false;
    }

    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
