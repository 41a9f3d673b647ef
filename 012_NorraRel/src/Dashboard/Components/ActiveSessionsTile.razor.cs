/*
 * Shows a dashboard tile that lists the active sessions for the selected organisation, loaded
 * through IActiveSessionsQuery. The tile loads once on initialisation and again whenever the
 * organisation selection or the workspace session raises Changed. Both paths go through
 * RefreshAsync, which sets the sessions and isLoading fields that the render reads. The render
 * picks one of four states, in this order: signed out, loading, empty list, or one row per session
 * with its activity, site, time and worker count. Dispose removes the two handlers that
 * OnInitializedAsync adds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorraRel.Dashboard.Contracts;
using NorraRel.Services;

namespace NorraRel.Dashboard.Components;

public class ActiveSessionsTile : ComponentBase, IDisposable
{
    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IActiveSessionsQuery ActiveSessionsQuery { get; set; } = default!;

    /// <summary>
    /// Starts as an empty array rather than null, so the Count check in the render never meets null
    /// before the first load finishes.
    /// </summary>
    private IReadOnlyList<ActiveSessionSummary> sessions = Array.Empty<ActiveSessionSummary>();
    private bool isLoading;
    /// <summary>
    /// Every RefreshAsync call increments this counter, and a load keeps its result only if the
    /// counter still holds the number that load was given.
    /// </summary>
    private int refreshVersion;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Shared Query Seam");
        __builder.AddComponentParameter(2, "Title", "Active Sessions");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // Sign-in is checked before isLoading and the list, so the sign-in prompt wins over
            // every other state.
            if (!WorkspaceSession.IsSignedIn)
            {
                __builder2.AddMarkupContent(4, "<p class=\"metric-copy\">Sign in to load the session feed from the active host implementation.</p>");
                return;
            }

            if (isLoading)
            {
                __builder2.AddMarkupContent(5, "<p class=\"metric-copy\">Loading sessions through the shared query interface.</p>");
                return;
            }

            if (sessions.Count == 0)
            {
                __builder2.AddMarkupContent(6, "<p class=\"metric-copy\">No active sessions are visible for the current organisation.</p>");
                return;
            }

            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "session-list");
            foreach (var session in sessions)
            {
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "session-row");
                __builder2.OpenElement(11, "div");
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "session-name");
                __builder2.AddContent(14, session.ActivityName);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(15, "\n                        ");
                __builder2.OpenElement(16, "div");
                __builder2.AddAttribute(17, "class", "session-meta");
                __builder2.AddContent(18, session.SiteLabel);
                __builder2.AddMarkupContent(19, " · ");
                __builder2.AddContent(20, session.TimeLabel);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(21, "\n                    ");
                __builder2.OpenElement(22, "div");
                __builder2.AddAttribute(23, "class", "session-count");
                __builder2.AddContent(24, session.WorkerCount);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }

            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Both handlers are attached before the first load, so a change raised while that load is
        // running still starts another refresh.
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
        await RefreshAsync();
    }

    /// <summary>
    /// async void is the only shape that fits the event; an exception from the refresh is caught
    /// here and clears the loading text.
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

        // Runs after both a successful refresh and a caught failure, so the tile re-renders with
        // whatever state the refresh left. InvokeAsync moves the render onto the component's
        // dispatcher, because the event may be raised elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    private async Task RefreshAsync()
    {
        // Example: refreshes A and B start and get numbers 1 and 2. If A's query returns after
        // B's, the counter reads 2, not 1, so A's list is dropped. The signed-out path also takes
        // a number, so a load still pending from before sign-out is discarded as well.
        var version = Interlocked.Increment(ref refreshVersion);
        if (!WorkspaceSession.IsSignedIn)
        {
            sessions = Array.Empty<ActiveSessionSummary>();
            isLoading = false;
            return;
        }

        isLoading = true;
        // Renders the loading text before the query is awaited. Without this, the previous list
        // would stay on screen until the query returns.
        await InvokeAsync(StateHasChanged);

        // A null Current is passed through to the query as is; overlapping refreshes can finish
        // out of order, and only the most recently started one sets the list.
        var loadedSessions = await ActiveSessionsQuery.GetActiveSessionsAsync(OrganisationSelection.Current);
        if (version != Volatile.Read(ref refreshVersion))
        {
            // A superseded refresh leaves isLoading untouched, and the newer refresh is the one
            // that clears it.
            return;
        }

        sessions = loadedSessions;
        isLoading = false;
    }

    public void Dispose()
    {
        // Removes the same handler instance, so the state services stop calling into this
        // component once it is disposed.
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
