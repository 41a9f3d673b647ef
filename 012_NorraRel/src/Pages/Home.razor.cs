/*
 * Renders the workspace home page in code rather than markup. It combines a fixed hero and two
 * tile zones with a list of today's sessions for the selected organisation. On initialisation the
 * page subscribes to organisation-selection and workspace-session change events, and the first
 * load and each event run RefreshHomeAsync, which queries a snapshot and stores it in
 * homeSnapshot. BuildRenderTree and its helper methods read that snapshot together with the
 * sign-in and selection state to pick which state card or session feed to show. A version counter
 * lets only the most recently started refresh write the snapshot, and Dispose removes both event
 * subscriptions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Dashboard.Components;
using NorraRel.Dashboard.Contracts;
using NorraRel.Dashboard.Services;
using NorraRel.Services;

namespace NorraRel.Pages;


/// <summary>
/// Both the root path and /workspace resolve to this same page component.
/// </summary>
[Route("/")]
[Route("/workspace")]
public class Home : ComponentBase, IDisposable
{
    /// <summary>
    /// Starts as an empty snapshot dated today, so a render that happens before the first query
    /// finishes still has a non-null Sessions list to count.
    /// </summary>
    private WorkspaceHomeSnapshot homeSnapshot = new(
        DateOnly.FromDateTime(DateTime.Today),
        0,
        null,
        Array.Empty<WorkspaceHomeSessionItem>(),
        null);
    /// <summary>
    /// Set while a query for the selected organisation is in flight; RenderSessions shows the
    /// loading card instead of the feed while it is true, and ClearHome or the latest completed
    /// refresh resets it.
    /// </summary>
    private bool isHomeLoading;
    /// <summary>
    /// Incremented once per refresh call; a refresh writes its result only if the counter still
    /// equals the value it took when it started.
    /// </summary>
    private int homeRefreshVersion;

    [Inject]
    private NorraRelContextAccessor ContextAccessor { get; set; } = default!;

    [Inject]
    private IWorkspaceHomeQuery WorkspaceHomeQuery { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    /// <summary>
    /// Subscribing before the first refresh means a change raised while that refresh runs starts a
    /// newer refresh, whose higher version makes the initial result be discarded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
        await RefreshHomeAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals per call site so the renderer can match frames between
    /// renders; the helpers use their own non-overlapping ranges, such as the 10s for the aside,
    /// the 20s for the note and 50 to 120 for the session area.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Workspace")));
        builder.CloseComponent();

        builder.OpenElement(3, "section");
        builder.AddAttribute(4, "class", "workspace-shell");

        builder.OpenComponent<PageHero>(5);
        builder.AddComponentParameter(6, "Kicker", "Shared Workspace");
        builder.AddComponentParameter(7, "Title", "NorraRel Workspace");
        builder.AddComponentParameter(8, "Subtitle", ResolveSubtitle());
        // Passed as a RenderFragment, so the aside content is built when PageHero renders its
        // Aside slot and reads the selection state at that moment.
        builder.AddAttribute(9, "Aside", (RenderFragment)RenderAside);
        builder.CloseComponent();

        builder.OpenElement(30, "section");
        builder.AddAttribute(31, "class", "workspace-section");
        builder.OpenComponent<PageSectionHeader>(32);
        builder.AddComponentParameter(33, "Kicker", "Shared + Module Contributions");
        builder.AddComponentParameter(34, "Title", "Primary Dashboard");
        builder.AddComponentParameter(35, "Description", "The shared shell owns the page frame while modules can contribute tiles into named zones.");
        builder.CloseComponent();
        // Only the page and zone identifiers are supplied here; which tiles appear is left to
        // TileZone.
        builder.OpenComponent<TileZone>(36);
        builder.AddComponentParameter(37, "PageId", "workspace");
        builder.AddComponentParameter(38, "Zone", "primary");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "section");
        builder.AddAttribute(41, "class", "workspace-section");
        builder.OpenComponent<PageSectionHeader>(42);
        builder.AddComponentParameter(43, "Kicker", "Live Workspace Query");
        builder.AddComponentParameter(44, "Title", "Today's Sessions");
        builder.AddComponentParameter(45, "Description", "The shared page now loads a session-centred snapshot through a host-supplied query adapter, while keeping the UI contract stable for future cache-backed reads.");
        builder.CloseComponent();
        RenderSessions(builder);
        builder.CloseElement();

        builder.OpenElement(130, "section");
        builder.AddAttribute(131, "class", "workspace-section");
        builder.OpenComponent<PageSectionHeader>(132);
        builder.AddComponentParameter(133, "Kicker", "Support Tiles");
        builder.AddComponentParameter(134, "Title", "Guidance And Architecture Signals");
        builder.CloseComponent();
        builder.OpenComponent<TileZone>(135);
        builder.AddComponentParameter(136, "PageId", "workspace");
        builder.AddComponentParameter(137, "Zone", "secondary");
        builder.AddComponentParameter(138, "Compact", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderAside(RenderTreeBuilder aside)
    {
        aside.OpenComponent<PageAsideCard>(10);
        aside.AddComponentParameter(11, "Eyebrow", "Current Context");
        // Falls back to a fixed label, so the card still renders before any organisation has been
        // selected.
        aside.AddComponentParameter(12, "Value", OrganisationSelection.Current?.Name ?? "No organisation selected");
        aside.AddAttribute(13, "ChildContent", (RenderFragment)RenderContextNote);
        aside.CloseComponent();
    }

    private void RenderContextNote(RenderTreeBuilder note)
    {
        note.OpenElement(20, "p");
        // Checks run in priority order, sign-in, then selection, then organisation type, so
        // ContextAccessor is consulted only once an organisation is selected.
        if (!WorkspaceSession.IsSignedIn)
        {
            note.AddMarkupContent(21, "<span>The shell is running, but the host session is not signed in yet.</span>");
        }
        else if (OrganisationSelection.Current is null)
        {
            note.AddMarkupContent(22, "<span>Choose an organisation to unlock module-specific pages and tiles.</span>");
        }
        else if (ContextAccessor.GetCurrent().IsFarmOrganisation)
        {
            note.AddMarkupContent(23, "<span>Farm module contributions are now active on this shared page.</span>");
        }
        else
        {
            note.AddMarkupContent(24, "<span>The shared workspace remains available even when no Farm module is active.</span>");
        }
        note.CloseElement();
    }

    private void RenderSessions(RenderTreeBuilder builder)
    {
        // The first two conditions are the same ones that make RefreshHomeAsync clear the
        // snapshot, so the loading, empty and feed states are only reached for a signed-in user
        // with a selection.
        if (!WorkspaceSession.IsSignedIn)
        {
            builder.OpenComponent<StateCard>(50);
            builder.AddComponentParameter(51, "Title", "Sign in first");
            builder.AddComponentParameter(52, "Copy", WorkspaceSession.StatusMessage);
            builder.AddComponentParameter(53, "ActionHref", "/login");
            builder.AddComponentParameter(54, "ActionLabel", "Open Sign In");
            builder.CloseComponent();
        }
        else if (OrganisationSelection.Current is null)
        {
            builder.OpenComponent<StateCard>(55);
            builder.AddComponentParameter(56, "Title", "Choose an organisation");
            builder.AddComponentParameter(57, "Copy", "The workspace home query is organisation-scoped, so select one organisation to load today's session groups.");
            builder.AddComponentParameter(58, "ActionHref", "/organisations");
            builder.AddComponentParameter(59, "ActionLabel", "Choose Organisation");
            builder.CloseComponent();
        }
        else if (isHomeLoading)
        {
            builder.OpenComponent<StateCard>(60);
            builder.AddComponentParameter(61, "Title", "Loading today's sessions");
            builder.AddComponentParameter(62, "Copy", "Pulling today's contractor-aware session rows through the shared workspace-home query seam.");
            builder.CloseComponent();
        }
        else if (homeSnapshot.Sessions.Count == 0)
        {
            builder.OpenComponent<StateCard>(63);
            builder.AddComponentParameter(64, "Title", "No sessions visible today");
            // Prefers the snapshot's own status message and uses the fixed explanation only when
            // that message is null.
            builder.AddComponentParameter(65, "Copy", homeSnapshot.StatusMessage ?? "The current host implementation returned no session rows for today's workspace view.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SummaryStrip>(66);
            builder.AddAttribute(67, "ChildContent", (RenderFragment)RenderSummaryStats);
            builder.CloseComponent();

            builder.OpenElement(80, "section");
            builder.AddAttribute(81, "class", "workspace-session-feed");
            // Each card reuses the same sequence numbers inside the loop and no key is set, so
            // cards are matched by position between renders.
            foreach (var session in homeSnapshot.Sessions)
            {
                RenderSessionCard(builder, session);
            }
            builder.CloseElement();
        }
    }

    private void RenderSummaryStats(RenderTreeBuilder strip)
    {
        strip.OpenComponent<SummaryStat>(70);
        strip.AddComponentParameter(71, "Label", "Session Count");
        // Shows the count field carried by the snapshot, which is separate from the Sessions list
        // length used to choose this branch.
        strip.AddComponentParameter(72, "Value", homeSnapshot.SessionCount.ToString());
        strip.CloseComponent();

        strip.OpenComponent<SummaryStat>(73);
        strip.AddComponentParameter(74, "Label", "Work Date");
        // Formats as two-digit day, abbreviated month name and four-digit year in the current
        // culture.
        strip.AddComponentParameter(75, "Value", homeSnapshot.WorkDate.ToString("dd MMM yyyy"));
        strip.CloseComponent();

        strip.OpenComponent<SummaryStat>(76);
        strip.AddComponentParameter(77, "Label", "Organisation");
        // The null-forgiving operator relies on RenderSessions reaching the summary strip only
        // after its Current null check has passed.
        strip.AddComponentParameter(78, "Value", OrganisationSelection.Current!.ShortCode);
        strip.CloseComponent();
    }

    /// <summary>
    /// Static because it reads nothing but the session item passed in.
    /// </summary>
    private static void RenderSessionCard(RenderTreeBuilder builder, WorkspaceHomeSessionItem session)
    {
        builder.OpenElement(90, "article");
        builder.AddAttribute(91, "class", "workspace-session-card");

        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "workspace-session-top");
        builder.OpenElement(94, "div");
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "workspace-session-title");
        builder.AddContent(97, session.SessionDescription);
        builder.CloseElement();
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "workspace-session-meta");
        builder.AddContent(100, session.DivisionName);
        // Added as markup so the separator is emitted unescaped between the two escaped text
        // values.
        builder.AddMarkupContent(101, " · ");
        builder.AddContent(102, session.LocationName);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "workspace-session-count");
        builder.AddContent(105, session.SessionWorkerCount);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "workspace-session-footer");
        builder.OpenElement(108, "span");
        builder.AddAttribute(109, "class", "workspace-session-pill");
        builder.AddContent(110, FormatSessionTime(session));
        builder.CloseElement();
        builder.OpenElement(111, "span");
        builder.AddAttribute(112, "class", "workspace-session-pill");
        builder.AddContent(113, session.PayCalculator);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "workspace-contractor-list");
        // A session with no contractors still renders the wrapping list element, just without any
        // pills.
        foreach (var contractor in session.Contractors)
        {
            builder.OpenElement(116, "span");
            builder.AddAttribute(117, "class", "workspace-contractor-pill");
            builder.AddContent(118, contractor.ContractorName);
            builder.AddContent(119, ": ");
            builder.AddContent(120, contractor.WorkerCount);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Uses the same order of checks as RenderContextNote, so the subtitle and the aside note
    /// describe the same state.
    /// </summary>
    private string ResolveSubtitle()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "The host supplies sign-in, session state, and query implementations. Shared pages stay transport-agnostic.";
        }

        if (OrganisationSelection.Current is null)
        {
            return "Choose an organisation to let shared pages and product modules compose the workspace together.";
        }

        if (!ContextAccessor.GetCurrent().IsFarmOrganisation)
        {
            return "The shared workspace remains active even when the selected organisation uses a different implementation.";
        }

        return "This organisation activates Farm contributions on the shared page while keeping the shell in NorraRel.";
    }

    /// <summary>
    /// async void so it can match the Changed event signature; an exception thrown by the refresh
    /// is caught here and leaves an empty snapshot with the loading flag cleared. The render is
    /// queued through InvokeAsync because the event may be raised off the renderer's
    /// synchronization context.
    /// </summary>
    private async void HandleChanged()
    {
        try
        {
            await RefreshHomeAsync();
        }
        catch (Exception)
        {
            ClearHome();
        }
        // Runs after both success and a caught failure, so the page re-renders with either the new
        // snapshot or the cleared one.
        _ = InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Shows an empty snapshot for today with the loading flag cleared.
    /// </summary>
    private void ClearHome()
    {
        homeSnapshot = new WorkspaceHomeSnapshot(
            DateOnly.FromDateTime(DateTime.Today),
            0,
            null,
            Array.Empty<WorkspaceHomeSessionItem>(),
            null);
        isHomeLoading = false;
    }

    private async Task RefreshHomeAsync()
    {
        // The version is taken before the early-return check, so a sign-out or deselection also
        // invalidates an earlier refresh still awaiting its query. For example, refresh 1 is in
        // flight, then sign-out takes version 2 and clears; when refresh 1 returns it sees 2 and
        // discards its result.
        var version = Interlocked.Increment(ref homeRefreshVersion);
        if (!WorkspaceSession.IsSignedIn || OrganisationSelection.Current is null)
        {
            ClearHome();
            return;
        }

        // Setting the flag and rendering before the await shows the loading card while the query
        // runs; InvokeAsync is needed because this method can be entered from HandleChanged off
        // the renderer's context.
        isHomeLoading = true;
        await InvokeAsync(StateHasChanged);
        // The query is organisation-scoped and is passed no cancellation, so a refresh started for
        // one organisation runs to completion even if the selection changes meanwhile; only the
        // most recently started call sets the snapshot.
        WorkspaceHomeSnapshot snapshot;
        try
        {
            snapshot = await WorkspaceHomeQuery.GetTodayAsync(OrganisationSelection.Current, default);
        }
        catch (Exception) when (version != Volatile.Read(ref homeRefreshVersion))
        {
            // A newer refresh has started, so this failure must not clear its snapshot.
            return;
        }

        // A successful but superseded result is dropped the same way, leaving the newer refresh to
        // set the snapshot and clear the loading flag.
        if (version != Volatile.Read(ref homeRefreshVersion))
        {
            return;
        }

        homeSnapshot = snapshot;
        isHomeLoading = false;
    }

    private static string FormatSessionTime(WorkspaceHomeSessionItem session)
    {
        // For a start converted to 08:30 local time and a finish of 16:00, the result is "08:30 -
        // 16:00". An ongoing session, or one with no finish, gives "Started 08:30" even if a
        // finish value is present.
        var start = session.StartTime.ToLocalTime().ToString("HH:mm");
        if (session.IsOngoing || !session.FinishTime.HasValue)
        {
            return "Started " + start;
        }

        return $"{start} - {session.FinishTime.Value.ToLocalTime():HH:mm}";
    }

    public void Dispose()
    {
        // Both subscriptions are removed so the injected services no longer hold this page's
        // handler or trigger refreshes after the page is gone.
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
