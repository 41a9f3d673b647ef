/*
 * Renders a Blazor component that lists work sessions across linked host organisations for a
 * chosen date window and shows worker time, production and rates for one selected session, with
 * CSV export. RefreshAsync loads an activity snapshot through the injected query, cached or live
 * according to page settings, and then opens the linked target session or reloads the selected
 * one. A generation counter makes results from superseded refreshes get dropped. In cached mode a
 * background loop re-reads the snapshot while it reports itself as still being prepared, until it
 * settles or a new refresh cancels it. Worker detail is fetched per session on demand and cached
 * by operational key until the next refresh, and many helpers rebuild rollups, identities, time
 * and performance from flat fields when the structured ones are empty.
 */
using System.Globalization;
using System.Text;
using NorraRel.Dashboard.Components;
using NorraRel.Services;
using NorraRel.Work.Navigation;
using NorraRel.Work.Services;
using Talredex.ReadModels;
using Talredex.Work.Activity;
using Talredex.Work.Performance;
using Talredex.Work.Sessions;
using Talredex.Work.Time;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace NorraRel.Work.Pages;

/// <summary>
/// Disposal comes in two forms: Dispose stops polling and unsubscribes from context events, and
/// DisposeAsync also releases the JavaScript export module.
/// </summary>
public class HostActivityContent : ComponentBase, IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Current activity data shown on the page. It starts empty, so the first render shows zero
    /// counts. Each refresh or successful poll replaces it whole rather than merging into it.
    /// </summary>
    private WorkActivitySnapshot snapshot = new();
    /// <summary>
    /// Operational keys whose worker detail is being fetched. LoadSessionWorkersAsync adds and
    /// removes them, so the detail pane can show a loading card and LoadSelectedSessionAsync does
    /// not start a second fetch for the same session.
    /// </summary>
    private readonly HashSet<WorkSessionOperationalKey> loadingSessions = [];
    /// <summary>
    /// Worker detail cache keyed by session operational key. Failed loads are stored here too, as
    /// error results. RefreshAsync clears it at the start of every call, but polling keeps it, so
    /// an open session's detail is not fetched again while polls replace the snapshot.
    /// </summary>
    private readonly Dictionary<WorkSessionOperationalKey, WorkSessionWorkersResult> workerResults = [];

    /// <summary>
    /// Inclusive date window sent with each request. Both ends start at today, which matches the
    /// initial Today mode.
    /// </summary>
    private DateOnly startDate = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly endDate = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Selection is held as a key rather than a session object, so it still resolves after polling
    /// swaps in a new snapshot. SelectedSession looks the key up in the current snapshot on each
    /// access.
    /// </summary>
    private WorkSessionOperationalKey? selectedSessionKey;

    /// <summary>
    /// Only decides which window button is highlighted. LinkedSession has no button, so no button
    /// is highlighted while a linked session is shown.
    /// </summary>
    private ViewMode currentMode = ViewMode.Today;
    private bool isLoading;
    private bool isPolling;
    private bool isDisposed;
    /// <summary>
    /// True while the page follows TargetSession. In that state requests are narrowed to the
    /// target's organisation and each load reopens that session. Any of the three window buttons
    /// clears it.
    /// </summary>
    private bool targetNavigationActive;
    /// <summary>
    /// Set by OpenTargetSessionAsync to report the outcome for the linked session, and cleared at
    /// the start of each signed-in refresh.
    /// </summary>
    private string? statusMessage;
    /// <summary>
    /// Module used for CSV download. It is imported on the first export and released in
    /// DisposeAsync.
    /// </summary>
    private IJSObjectReference? exportModule;
    /// <summary>
    /// Cancels the running poll loop. A new source is created for each poll start, and every
    /// refresh and Dispose cancel it.
    /// </summary>
    private CancellationTokenSource? pollCancellation;
    /// <summary>
    /// Incremented by each RefreshAsync. A load whose captured value no longer matches has been
    /// superseded, and its result is dropped.
    /// </summary>
    private int refreshGeneration;

    /// <summary>
    /// When true the page hero is left out and only the toolbar and content render.
    /// </summary>
    [Parameter] public bool Embedded { get; set; }

    /// <summary>
    /// Optional session to open on first load. OnInitializedAsync reads it to switch to
    /// LinkedSession mode on the target's work date.
    /// </summary>
    [Parameter] public WorkSessionNavigationTarget? TargetSession { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    /// <summary>
    /// Supplies the cached or live switch and the default, minimum and maximum poll delays.
    /// </summary>
    [Inject]
    private HostActivityPageSettings PageSettings { get; set; } = default!;

    [Inject]
    private IWorkActivityQuery ActivityQuery { get; set; } = default!;

    /// <summary>
    /// Wording follows the same cached-snapshot setting that LoadActivityAsync uses to choose
    /// between the cached and the live query.
    /// </summary>
    private string PageSubtitle =>
        PageSettings.UseCachedSnapshots
            ? "Recent sessions across the host organisations connected to your employer."
            : "Live sessions across the host organisations connected to your employer.";

    /// <summary>
    /// Session counts come from the snapshot summary, while the host count comes from VisibleHosts.
    /// Hosts hidden by ShouldShowHost are therefore not counted.
    /// </summary>
    private string HostSummaryText =>
        isLoading
            ? "Scanning linked host organisations."
            : $"{snapshot.Summary.ActiveSessionCount} current or unsettled sessions across {VisibleHostCount} hosts with activity.";

    /// <summary>
    /// Host headers are drawn only when more than one host is visible. With a single host, its
    /// sessions are listed without a heading.
    /// </summary>
    private bool ShouldShowHostDividers => VisibleHosts.Length > 1;

    private enum ViewMode
    {
        Today,
        CurrentWeek,
        LastWeek,
        LinkedSession
    }

    /// <summary>
    /// Recomputed on every access by filtering the current snapshot's hosts, so it reflects the
    /// latest snapshot.
    /// </summary>
    private OrganisationWorkActivityResult[] VisibleHosts =>
        snapshot.Hosts.Where(ShouldShowHost).ToArray();

    private int VisibleHostCount => VisibleHosts.Length;

    /// <summary>
    /// The tile appears with two or more visible hosts, or with one visible host that is not the
    /// selected organisation. Example: a single visible host whose code equals the current
    /// organisation's code hides the tile, while a single different host shows it. With no current
    /// organisation code, only the count test applies.
    /// </summary>
    private bool ShouldShowHostSummaryTile =>
        VisibleHosts.Length > 1 ||
        (!string.IsNullOrWhiteSpace(OrganisationSelection.Current?.Code) &&
         VisibleHosts.Any(host => !IsCurrentOrganisation(host.Organisation.Code)));

    /// <summary>
    /// A host with no sessions and no errors is still shown when its status is anything other than
    /// NoActivity, for example while it is Assembling or NotAvailable.
    /// </summary>
    private static bool ShouldShowHost(OrganisationWorkActivityResult host) =>
        host.Sessions.Length > 0 ||
        host.Errors.Length > 0 ||
        host.Status != WorkActivityHostStatus.NoActivity;

    /// <summary>
    /// Case-insensitive match against the current selection. A blank code never matches, even when
    /// the selection's code is also blank.
    /// </summary>
    private bool IsCurrentOrganisation(string? organisationCode)
        => !string.IsNullOrWhiteSpace(organisationCode) &&
           string.Equals(organisationCode, OrganisationSelection.Current?.Code, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The render tree is built by hand. Sequence numbers are fixed per call site so the diff can
    /// match elements between renders. The regions around helper calls give each helper its own
    /// numbering starting from zero.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the browser document title through PageTitle, whether or not the user is signed in.
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Host Activity")));
        builder.CloseComponent();

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "host-activity-shell");
        if (!Embedded)
        {
            builder.OpenComponent<PageHero>(4);
            builder.AddComponentParameter(5, "Kicker", "Work");
            builder.AddComponentParameter(6, "Title", "Host Activity");
            builder.AddComponentParameter(7, "Subtitle", PageSubtitle);
            builder.AddComponentParameter(8, "Aside", (RenderFragment)RenderHeroAside);
            builder.CloseComponent();
        }

        // Signed-out users get only the sign-in card. RefreshAsync also returns early without
        // querying in that state.
        if (!WorkspaceSession.IsSignedIn)
        {
            builder.OpenComponent<StateCard>(9);
            builder.AddComponentParameter(10, "Title", "Sign in first");
            builder.AddComponentParameter(11, "Copy", WorkspaceSession.StatusMessage);
            builder.AddComponentParameter(12, "ActionHref", "/login");
            builder.AddComponentParameter(13, "ActionLabel", "Open Sign In");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenRegion(14);
            RenderSignedIn(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Hero aside content, reached only when the page is not embedded. It renders nothing when the
    /// host tile would add no information.
    /// </summary>
    private void RenderHeroAside(RenderTreeBuilder builder)
    {
        if (!ShouldShowHostSummaryTile)
            return;

        builder.OpenComponent<PageAsideCard>(0);
        builder.AddComponentParameter(1, "Eyebrow", "Hosts");
        builder.AddComponentParameter(2, "Value", VisibleHostCount.ToString(CultureInfo.InvariantCulture));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "p");
            content.AddContent(1, HostSummaryText);
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the toolbar, then the freshness strip in cached mode only, then status and error
    /// messages and the summary strip. After that it renders exactly one of the loading card, the
    /// empty card or the two-pane workspace.
    /// </summary>
    private void RenderSignedIn(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "activity-toolbar");
        builder.AddAttribute(2, "aria-label", "Activity window");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "activity-window-buttons");
        RenderModeButton(builder, 5, ViewMode.Today, LoadTodayAsync, "Today");
        RenderModeButton(builder, 6, ViewMode.CurrentWeek, LoadCurrentWeekAsync, "Current week");
        RenderModeButton(builder, 7, ViewMode.LastWeek, LoadLastWeekAsync, "Last week");
        builder.CloseElement();
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "activity-action");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshAsync));
        // The refresh button and the window buttons are all disabled while loading, which limits
        // overlapping refreshes started by clicks. Context events can still overlap, and the
        // generation check handles those.
        builder.AddAttribute(11, "disabled", isLoading);
        builder.AddContent(12, isLoading ? "Loading" : PageSettings.UseCachedSnapshots ? "Check now" : "Refresh");
        builder.CloseElement();
        builder.CloseElement();

        // Freshness only applies to cached snapshots, so the strip is hidden in live mode.
        if (PageSettings.UseCachedSnapshots)
        {
            builder.OpenElement(13, "section");
            builder.AddAttribute(14, "class", FreshnessClass);
            builder.AddAttribute(15, "aria-live", "polite");
            builder.AddAttribute(16, "aria-label", "Activity data freshness");
            builder.AddMarkupContent(17, "<span class=\"freshness-dot\" aria-hidden=\"true\"></span>");
            builder.OpenElement(18, "strong");
            builder.AddContent(19, FreshnessLabel);
            builder.CloseElement();
            builder.OpenElement(20, "span");
            builder.AddContent(21, FreshnessDetail);
            builder.CloseElement();
            // isPolling is true only while a poll request is in flight, not during the wait
            // between polls.
            if (isPolling)
                builder.AddMarkupContent(22, "<span class=\"freshness-polling\">Checking for an update</span>");
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(statusMessage))
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "activity-message");
            builder.AddContent(25, statusMessage);
            builder.CloseElement();
        }

        // Lists snapshot-level errors, including the single error RefreshAsync builds after a
        // failed or thrown load. Each is labelled by organisation code, or by 'Host' when the
        // error has none.
        if (snapshot.Errors.Length > 0)
        {
            builder.OpenElement(26, "section");
            builder.AddAttribute(27, "class", "activity-errors");
            builder.AddAttribute(28, "aria-label", "Host activity errors");
            foreach (var error in snapshot.Errors)
            {
                builder.OpenElement(29, "div");
                builder.OpenElement(30, "strong");
                builder.AddContent(31, error.OrganisationCode ?? "Host");
                builder.CloseElement();
                builder.OpenElement(32, "span");
                builder.AddContent(33, error.Message);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenComponent<SummaryStrip>(34);
        builder.AddComponentParameter(35, "ChildContent", (RenderFragment)RenderSummaryStats);
        builder.CloseComponent();

        if (isLoading)
        {
            builder.OpenComponent<StateCard>(36);
            builder.AddComponentParameter(37, "Title", "Scanning host activity");
            builder.AddComponentParameter(38, "Copy", "Loading accessible sessions from linked host organisations.");
            builder.CloseComponent();
        }
        else if (VisibleHosts.Length == 0)
        {
            // Reached when loading has finished but the snapshot has no hosts, or every host was
            // filtered out by ShouldShowHost.
            builder.OpenComponent<StateCard>(39);
            builder.AddComponentParameter(40, "Title", "No linked host activity");
            builder.AddComponentParameter(41, "Copy", "No accessible host organisations returned activity for this window.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(42, "section");
            // The has-detail class follows SelectedSession. That is null when the selected key is
            // not in the current snapshot, so a selection lost by a refresh lays out as no
            // selection.
            builder.AddAttribute(43, "class", "activity-workspace " + (SelectedSession is not null ? "has-detail" : ""));
            builder.OpenRegion(44);
            RenderSessionPane(builder);
            builder.CloseRegion();
            builder.OpenRegion(45);
            RenderDetailPane(builder);
            builder.CloseRegion();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The region keeps each button's inner sequence numbers 0 to 4 separate across the three
    /// calls. The caller therefore supplies only one outer number per button.
    /// </summary>
    private void RenderModeButton(RenderTreeBuilder builder, int sequence, ViewMode mode, Func<Task> load, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", ModeClass(mode));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, load));
        builder.AddAttribute(3, "disabled", isLoading);
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The hosts stat uses the same rule as the hero tile. The session and worker counts come
    /// straight from the snapshot summary.
    /// </summary>
    private void RenderSummaryStats(RenderTreeBuilder builder)
    {
        if (ShouldShowHostSummaryTile)
        {
            builder.OpenComponent<SummaryStat>(0);
            builder.AddComponentParameter(1, "Label", "Hosts With Activity");
            builder.AddComponentParameter(2, "Value", VisibleHostCount.ToString(CultureInfo.InvariantCulture));
            builder.CloseComponent();
        }

        builder.OpenComponent<SummaryStat>(3);
        builder.AddComponentParameter(4, "Label", "Active Sessions");
        builder.AddComponentParameter(5, "Value", snapshot.Summary.ActiveSessionCount.ToString(CultureInfo.InvariantCulture));
        builder.CloseComponent();
        builder.OpenComponent<SummaryStat>(6);
        builder.AddComponentParameter(7, "Label", "Workers");
        builder.AddComponentParameter(8, "Value", snapshot.Summary.WorkerCount.ToString(CultureInfo.InvariantCulture));
        builder.CloseComponent();
    }

    /// <summary>
    /// Hosts are ordered by organisation name. For each host, its error text replaces the session
    /// list, so a host that has both errors and sessions shows only the errors.
    /// </summary>
    private void RenderSessionPane(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "activity-session-pane");
        builder.AddAttribute(2, "aria-label", "Activity sessions");
        builder.OpenComponent<PageSectionHeader>(3);
        builder.AddComponentParameter(4, "Kicker", "Work");
        builder.AddComponentParameter(5, "Title", "Activity");
        builder.AddComponentParameter(6, "Description", "Choose a session to inspect workers, time, and production.");
        builder.CloseComponent();

        foreach (var host in VisibleHosts.OrderBy(item => item.Organisation.Name))
        {
            builder.OpenElement(7, "article");
            builder.AddAttribute(8, "class", "host-card");
            if (ShouldShowHostDividers)
            {
                builder.OpenElement(9, "header");
                builder.AddAttribute(10, "class", "host-card-header");
                builder.OpenElement(11, "div");
                builder.OpenElement(12, "h3");
                builder.AddContent(13, HostName(host));
                builder.CloseElement();
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "host-code");
                builder.AddContent(16, host.Organisation.Code);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "host-card-meta");
                builder.OpenElement(19, "span");
                builder.AddAttribute(20, "class", HostPillClass(host.Status));
                builder.AddContent(21, HostStatusText(host));
                builder.CloseElement();
                builder.OpenElement(22, "span");
                builder.AddContent(23, WorkerCountLabel(host.Summary.WorkerCount));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (host.Errors.Length > 0)
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "host-error");
                builder.AddContent(26, string.Join(" ", host.Errors.Select(error => error.Message)));
                builder.CloseElement();
            }
            else if (host.Sessions.Length == 0)
            {
                builder.AddMarkupContent(27, "<p class=\"host-empty\">No sessions for this host in the selected window.</p>");
            }
            else
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "session-list");
                foreach (var session in host.Sessions)
                {
                    builder.OpenElement(30, "section");
                    builder.AddAttribute(31, "class", SessionRowClass(session));
                    builder.OpenElement(32, "button");
                    builder.AddAttribute(33, "class", "session-summary");
                    // Each closure captures its own loop variable, so a click selects the row that
                    // was clicked.
                    builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSessionAsync(session)));
                    builder.AddAttribute(35, "aria-selected", IsSelected(session));
                    builder.AddAttribute(36, "type", "button");
                    builder.OpenElement(37, "span");
                    builder.AddAttribute(38, "class", "session-main");
                    builder.OpenElement(39, "strong");
                    builder.AddContent(40, SessionTitle(session));
                    builder.CloseElement();
                    builder.OpenElement(41, "small");
                    builder.AddContent(42, SessionContext(session));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(43, "span");
                    builder.AddAttribute(44, "class", "session-stats");
                    // The count uses RollupOf, which falls back to the session's own worker count
                    // when no rollup was supplied.
                    builder.AddContent(45, WorkerCountLabel(RollupOf(session).ParticipantCount));
                    builder.CloseElement();
                    builder.OpenRegion(46);
                    // List rows show the completeness pill only for indeterminate or ended
                    // sessions that need attention. The detail header uses the wider rule in
                    // ShouldShowDetailCompletenessSignal.
                    RenderSessionSignals(builder, session, ShouldShowListCompletenessWarning(session));
                    builder.CloseRegion();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shared by list rows and the detail header. The lifecycle pill is always drawn, the
    /// participation pill only when participation is mixed, and the completeness pill when the
    /// caller asks for it.
    /// </summary>
    private static void RenderSessionSignals(RenderTreeBuilder builder, WorkSessionSummary session, bool showCompleteness)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "session-signals");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", LifecycleClass(session));
        builder.AddAttribute(4, "title", LifecycleTitle(session));
        builder.AddContent(5, LifecycleLabel(session));
        builder.CloseElement();
        if (ShouldShowParticipationSignal(session))
        {
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "session-participation");
            builder.AddAttribute(8, "title", ParticipationTitle(session));
            builder.AddContent(9, ParticipationLabel(session));
            builder.CloseElement();
        }
        if (showCompleteness)
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", CompletenessClass(session));
            builder.AddAttribute(12, "title", CompletenessTitle(session));
            builder.AddContent(13, CompletenessLabel(session));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void RenderDetailPane(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "activity-detail-pane");
        builder.AddAttribute(2, "aria-label", "Selected activity worker detail");
        // SelectedSession resolves the stored key against the current snapshot. A null result
        // shows the prompt card instead of the detail.
        if (SelectedSession is not { } session)
        {
            builder.OpenComponent<StateCard>(3);
            builder.AddComponentParameter(4, "Title", "Select an activity");
            builder.AddComponentParameter(5, "Copy", "Choose a session from the Activity list to load worker detail.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenRegion(6);
            RenderSelectedSession(builder, session);
            builder.CloseRegion();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders from the cache and starts no load itself; selection, refresh and polling start
    /// loads. The summary line prefers totals from usable worker detail and otherwise shows the
    /// rollup worker count.
    /// </summary>
    private void RenderSelectedSession(RenderTreeBuilder builder, WorkSessionSummary session)
    {
        var operationalKey = SessionOperationalKey(session);
        workerResults.TryGetValue(operationalKey, out var result);
        var hasWorkerDetail = HasUsableWorkerDetail(result);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "selected-session-detail");
        builder.OpenElement(2, "header");
        builder.AddAttribute(3, "class", "selected-session-header");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "class", "activity-back");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSelection));
        builder.AddContent(8, "Back");
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddMarkupContent(10, "<span class=\"selected-session-kicker\">Selected Activity</span>");
        builder.OpenElement(11, "h3");
        builder.AddContent(12, SessionTitle(session));
        builder.CloseElement();
        builder.OpenElement(13, "p");
        builder.AddContent(14, SessionContext(session));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenRegion(15);
        RenderSessionSignals(builder, session, ShouldShowDetailCompletenessSignal(session));
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "selected-session-summary");
        if (hasWorkerDetail && result is not null)
        {
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "title", "Actual total from the loaded worker records.");
            builder.AddContent(20, DetailSummary(result));
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(21, "span");
            builder.AddContent(22, WorkerCountLabel(RollupOf(session).ParticipantCount));
            builder.CloseElement();
        }
        builder.OpenElement(23, "a");
        // The timesheet link is built from the session identity. When the session has no
        // structured context, SessionOf fills that identity from the key fields.
        builder.AddAttribute(24, "href", WorkSessionNavigation.TimesheetsUri(SessionOf(session).Identity));
        builder.AddContent(25, "Open matching timesheets");
        builder.CloseElement();
        builder.CloseElement();

        // The order of checks matters: an in-flight load shows the loading card before the cache
        // is consulted. Then come a missing result, an error result, an empty worker list and
        // finally the table. A failed load is cached as an error result, so it stays on screen
        // until the next refresh clears the cache.
        if (loadingSessions.Contains(operationalKey))
        {
            builder.OpenComponent<StateCard>(26);
            builder.AddComponentParameter(27, "Title", "Loading workers");
            builder.AddComponentParameter(28, "Copy", "Loading time and performance for this session.");
            builder.CloseComponent();
        }
        else if (result is null)
        {
            builder.OpenComponent<StateCard>(29);
            builder.AddComponentParameter(30, "Title", "Worker detail unavailable");
            builder.AddComponentParameter(31, "Copy", "The session detail has not been loaded.");
            builder.CloseComponent();
        }
        else if (result.Errors.Length > 0)
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "host-error");
            builder.AddContent(34, string.Join(" ", result.Errors.Select(error => error.Message)));
            builder.CloseElement();
        }
        else if (result.Workers.Length == 0)
        {
            builder.OpenComponent<StateCard>(35);
            builder.AddComponentParameter(36, "Title", "No accessible workers");
            builder.AddComponentParameter(37, "Copy", "This session returned no worker rows for your employer access.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenRegion(38);
            RenderWorkers(builder, session, result);
            builder.CloseRegion();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Renders the export button, an attention banner when any worker needs attention, up to five
    /// rankings and one table row per worker, in result order.
    /// </summary>
    private void RenderWorkers(RenderTreeBuilder builder, WorkSessionSummary session, WorkSessionWorkersResult result)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "detail-toolbar detail-toolbar-actions");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "activity-action");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportWorkersAsync(session, result)));
        builder.AddContent(5, "CSV");
        builder.CloseElement();
        builder.CloseElement();

        if (result.Workers.Any(WorkerNeedsAttention))
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "participant-attention");
            builder.AddAttribute(8, "role", "status");
            builder.OpenElement(9, "strong");
            builder.AddContent(10, ParticipantAttentionHeading(result));
            builder.CloseElement();
            builder.AddMarkupContent(11, "<span>Review the highlighted packing events and worker timesheets before treating the session data as complete.</span>");
            builder.CloseElement();
        }

        if (result.Rankings.Length > 0)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "ranking-strip");
            // Only the first five rankings are shown, in the order the result supplies them.
            foreach (var ranking in result.Rankings.Take(5))
            {
                builder.OpenElement(14, "span");
                builder.OpenElement(15, "strong");
                builder.AddContent(16, "#");
                builder.AddContent(17, ranking.Rank);
                builder.AddContent(18, " ");
                builder.AddContent(19, ranking.Name);
                builder.CloseElement();
                builder.AddContent(20, FormatDecimal(ranking.UnitsPerHour));
                builder.AddContent(21, " ");
                builder.AddContent(22, ranking.UnitName);
                builder.AddContent(23, " per hour");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "worker-table-wrap");
        builder.OpenElement(26, "table");
        builder.AddAttribute(27, "class", "worker-table");
        builder.AddMarkupContent(28, "<thead><tr><th>Worker</th><th>Contractor</th><th>Time</th><th>Hours</th><th>Production</th><th>Rate</th><th>Status</th></tr></thead>");
        builder.OpenElement(29, "tbody");
        foreach (var worker in result.Workers)
        {
            // WorkTimeOf turns flat time fields into the contribution shape, so the time and hours
            // columns read a single form.
            var time = WorkTimeOf(worker);
            builder.OpenElement(30, "tr");
            builder.AddAttribute(31, "class", WorkerRowClass(worker));
            builder.OpenElement(32, "td");
            builder.OpenElement(33, "strong");
            builder.AddContent(34, ParticipantOf(worker).Name);
            builder.CloseElement();
            builder.OpenElement(35, "small");
            builder.AddContent(36, ParticipantLabel(worker));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(37, "td");
            builder.AddContent(38, ContractorLabel(worker));
            builder.CloseElement();
            builder.OpenElement(39, "td");
            builder.OpenElement(40, "span");
            builder.AddContent(41, FormatTimeRange(time));
            builder.CloseElement();
            builder.OpenElement(42, "small");
            builder.AddContent(43, TimeDetail(time));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(44, "td");
            builder.AddContent(45, FormatDecimal(time.HoursWorked));
            builder.CloseElement();
            builder.OpenElement(46, "td");
            builder.AddContent(47, FormatProduction(worker));
            builder.CloseElement();
            builder.OpenElement(48, "td");
            builder.AddContent(49, FormatRate(worker));
            builder.CloseElement();
            builder.OpenElement(50, "td");
            builder.AddAttribute(51, "class", "worker-data-cell");
            builder.OpenElement(52, "span");
            builder.AddAttribute(53, "class", WorkerDataClass(worker));
            builder.AddAttribute(54, "title", WorkerDataTitle(worker));
            builder.AddContent(55, WorkerDataLabel(worker));
            builder.CloseElement();
            // The detail line under the pill appears only for workers that need attention. It uses
            // the same test as the row class and the banner count.
            if (WorkerNeedsAttention(worker))
            {
                builder.OpenElement(56, "small");
                builder.AddContent(57, WorkerStatusDetail(worker));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Event subscriptions are made before the first refresh and removed in Dispose. A
    /// TargetSession narrows the window to its single work date before loading, so the target is
    /// looked for only on that day.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        WorkspaceSession.Changed += HandleContextChanged;
        OrganisationSelection.Changed += HandleContextChanged;
        if (TargetSession is not null)
        {
            targetNavigationActive = true;
            currentMode = ViewMode.LinkedSession;
            startDate = endDate = TargetSession.WorkDate;
        }
        await RefreshAsync();
    }

    /// <summary>
    /// Runs when sign-in or organisation selection changes. Because these events may be raised
    /// outside the renderer, both the refresh and the rerender go through InvokeAsync. The rerender
    /// is skipped once the component is disposed.
    /// </summary>
    private async void HandleContextChanged()
    {
        await InvokeAsync(RefreshAsync);
        if (!isDisposed)
            await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each window loader leaves linked-session mode and clears the selection before setting the
    /// window. As a result RefreshAsync neither reopens the target nor reloads a previously
    /// selected session.
    /// </summary>
    private Task LoadTodayAsync()
    {
        targetNavigationActive = false;
        ClearSelection();
        currentMode = ViewMode.Today;
        startDate = endDate = DateOnly.FromDateTime(DateTime.Today);
        return RefreshAsync();
    }

    private Task LoadCurrentWeekAsync()
    {
        targetNavigationActive = false;
        ClearSelection();
        currentMode = ViewMode.CurrentWeek;
        // The current week runs Monday to Sunday, as computed by StartOfWeek.
        startDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today));
        endDate = startDate.AddDays(6);
        return RefreshAsync();
    }

    private Task LoadLastWeekAsync()
    {
        targetNavigationActive = false;
        ClearSelection();
        currentMode = ViewMode.LastWeek;
        // Last week ends the day before this week's Monday. Example: on a Wednesday, StartOfWeek
        // gives the Monday two days earlier, so endDate is the Sunday before that Monday and
        // startDate is the Monday six days before that Sunday.
        endDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today)).AddDays(-1);
        startDate = endDate.AddDays(-6);
        return RefreshAsync();
    }

    /// <summary>
    /// Each call cancels polling and takes a new generation before anything else, so an earlier
    /// refresh or poll that resumes later sees a mismatch and drops its result. Example: refresh 1
    /// is waiting on the query when the user picks Last week and starts refresh 2. When refresh 1
    /// returns, its value 1 differs from 2, so it leaves the snapshot and isLoading to refresh 2.
    /// </summary>
    private async Task RefreshAsync()
    {
        CancelPolling();
        var generation = ++refreshGeneration;
        // Signed out: the page shows an empty snapshot for the window and stops here, with no
        // query and no polling.
        if (!WorkspaceSession.IsSignedIn)
        {
            snapshot = new WorkActivitySnapshot { StartDate = startDate, EndDate = endDate };
            ClearSelection();
            isLoading = false;
            return;
        }

        isLoading = true;
        statusMessage = null;
        // Drops worker detail from the previous window, so every session is fetched fresh after
        // this refresh.
        loadingSessions.Clear();
        workerResults.Clear();
        // Renders the loading state before the query is awaited.
        await InvokeAsync(StateHasChanged);

        try
        {
            var result = await LoadActivityAsync(CreateRequest());
            // A stale or disposed refresh leaves state untouched. The finally block also skips
            // clearing isLoading unless this is still the latest refresh.
            if (generation != refreshGeneration || isDisposed)
                return;

            // A failed result still produces a snapshot for the window, carrying one error with
            // the query's message or a default text. The page then shows the error instead of
            // keeping the previous data.
            snapshot = result is { Success: true, Value: not null }
                ? result.Value
                : new WorkActivitySnapshot
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    Errors = [new WorkActivityError { Message = result.Message ?? "Host activity could not be loaded." }]
                };

            // Target or selected detail loads inside the try block, so the loading state covers
            // that work as well.
            if (targetNavigationActive)
                await OpenTargetSessionAsync();
            else
                await LoadSelectedSessionAsync();
        }
        catch (Exception ex)
        {
            // Exceptions from a superseded refresh are ignored. Otherwise the exception message
            // becomes the snapshot's only error.
            if (generation != refreshGeneration || isDisposed)
                return;

            snapshot = new WorkActivitySnapshot
            {
                StartDate = startDate,
                EndDate = endDate,
                Errors = [new WorkActivityError { Message = ex.Message }]
            };
        }
        finally
        {
            if (generation == refreshGeneration)
                isLoading = false;
        }

        // Only the latest refresh of a live component starts polling, and it does so after
        // isLoading has been cleared.
        if (generation == refreshGeneration && !isDisposed)
            StartPollingIfNeeded(generation);
    }

    /// <summary>
    /// Linked-session loads ask only for the target's organisation. All other loads send an empty
    /// organisation list together with the home organisation code.
    /// </summary>
    private WorkActivityRequest CreateRequest() =>
        new()
        {
            StartDate = startDate,
            EndDate = endDate,
            HomeOrgCode = OrganisationSelection.Current?.Code,
            OrganisationCodes = targetNavigationActive && TargetSession is not null
                ? [TargetSession.OperationalKey.OrganisationCode]
                : []
        };

    private Task<Talredex.Result<WorkActivitySnapshot>> LoadActivityAsync(WorkActivityRequest request)
        => PageSettings.UseCachedSnapshots
            ? ActivityQuery.GetCachedActivityAsync(request)
            : ActivityQuery.GetActivityAsync(request);

    /// <summary>
    /// Polling runs only in cached mode and only while ShouldPoll reports unsettled data. The loop
    /// is not awaited; its token source is kept so CancelPolling can stop it.
    /// </summary>
    private void StartPollingIfNeeded(int generation)
    {
        if (!PageSettings.UseCachedSnapshots || !ShouldPoll(snapshot))
            return;

        pollCancellation = new CancellationTokenSource();
        _ = PollUntilSettledAsync(generation, pollCancellation.Token);
    }

    /// <summary>
    /// Each pass waits the clamped delay, flags polling, reloads the snapshot, and reopens the
    /// target or selected detail. A failed result leaves the snapshot unchanged, so the loop tries
    /// again while that snapshot still calls for polling. The loop ends when the snapshot settles,
    /// the token is cancelled, or a newer refresh takes over.
    /// </summary>
    private async Task PollUntilSettledAsync(int generation, CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested &&
                   generation == refreshGeneration &&
                   ShouldPoll(snapshot))
            {
                await Task.Delay(GetPollDelay(snapshot), cancellationToken);
                // Task.Delay already throws on cancellation. This check also covers a cancel that
                // arrives just as the delay completes.
                cancellationToken.ThrowIfCancellationRequested();
                isPolling = true;
                await InvokeAsync(StateHasChanged);

                var result = await LoadActivityAsync(CreateRequest());
                // Checked again after the request, because a refresh or disposal may have happened
                // while it was in flight.
                if (cancellationToken.IsCancellationRequested || generation != refreshGeneration || isDisposed)
                    break;

                if (result is { Success: true, Value: not null })
                {
                    snapshot = result.Value;
                    if (targetNavigationActive)
                        await OpenTargetSessionAsync();
                    else
                        await LoadSelectedSessionAsync();
                }

                isPolling = false;
                await InvokeAsync(StateHasChanged);
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
        }
        catch
        {
        }
        finally
        {
            // Cancellation and any other exception both end the loop without a message. The
            // polling indicator is cleared here on every exit.
            isPolling = false;
            if (!isDisposed)
                await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Polling continues while the read model reports a background refresh, a Partial or
    /// Assembling state, or any host still Assembling.
    /// </summary>
    private static bool ShouldPoll(WorkActivitySnapshot value)
        => value.Freshness.RefreshInProgress ||
           value.Freshness.State is ReadModelFreshnessState.Partial or ReadModelFreshnessState.Assembling ||
           value.Hosts.Any(host => host.Status == WorkActivityHostStatus.Assembling);

    /// <summary>
    /// Uses the snapshot's suggested delay, or the default when none is given, clamped to the
    /// configured range. Example with a range of 5 to 60 seconds: a suggested 2 seconds becomes 5,
    /// 90 becomes 60, and 20 is kept.
    /// </summary>
    private TimeSpan GetPollDelay(WorkActivitySnapshot value)
    {
        var delay = value.Freshness.SuggestedRetryDelay ?? PageSettings.DefaultPollDelay;
        return delay < PageSettings.MinimumPollDelay ? PageSettings.MinimumPollDelay :
            delay > PageSettings.MaximumPollDelay ? PageSettings.MaximumPollDelay :
            delay;
    }

    /// <summary>
    /// Cancel runs before Dispose so the running loop observes the cancellation. The field is then
    /// nulled, so a second call does nothing.
    /// </summary>
    private void CancelPolling()
    {
        pollCancellation?.Cancel();
        pollCancellation?.Dispose();
        pollCancellation = null;
        isPolling = false;
    }

    /// <summary>
    /// The key is set before any await, so the detail pane shows this session straight away. A
    /// cached result, including a cached error, is shown without fetching again.
    /// </summary>
    private async Task SelectSessionAsync(WorkSessionSummary session)
    {
        var identity = SessionOf(session).Identity;
        var operationalKey = identity.OperationalKey;
        selectedSessionKey = operationalKey;
        if (workerResults.ContainsKey(operationalKey))
            return;

        await LoadSessionWorkersAsync(session, identity, operationalKey);
    }

    /// <summary>
    /// Looks for the target by operational key among all hosts' sessions. When it is absent, the
    /// message depends on whether the snapshot is still being prepared, since a later poll may
    /// still bring it in.
    /// </summary>
    private async Task OpenTargetSessionAsync()
    {
        if (!targetNavigationActive || TargetSession is null)
            return;

        var targetSession = snapshot.Hosts
            .SelectMany(host => host.Sessions)
            .FirstOrDefault(candidate => SessionOperationalKey(candidate) == TargetSession.OperationalKey);
        if (targetSession is null)
        {
            statusMessage = ShouldPoll(snapshot)
                ? "Waiting for the linked session while Host Activity is prepared."
                : "The linked session was not present in the accessible Host Activity snapshot.";
            return;
        }

        statusMessage = $"Opened linked session: {SessionTitle(targetSession)}.";
        var targetIdentity = SessionOf(targetSession).Identity;
        var targetKey = targetIdentity.OperationalKey;
        selectedSessionKey = targetKey;
        if (!workerResults.ContainsKey(targetKey))
            await LoadSessionWorkersAsync(targetSession, targetIdentity, targetKey);
    }

    /// <summary>
    /// After a refresh or poll, loads detail for the selected session unless it is already cached
    /// or loading. A selection that is not in the new snapshot loads nothing and keeps its key.
    /// </summary>
    private async Task LoadSelectedSessionAsync()
    {
        if (SelectedSession is not { } session)
            return;

        var selectedKey = SessionOperationalKey(session);
        if (workerResults.ContainsKey(selectedKey) || loadingSessions.Contains(selectedKey))
            return;

        var identity = SessionOf(session).Identity;
        await LoadSessionWorkersAsync(session, identity, selectedKey);
    }

    private void ClearSelection()
    {
        selectedSessionKey = null;
    }

    /// <summary>
    /// Failures, whether returned or thrown, are stored as an error result tagged with the
    /// session's organisation and id, so the detail pane shows the message. The finally block
    /// removes the loading marker in every case.
    /// </summary>
    private async Task LoadSessionWorkersAsync(
        WorkSessionSummary session,
        WorkSessionIdentity identity,
        WorkSessionOperationalKey operationalKey)
    {
        loadingSessions.Add(operationalKey);
        try
        {
            var result = await ActivityQuery.GetSessionWorkersAsync(
                new WorkSessionWorkersRequest
                {
                    SessionIdentity = identity,
                    SessionKey = session.Key,
                    HomeOrgCode = OrganisationSelection.Current?.Code
                });

            workerResults[operationalKey] = result.Success && result.Value is not null
                ? result.Value
                : new WorkSessionWorkersResult
                {
                    SessionIdentity = identity,
                    SessionKey = session.Key,
                    Errors = [new WorkActivityError { OrganisationCode = session.Key.OrganisationCode, SessionId = session.Key.SessionId, Message = result.Message ?? "Worker detail could not be loaded." }]
                };
        }
        catch (Exception ex)
        {
            workerResults[operationalKey] = new WorkSessionWorkersResult
            {
                SessionIdentity = identity,
                SessionKey = session.Key,
                Errors = [new WorkActivityError { OrganisationCode = session.Key.OrganisationCode, SessionId = session.Key.SessionId, Message = ex.Message }]
            };
        }
        finally
        {
            loadingSessions.Remove(operationalKey);
        }
    }

    /// <summary>
    /// True only while linked-session mode is active, so the target highlight goes away once the
    /// user picks a window.
    /// </summary>
    private bool IsTargetSession(WorkSessionSummary session)
        => targetNavigationActive && TargetSession is not null &&
           SessionOperationalKey(session) == TargetSession.OperationalKey;

    /// <summary>
    /// Imports the download module once per component. The file name combines the identity's
    /// organisation code, the work date as year-month-day, and the source session id, or the source
    /// kind when there is no id.
    /// </summary>
    private async Task ExportWorkersAsync(WorkSessionSummary session, WorkSessionWorkersResult result)
    {
        exportModule ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/NorraRel.Work/workExport.js");
        var context = SessionOf(session);
        var sessionLabel = context.Identity.SourceSessionId ?? context.Identity.Source.Kind;
        var fileName = $"host-activity-{context.Identity.OrganisationCode}-{context.Identity.WorkDate:yyyy-MM-dd}-{sessionLabel}.csv";
        await exportModule.InvokeVoidAsync("downloadCsv", fileName, BuildCsv(result.Workers, context.Identity.WorkDate));
    }

    /// <summary>
    /// Writes ten fixed columns, then one column per output key that has a nonzero payable quantity
    /// for any worker, then one rate column. The workers are materialised once because they are
    /// enumerated for the columns, the rate header and the rows.
    /// </summary>
    private static string BuildCsv(IEnumerable<WorkSessionWorker> workers, DateOnly workDate)
    {
        var workerList = workers.ToArray();
        var outputColumns = BuildOutputColumns(workerList);
        var headers = new[]
        {
            "OrganisationCode",
            "Date",
            "EmployeeId",
            "Worker",
            "Contractor",
            "StartedAt",
            "FinishedAt",
            "HoursWorked",
            "LunchHours",
            "XP"
        }.Concat(outputColumns.Select(column => column.Header)).Concat([RateColumnHeader(workerList)]);
        var builder = new StringBuilder();
        // CsvEscape quotes every header and value, so commas inside names do not split fields.
        builder.AppendLine(string.Join(',', headers.Select(CsvEscape)));

        foreach (var worker in workerList)
        {
            var participant = ParticipantOf(worker);
            var time = WorkTimeOf(worker);
            var values = new[]
            {
                participant.Key.OrganisationCode,
                workDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                participant.Key.EmployeeId.ToString(CultureInfo.InvariantCulture),
                participant.Name,
                participant.Contractor?.Name ?? "",
                time.StartedAt?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "",
                time.FinishedAt?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "",
                FormatCsvDecimal(time.HoursWorked),
                FormatCsvDecimal(time.LunchHours),
                FormatExperienceHours(worker)
            }.Concat(outputColumns.Select(column => OutputQuantity(worker, column.Key)));
            // The rate is the worker's own common-measure rate, and it is blank when the worker's
            // outputs do not share a single measure.
            var rate = CommonMeasureRateOf(worker);
            values = values.Concat([rate is null ? "" : FormatCsvDecimal(rate.QuantityPerHour)]);
            builder.AppendLine(string.Join(',', values.Select(CsvEscape)));
        }

        return builder.ToString();
    }

    /// <summary>
    /// Wraps the field in double quotes and doubles any quote inside it. Example: ab"c becomes
    /// "ab""c".
    /// </summary>
    private static string CsvEscape(string value)
        => $"\"{value.Replace("\"", "\"\"")}\"";

    /// <summary>
    /// Gives at most two decimal places with trailing zeros dropped, in invariant culture. Example:
    /// 7.456 gives 7.46 and 3.00 gives 3.
    /// </summary>
    private static string FormatCsvDecimal(decimal value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Uses the value's invariant default formatting rather than the 0.## pattern. A null value
    /// gives an empty cell.
    /// </summary>
    private static string FormatExperienceHours(WorkSessionWorker worker)
        => worker.ExperienceHours?.ToString(CultureInfo.InvariantCulture) ?? "";

    /// <summary>
    /// Builds one column per distinct output key, skipping zero quantities, with the header taken
    /// from the first output seen for that key. Columns are sorted by header and then by key parts,
    /// so equal headers end up next to each other. Every duplicate after the first gets a numbered
    /// suffix. Example: two keys both headed Punnet become Punnet and Punnet (2).
    /// </summary>
    private static CsvOutputColumn[] BuildOutputColumns(IEnumerable<WorkSessionWorker> workers)
    {
        var columns = workers
            .SelectMany(worker => PerformanceOf(worker).PayableOutputs)
            .Where(output => output.Quantity != decimal.Zero)
            .GroupBy(output => output.Key)
            .Select(group =>
            {
                var output = group.First();
                var header = OutputColumnHeader(output.UnitName, output.MeasureName);
                return new CsvOutputColumn(group.Key, header);
            })
            .OrderBy(column => column.Header, StringComparer.OrdinalIgnoreCase)
            .ThenBy(column => column.Key.SourceSystem, StringComparer.OrdinalIgnoreCase)
            .ThenBy(column => column.Key.UnitId, StringComparer.OrdinalIgnoreCase)
            .ThenBy(column => column.Key.MeasureId, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // Counting is case-insensitive, like the header sort, so Punnet and punnet are treated as
        // duplicates.
        var seen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        return columns.Select(column =>
        {
            seen.TryGetValue(column.Header, out var existing);
            seen[column.Header] = existing + 1;
            return existing == 0
                ? column
                : column with { Header = $"{column.Header} ({existing + 1})" };
        }).ToArray();
    }

    /// <summary>
    /// Sums every payable output of the worker that has this key, since one key can appear more
    /// than once. The cell is blank when the worker has no such output.
    /// </summary>
    private static string OutputQuantity(
        WorkSessionWorker worker,
        WorkOutputKey key)
    {
        var matching = PerformanceOf(worker).PayableOutputs.Where(output => output.Key == key).ToArray();
        return matching.Length > 0
            ? matching.Sum(output => output.Quantity).ToString(CultureInfo.InvariantCulture)
            : "";
    }

    private sealed record CsvOutputColumn(
        WorkOutputKey Key,
        string Header);

    private sealed record CommonMeasureRate(
        decimal QuantityPerHour,
        string MeasureName);

    /// <summary>
    /// Examples: unit Punnet with measure Kg gives Punnet (Kg); a unit and measure that are equal
    /// give just Punnet. With no unit, the header is the measure, or Output when both are blank.
    /// </summary>
    private static string OutputColumnHeader(
        string unitName,
        string measureName)
    {
        if (string.IsNullOrWhiteSpace(unitName))
            return string.IsNullOrWhiteSpace(measureName) ? "Output" : measureName;

        return !string.IsNullOrWhiteSpace(measureName) &&
               !string.Equals(unitName, measureName, StringComparison.OrdinalIgnoreCase)
            ? $"{unitName} ({measureName})"
            : unitName;
    }

    /// <summary>
    /// Names the rate column after the one measure shared by all workers' nonzero outputs. Example:
    /// measure tray becomes trays, then Trays, giving TraysPerHour. With no common measure the
    /// header is UnitsPerHour.
    /// </summary>
    private static string RateColumnHeader(IEnumerable<WorkSessionWorker> workers)
    {
        var measureName = CommonMeasureName(workers.SelectMany(worker => PerformanceOf(worker).PayableOutputs));
        return string.IsNullOrWhiteSpace(measureName)
            ? "UnitsPerHour"
            : $"{PascalCase(PluralMeasureName(measureName))}PerHour";
    }

    /// <summary>
    /// Supplied output rates take priority: when any exist, the result comes only from them and is
    /// null if they do not share one measure. Otherwise the summed nonzero payable outputs are
    /// divided by hours worked. Example: 120 and 30 of one measure over 10 hours gives 15. Zero or
    /// negative hours gives null.
    /// </summary>
    private static CommonMeasureRate? CommonMeasureRateOf(WorkSessionWorker worker)
    {
        var performance = PerformanceOf(worker);
        if (performance.OutputRates.Length > 0)
            return CommonMeasureRateFromRates(performance.OutputRates);

        var hoursWorked = WorkTimeOf(worker).HoursWorked;
        if (hoursWorked <= 0)
            return null;

        var outputs = performance.PayableOutputs
            .Where(output => output.Quantity != decimal.Zero)
            .ToArray();
        var measureName = CommonMeasureName(outputs);
        return string.IsNullOrWhiteSpace(measureName)
            ? null
            : new CommonMeasureRate(outputs.Sum(output => output.Quantity) / hoursWorked, measureName);
    }

    /// <summary>
    /// Adds up the nonzero rates, but only when they all share one measure name.
    /// </summary>
    private static CommonMeasureRate? CommonMeasureRateFromRates(
        IEnumerable<WorkOutputRate> rates)
    {
        var rateList = rates.Where(rate => rate.QuantityPerHour != decimal.Zero).ToArray();
        var measureName = CommonMeasureName(rateList);
        return string.IsNullOrWhiteSpace(measureName)
            ? null
            : new CommonMeasureRate(rateList.Sum(rate => rate.QuantityPerHour), measureName);
    }

    private static string? CommonMeasureName(IEnumerable<WorkPayableOutput> outputs)
        => CommonMeasureName(outputs.Where(output => output.Quantity != decimal.Zero)
            .Select(output => output.MeasureName));

    private static string? CommonMeasureName(IEnumerable<WorkOutputRate> rates)
        => CommonMeasureName(rates.Where(rate => rate.QuantityPerHour != decimal.Zero)
            .Select(rate => rate.MeasureName));

    /// <summary>
    /// Returns a name only when exactly one distinct, trimmed, non-blank name remains, compared
    /// case-insensitively. Example: kg and KG give kg; kg and tray give null; an empty input gives
    /// null.
    /// </summary>
    private static string? CommonMeasureName(IEnumerable<string> measureNames)
    {
        var names = measureNames.Where(value => !string.IsNullOrWhiteSpace(value))
            .Select(value => value.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
        return names.Length == 1 ? names[0] : null;
    }

    /// <summary>
    /// Splits on spaces and common punctuation, then upper-cases the first letter of each part and
    /// leaves the rest unchanged. Example: punnet (small) gives PunnetSmall.
    /// </summary>
    private static string PascalCase(string value)
        => string.Concat(value.Split(
                [' ', '-', '_', '/', '\\', '.', '(', ')'],
                StringSplitOptions.RemoveEmptyEntries)
            .Select(part => char.ToUpperInvariant(part[0]) + (part.Length == 1 ? "" : part[1..])));

    /// <summary>
    /// Applies a small set of English plural rules. Examples: kg gives kgs; boxes stays unchanged
    /// because it ends in s; berry gives berries; tray gives trays because a vowel comes before the
    /// y; punch gives punches.
    /// </summary>
    private static string PluralMeasureName(string? measureName)
    {
        if (string.IsNullOrWhiteSpace(measureName))
            return measureName ?? "";

        var value = measureName.Trim();
        if (string.Equals(value, "kg", StringComparison.OrdinalIgnoreCase))
            return "kgs";
        if (value.EndsWith("s", StringComparison.OrdinalIgnoreCase))
            return value;
        if (value.EndsWith("y", StringComparison.OrdinalIgnoreCase) && value.Length > 1 &&
            !"aeiou".Contains(char.ToLowerInvariant(value[^2])))
        {
            return value[..^1] + "ies";
        }

        return value.EndsWith("ch", StringComparison.OrdinalIgnoreCase) ||
               value.EndsWith("sh", StringComparison.OrdinalIgnoreCase) ||
               value.EndsWith("x", StringComparison.OrdinalIgnoreCase) ||
               value.EndsWith("z", StringComparison.OrdinalIgnoreCase)
            ? value + "es"
            : value + "s";
    }

    private static string RateMeasureLabel(string? measureName) =>
        PluralMeasureName(measureName).ToLowerInvariant();

    /// <summary>
    /// A worker whose participant key has employee id zero and no organisation code gets a
    /// participant built from the worker's flat fields. That participant has no organisation code
    /// and no contractor.
    /// </summary>
    private static WorkParticipantIdentity ParticipantOf(WorkSessionWorker worker) =>
        worker.Participant.Key.EmployeeId != 0 || !string.IsNullOrWhiteSpace(worker.Participant.Key.OrganisationCode)
            ? worker.Participant
            : new WorkParticipantIdentity
            {
                Key = new WorkParticipantKey { EmployeeId = worker.EmployeeId },
                WorkerId = worker.WorkerId,
                HomeEmployeeId = worker.HomeEmployeeId,
                Name = worker.Name,
                Employer = worker.Employer
            };

    /// <summary>
    /// Example: organisation ABC, employee 42 and worker 7 give ABC/42 · Worker 7. Without an
    /// organisation code the label is 42 · Worker 7.
    /// </summary>
    private static string ParticipantLabel(WorkSessionWorker worker)
    {
        var participant = ParticipantOf(worker);
        var employeeLabel = string.IsNullOrWhiteSpace(participant.Key.OrganisationCode)
            ? participant.Key.EmployeeId.ToString(CultureInfo.InvariantCulture)
            : $"{participant.Key.OrganisationCode}/{participant.Key.EmployeeId}";
        return participant.WorkerId.HasValue
            ? $"{employeeLabel} · Worker {participant.WorkerId}"
            : employeeLabel;
    }

    /// <summary>
    /// Blank when there is no contractor. Otherwise it shows the contractor name, or the numeric id
    /// when the name is blank.
    /// </summary>
    private static string ContractorLabel(WorkSessionWorker worker)
    {
        var contractor = ParticipantOf(worker).Contractor;
        return contractor is null
            ? ""
            : !string.IsNullOrWhiteSpace(contractor.Name)
                ? contractor.Name
                : contractor.ContractorId.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Sessions are compared by the operational key of the identity from SessionOf, so sessions
    /// without a structured context still get a key.
    /// </summary>
    private static WorkSessionOperationalKey SessionOperationalKey(WorkSessionSummary session) =>
        SessionOf(session).Identity.OperationalKey;

    /// <summary>
    /// Searches all hosts' sessions in the current snapshot by key. The result is null when no key
    /// is set or the key is no longer present.
    /// </summary>
    private WorkSessionSummary? SelectedSession =>
        selectedSessionKey is null
            ? null
            : snapshot.Hosts.SelectMany(host => host.Sessions)
                .FirstOrDefault(session => SessionOperationalKey(session) == selectedSessionKey);

    private bool IsSelected(WorkSessionSummary session)
        => selectedSessionKey is not null && SessionOperationalKey(session) == selectedSessionKey;

    /// <summary>
    /// Classes are combined; for example, a selected target row gets session-row is-target-session
    /// is-selected.
    /// </summary>
    private string SessionRowClass(WorkSessionSummary session)
    {
        var classes = new List<string> { "session-row" };
        if (IsTargetSession(session))
            classes.Add("is-target-session");
        if (IsSelected(session))
            classes.Add("is-selected");
        return string.Join(" ", classes);
    }

    private string ModeClass(ViewMode mode) => currentMode == mode ? "is-active" : "";

    /// <summary>
    /// Weeks start on Monday. DayOfWeek counts Sunday as 0, so adding 6 and taking modulo 7 gives
    /// the days since Monday: Monday 0, Wednesday 2, Sunday 6.
    /// </summary>
    private static DateOnly StartOfWeek(DateOnly date)
    {
        var offset = ((int)date.DayOfWeek + 6) % 7;
        return date.AddDays(-offset);
    }

    /// <summary>
    /// Falls back to the organisation code when the name is blank.
    /// </summary>
    private static string HostName(OrganisationWorkActivityResult host) =>
        string.IsNullOrWhiteSpace(host.Organisation.Name)
            ? host.Organisation.Code
            : host.Organisation.Name;

    /// <summary>
    /// Loaded hosts show their session count. Any status not listed falls through to Unavailable.
    /// </summary>
    private static string HostStatusText(OrganisationWorkActivityResult host) => host.Status switch
    {
        WorkActivityHostStatus.Loaded => $"{host.Summary.SessionCount} sessions",
        WorkActivityHostStatus.NoActivity => "No activity",
        WorkActivityHostStatus.Unsupported => "Unsupported",
        WorkActivityHostStatus.Assembling => "Preparing",
        WorkActivityHostStatus.NotAvailable => "Not available",
        _ => "Unavailable"
    };

    /// <summary>
    /// Loaded and NoActivity share the ok style. Every status other than those two and Assembling
    /// is styled as a warning.
    /// </summary>
    private static string HostPillClass(WorkActivityHostStatus status) => status switch
    {
        WorkActivityHostStatus.Loaded => "host-pill host-pill-ok",
        WorkActivityHostStatus.NoActivity => "host-pill host-pill-ok",
        WorkActivityHostStatus.Assembling => "host-pill host-pill-pending",
        _ => "host-pill host-pill-warn"
    };

    /// <summary>
    /// Assembling and any other state not listed use the preparing style.
    /// </summary>
    private string FreshnessClass => snapshot.Freshness.State switch
    {
        ReadModelFreshnessState.Fresh => "activity-freshness is-fresh",
        ReadModelFreshnessState.Stale or ReadModelFreshnessState.Partial => "activity-freshness is-stale",
        ReadModelFreshnessState.Failed or ReadModelFreshnessState.NotAvailable => "activity-freshness is-unavailable",
        _ => "activity-freshness is-preparing"
    };

    private string FreshnessLabel => snapshot.Freshness.State switch
    {
        ReadModelFreshnessState.Fresh => "Up to date",
        ReadModelFreshnessState.Stale => "Recent data",
        ReadModelFreshnessState.Partial => "Partly updated",
        ReadModelFreshnessState.Failed => "Update unavailable",
        ReadModelFreshnessState.NotAvailable => "Not available",
        _ => "Preparing activity"
    };

    /// <summary>
    /// Shows the data time converted to local time and formatted in the current culture as day,
    /// short month and 12-hour clock. It adds a note when a background refresh is running.
    /// </summary>
    private string FreshnessDetail
    {
        get
        {
            var dataDetail = snapshot.Freshness.DataAsOf is null
                ? "No cached activity is available yet."
                : $"Data as of {snapshot.Freshness.DataAsOf.Value.ToLocalTime():d MMM, h:mm tt}.";
            return snapshot.Freshness.RefreshInProgress ? $"{dataDetail} Refreshing in the background." : dataDetail;
        }
    }

    /// <summary>
    /// Joins the work date as day and short month, the division name or code, and the location name
    /// with dots, skipping blank parts.
    /// </summary>
    private static string SessionContext(WorkSessionSummary session)
    {
        var context = SessionOf(session);
        var division = string.IsNullOrWhiteSpace(context.Division.Name)
            ? context.Division.Code
            : context.Division.Name;
        var parts = new[]
        {
            context.Identity.WorkDate.ToString("dd MMM", CultureInfo.InvariantCulture),
            division,
            context.Location.Name
        };
        return string.Join(" · ", parts.Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    private static string SessionTitle(WorkSessionSummary session)
    {
        var context = SessionOf(session);
        return string.IsNullOrWhiteSpace(context.Title) ? context.Activity.Name : context.Title;
    }

    /// <summary>
    /// A rollup with Unknown coverage, zero participants and zero hours worked is treated as
    /// missing, and one is built from the session's flat fields. Worker count becomes the
    /// participant count, and work modes map to payment modes, with anything other than Hourly
    /// counted as piecework. Total hours are used as both clocked and worked.
    /// </summary>
    private static WorkSessionRollup RollupOf(WorkSessionSummary session)
    {
        if (session.Rollup.Coverage != WorkSessionRollupCoverage.Unknown ||
            session.Rollup.ParticipantCount != 0 ||
            session.Rollup.Time.HoursWorked != 0)
        {
            return session.Rollup;
        }

        return new WorkSessionRollup
        {
            Coverage = WorkSessionRollupCoverage.SourceSummary,
            ParticipantCount = session.WorkerCount,
            PaymentModes = session.WorkModes
                .Select(mode => mode == WorkMode.Hourly ? WorkPaymentMode.Hourly : WorkPaymentMode.Piecework)
                .Distinct()
                .ToArray(),
            Time = new WorkSessionTimeRollup { HoursClocked = session.Time.TotalHours, HoursWorked = session.Time.TotalHours, IsEstimated = session.Time.IsEstimated },
            Quality = session.Time.IsEstimated ? WorkSessionRollupQuality.Estimated : WorkSessionRollupQuality.Reliable
        };
    }

    /// <summary>
    /// Uses the same missing-rollup test as for sessions. The fallback counts every worker record
    /// and sums the workers' own flat time figures.
    /// </summary>
    private static WorkSessionRollup RollupOf(WorkSessionWorkersResult result)
    {
        if (result.Rollup.Coverage != WorkSessionRollupCoverage.Unknown ||
            result.Rollup.ParticipantCount != 0 ||
            result.Rollup.Time.HoursWorked != 0)
        {
            return result.Rollup;
        }

        return new WorkSessionRollup
        {
            Coverage = WorkSessionRollupCoverage.AccessibleContributions,
            ParticipantCount = result.Workers.Length,
            Time = new WorkSessionTimeRollup
            {
                HoursClocked = result.Workers.Sum(worker => worker.Time.HoursClocked),
                HoursWorked = result.Workers.Sum(worker => worker.Time.HoursWorked),
                LunchHours = result.Workers.Sum(worker => worker.Time.LunchHours)
            },
            HasPayableOutputTotals = true,
            Quality = WorkSessionRollupQuality.Reliable
        };
    }

    private static bool HasUsableWorkerDetail(WorkSessionWorkersResult? result)
        => result is not null && result.Errors.Length == 0 && result.Workers.Length > 0;

    private static string WorkerCountLabel(int count)
        => count == 1 ? "1 worker" : $"{count} workers";

    /// <summary>
    /// Example: 12 worker records · 86.5 h · 340 Punnet + 20 Tray Kg. The outputs part is left out
    /// when the rollup has none.
    /// </summary>
    private static string DetailSummary(WorkSessionWorkersResult result)
    {
        var rollup = RollupOf(result);
        var outputs = rollup.PayableOutputs
            .Select(output => $"{FormatDecimal(output.Quantity)} {OutputLabel(output.UnitName, output.MeasureName)}")
            .ToArray();

        return string.Join(
            " · ",
            new[]
            {
                $"{rollup.ParticipantCount} worker records",
                $"{FormatDecimal(rollup.Time.HoursWorked)} h",
                outputs.Length == 0 ? "" : string.Join(" + ", outputs)
            }.Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    private static bool WorkerNeedsAttention(WorkSessionWorker worker)
    {
        // A worker is flagged either by the data completeness state or by an activity state of
        // Incomplete or NeedsReview. The row style, the banner count and the status detail all
        // use this same test.
        var dataState = worker.DataCompleteness?.State;
        // When DataCompleteness is null, dataState is null and only the activity state decides.
        return dataState == WorkSessionDataCompletenessState.NeedsAttention ||
               worker.ActivityStatus.State is WorkParticipantActivityState.Incomplete or WorkParticipantActivityState.NeedsReview;
    }

    private static string ParticipantAttentionHeading(WorkSessionWorkersResult result)
    {
        var count = result.Workers.Count(WorkerNeedsAttention);
        return count == 1 ? "1 worker needs attention" : $"{count} workers need attention";
    }

    private static string WorkerRowClass(WorkSessionWorker worker)
        => WorkerNeedsAttention(worker) ? "worker-row-attention" : "";

    /// <summary>
    /// A NeedsAttention data state takes priority over the activity state. With no recognised
    /// activity state, the label is Resolved for complete data and Not assessed otherwise.
    /// </summary>
    private static string WorkerDataLabel(WorkSessionWorker worker)
    {
        if (worker.DataCompleteness?.State == WorkSessionDataCompletenessState.NeedsAttention)
            return "Needs attention";

        return worker.ActivityStatus.State switch
        {
            WorkParticipantActivityState.Ongoing => "Ongoing",
            WorkParticipantActivityState.Finished => "Finished",
            WorkParticipantActivityState.Incomplete => "Incomplete",
            WorkParticipantActivityState.NeedsReview => "Needs review",
            _ => worker.DataCompleteness?.State == WorkSessionDataCompletenessState.Complete ? "Resolved" : "Not assessed"
        };
    }

    /// <summary>
    /// Follows the same order of checks as WorkerDataLabel, so the pill's colour matches its text.
    /// </summary>
    private static string WorkerDataClass(WorkSessionWorker worker)
    {
        if (worker.DataCompleteness?.State == WorkSessionDataCompletenessState.NeedsAttention)
            return "worker-data worker-data-attention";

        return worker.ActivityStatus.State switch
        {
            WorkParticipantActivityState.Ongoing => "worker-data worker-data-ongoing",
            WorkParticipantActivityState.Finished => "worker-data worker-data-complete",
            WorkParticipantActivityState.Incomplete or WorkParticipantActivityState.NeedsReview => "worker-data worker-data-attention",
            _ => worker.DataCompleteness?.State == WorkSessionDataCompletenessState.Complete
                ? "worker-data worker-data-complete"
                : "worker-data worker-data-unknown"
        };
    }

    /// <summary>
    /// The tooltip shows each issue as message, suggested action and evidence time joined by
    /// dashes, with issues joined by dots. With no issues it repeats the label.
    /// </summary>
    private static string WorkerDataTitle(WorkSessionWorker worker)
    {
        var issues = worker.DataCompleteness?.Issues ?? [];
        if (issues.Length > 0)
        {
            return string.Join(" · ", issues.Select(issue =>
                string.Join(" — ", new[]
                {
                    issue.Message,
                    issue.SuggestedAction,
                    issue.EvidenceAt is null ? "" : $"Evidence: {issue.EvidenceAt:dd MMM HH:mm zzz}"
                }.Where(value => !string.IsNullOrWhiteSpace(value)))));
        }

        return WorkerDataLabel(worker);
    }

    /// <summary>
    /// Issue text is used when present. Otherwise Incomplete and NeedsReview get fixed guidance,
    /// and other states get nothing.
    /// </summary>
    private static string WorkerStatusDetail(WorkSessionWorker worker)
    {
        var issueText = string.Join(" ", (worker.DataCompleteness?.Issues ?? []).Select(issue => $"{issue.Message} {issue.SuggestedAction}"));
        if (!string.IsNullOrWhiteSpace(issueText))
            return issueText;

        return worker.ActivityStatus.State switch
        {
            WorkParticipantActivityState.Incomplete => "A finish time is still required.",
            WorkParticipantActivityState.NeedsReview => "Review this worker's time records.",
            _ => ""
        };
    }

    /// <summary>
    /// A lifecycle with Unknown state, Unknown basis and no determined time is treated as missing,
    /// and one is derived from the session's IsActive flag instead.
    /// </summary>
    private static WorkSessionLifecycle LifecycleOf(WorkSessionSummary session)
    {
        var context = SessionOf(session);
        return context.Lifecycle.State == WorkSessionLifecycleState.Unknown &&
               context.Lifecycle.DeterminedAt is null &&
               context.Lifecycle.Basis == WorkSessionStatusBasis.Unknown
            ? WorkSessionLifecycle.FromLegacyIsActive(context.IsActive)
            : context.Lifecycle;
    }

    private static string LifecycleLabel(WorkSessionSummary session) => LifecycleOf(session).State switch
    {
        WorkSessionLifecycleState.NotStarted => "Not started",
        WorkSessionLifecycleState.Underway => "Ongoing",
        WorkSessionLifecycleState.Indeterminate => "Check status",
        WorkSessionLifecycleState.Ended => "Ended",
        _ => "Unknown"
    };

    private static string LifecycleClass(WorkSessionSummary session) => LifecycleOf(session).State switch
    {
        WorkSessionLifecycleState.Underway => "session-lifecycle session-lifecycle-underway",
        WorkSessionLifecycleState.Indeterminate => "session-lifecycle session-lifecycle-indeterminate",
        WorkSessionLifecycleState.Ended => "session-lifecycle session-lifecycle-ended",
        _ => "session-lifecycle session-lifecycle-unknown"
    };

    /// <summary>
    /// The tooltip joins basis, reason, last evidence time and determined time, leaving out each
    /// part that is unknown or missing.
    /// </summary>
    private static string LifecycleTitle(WorkSessionSummary session)
    {
        var lifecycle = LifecycleOf(session);
        var parts = new[]
        {
            lifecycle.Basis == WorkSessionStatusBasis.Unknown ? "" : $"Basis: {lifecycle.Basis}",
            LifecycleEvidenceLabel(lifecycle),
            lifecycle.LastEvidenceAt is null ? "" : $"Last evidence: {lifecycle.LastEvidenceAt:dd MMM HH:mm zzz}",
            lifecycle.DeterminedAt is null ? "" : $"Determined: {lifecycle.DeterminedAt:dd MMM HH:mm zzz}"
        };
        return string.Join(" · ", parts.Where(part => !string.IsNullOrWhiteSpace(part)));
    }

    private static string LifecycleParticipationLabel(WorkSessionLifecycle lifecycle)
    {
        var participation = lifecycle.Participation;
        return participation is null
            ? ""
            : $"Participants: {participation.OngoingParticipantCount} ongoing, {participation.FinishedParticipantCount} finished, {participation.UnresolvedParticipantCount} unresolved";
    }

    /// <summary>
    /// Only participation marked as mixed shows the pill.
    /// </summary>
    private static bool ShouldShowParticipationSignal(WorkSessionSummary session)
    {
        var participation = LifecycleOf(session).Participation;
        return participation is { IsMixed: true };
    }

    private static string ParticipationLabel(WorkSessionSummary session)
    {
        return LifecycleOf(session).Participation is { } participation
            ? ParticipationOngoingLabel(session, participation.OngoingParticipantCount)
            : "";
    }

    private static string ParticipationTitle(WorkSessionSummary session)
        => LifecycleParticipationLabel(LifecycleOf(session));

    /// <summary>
    /// A missing completeness is replaced by a new default instance, so callers below read a value
    /// rather than null.
    /// </summary>
    private static WorkSessionDataCompleteness CompletenessOf(WorkSessionSummary session)
        => SessionOf(session).DataCompleteness ?? new WorkSessionDataCompleteness();

    /// <summary>
    /// In the list, the completeness warning appears only for indeterminate or ended sessions that
    /// need attention, so ongoing sessions are not flagged.
    /// </summary>
    private static bool ShouldShowListCompletenessWarning(WorkSessionSummary session)
    {
        var lifecycleState = LifecycleOf(session).State;
        var meaningfulLifecycle = lifecycleState is WorkSessionLifecycleState.Indeterminate or WorkSessionLifecycleState.Ended;
        return meaningfulLifecycle &&
               CompletenessOf(session).State == WorkSessionDataCompletenessState.NeedsAttention;
    }

    /// <summary>
    /// The detail header also shows NeedsAttention for ongoing sessions, and shows Data complete
    /// once the session is no longer underway.
    /// </summary>
    private static bool ShouldShowDetailCompletenessSignal(WorkSessionSummary session)
    {
        var completeness = CompletenessOf(session).State;
        return completeness == WorkSessionDataCompletenessState.NeedsAttention ||
               (completeness == WorkSessionDataCompletenessState.Complete &&
                LifecycleOf(session).State != WorkSessionLifecycleState.Underway);
    }

    /// <summary>
    /// Example: an unresolved count of 1 gives 1 unresolved and 3 gives 3 unresolved. A null or
    /// zero count gives Data needs attention.
    /// </summary>
    private static string CompletenessLabel(WorkSessionSummary session)
    {
        var completeness = CompletenessOf(session);
        return completeness.State switch
        {
            WorkSessionDataCompletenessState.NeedsAttention => completeness.UnresolvedParticipantCount switch
            {
                1 => "1 unresolved",
                > 1 and { } count => $"{count} unresolved",
                _ => "Data needs attention"
            },
            WorkSessionDataCompletenessState.Complete => "Data complete",
            _ => "Data status unknown"
        };
    }

    private static string CompletenessClass(WorkSessionSummary session)
    {
        return CompletenessOf(session).State switch
        {
            WorkSessionDataCompletenessState.Complete => "session-completeness session-completeness-complete",
            WorkSessionDataCompletenessState.NeedsAttention => "session-completeness session-completeness-attention",
            _ => "session-completeness session-completeness-unknown"
        };
    }

    /// <summary>
    /// Once assessment exists, missing counts read as zero. Example: 2 resolved, 1 unresolved,
    /// followed by the reason and the determined time when present, all joined by dots.
    /// </summary>
    private static string CompletenessTitle(WorkSessionSummary session)
    {
        var completeness = CompletenessOf(session);
        var countText = completeness.AssessedParticipantCount is null
            ? "Participant completeness not assessed"
            : $"{completeness.ResolvedParticipantCount ?? 0} resolved, {completeness.UnresolvedParticipantCount ?? 0} unresolved";
        var reason = string.IsNullOrWhiteSpace(completeness.ReasonCode)
            ? ""
            : "Reason: " + CompletenessReasonLabel(completeness.ReasonCode);
        var determined = completeness.DeterminedAt is null ? "" : $"Determined: {completeness.DeterminedAt:dd MMM HH:mm zzz}";
        return string.Join(" · ", new[] { countText, reason, determined }.Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    /// <summary>
    /// Known reason codes get fixed wording. Any other code has its hyphens turned into spaces; for
    /// example, new-rule becomes new rule.
    /// </summary>
    private static string CompletenessReasonLabel(string? reasonCode) => reasonCode switch
    {
        "participant-completeness-not-assessed" => "participant completeness not assessed",
        "no-participant-evidence" => "no participant evidence",
        "unresolved-participants" => "one or more participant records are unresolved",
        "all-participants-resolved" => "all assessed participant records are resolved",
        "session-in-progress" => "session is still in progress",
        _ => reasonCode?.Replace('-', ' ') ?? ""
    };

    private static string ParticipationOngoingLabel(WorkSessionSummary session, int count)
    {
        // The wording of the ongoing count depends on the session's source table: packing,
        // timesheets, or anything else.
        if (session.Key.SourceTable is WorkSessionSourceTable.PackingPunnet or WorkSessionSourceTable.PackingTray)
            return count == 1 ? "1 likely still packing" : $"{count} likely still packing";

        return session.Key.SourceTable == WorkSessionSourceTable.Timesheet
            ? count == 1 ? "1 still clocked on" : $"{count} still clocked on"
            : count == 1 ? "1 participant ongoing" : $"{count} participants ongoing";
    }

    /// <summary>
    /// Takes reason codes from the evidence list and falls back to the single reason code. Blanks
    /// and exact duplicates are removed, and the labels are joined with plus signs.
    /// </summary>
    private static string LifecycleEvidenceLabel(WorkSessionLifecycle lifecycle)
    {
        IEnumerable<string> reasonCodes;
        if (lifecycle.Evidence.Length > 0)
            reasonCodes = lifecycle.Evidence.Select(evidence => evidence.ReasonCode);
        else
            reasonCodes = string.IsNullOrWhiteSpace(lifecycle.ReasonCode) ? [] : [lifecycle.ReasonCode!];

        var reasons = reasonCodes
            .Where(reason => !string.IsNullOrWhiteSpace(reason))
            .Distinct()
            .Select(LifecycleReasonLabel)
            .ToArray();

        return reasons.Length == 0
            ? ""
            : "Reason: " + string.Join(" + ", reasons);
    }

    /// <summary>
    /// Codes not listed are shown with their hyphens replaced by spaces.
    /// </summary>
    private static string LifecycleReasonLabel(string reasonCode) => reasonCode switch
    {
        "prior-work-date" => "prior work date",
        "explicit-session-finish" => "explicit session finish",
        "clock-off-threshold" => "clock-off threshold reached",
        "inactive-one-hour" => "no evidence for one hour",
        "inactive-two-hours" => "no evidence for two hours",
        "open-time-record" => "worker time still open",
        "stale-minority-open-times" => "most workers finished more than one hour ago; remaining open times need checking",
        "recent-time-evidence" => "recent worker time",
        "recent-pick-evidence" => "recent picking output",
        "recent-pack-evidence" => "recent packing output",
        "recent-pack-issue-evidence" => "recent packing issue",
        "packer-clocked-on" => "packer clocked on",
        "all-packers-clocked-off" => "all packers clocked off",
        "recent-pack-tray-evidence" => "recent tray packing output",
        "recent-piece-evidence" => "recent piecework output",
        "multiple-active-sources" => "multiple active work sources",
        "all-work-components-ended" => "all work components ended",
        "farmdb-composite-evidence" => "multiple source rules",
        _ => reasonCode.Replace('-', ' ')
    };

    /// <summary>
    /// A session whose context has neither an organisation code nor a source system gets a context
    /// rebuilt from its key and flat fields. The source kind and native code come from the source
    /// table's name and number. A session id of zero or below leaves the source session id null.
    /// </summary>
    private static WorkSessionContext SessionOf(WorkSessionSummary session) => !string.IsNullOrWhiteSpace(session.Session.Identity.OrganisationCode) || !string.IsNullOrWhiteSpace(session.Session.Identity.Source.System)
        ? session.Session
        : new WorkSessionContext
        {
            Identity = new WorkSessionIdentity
            {
                OrganisationCode = session.Key.OrganisationCode,
                Source = new WorkSessionSource { System = "FarmDb", Kind = session.Key.SourceTable.ToString(), NativeCode = ((int)session.Key.SourceTable).ToString(CultureInfo.InvariantCulture) },
                SourceSessionId = session.Key.SessionId > 0 ? session.Key.SessionId.ToString(CultureInfo.InvariantCulture) : null,
                WorkDate = DateOnly.FromDateTime(session.Key.WorkDate),
                Title = session.Title,
                DivisionCode = session.DivisionCode,
                LocationId = session.LocationId?.ToString(CultureInfo.InvariantCulture),
                ActivityId = session.ActivityId?.ToString(CultureInfo.InvariantCulture)
            },
            Title = session.Title,
            Activity = new WorkSessionActivity { Id = session.ActivityId?.ToString(CultureInfo.InvariantCulture) ?? "", Name = session.Title },
            Location = new WorkSessionLocation { Id = session.LocationId?.ToString(CultureInfo.InvariantCulture) ?? "" },
            Division = new WorkSessionDivision { Code = session.DivisionCode, Name = session.DivisionName },
            StartedAt = session.StartedAt,
            FinishedAt = session.FinishedAt,
            IsActive = session.IsActive
        };

    /// <summary>
    /// Time with no segments, Missing state and zero clocked and worked hours is treated as missing
    /// and rebuilt from the flat time fields. With a start or a finish, a single segment is made:
    /// Open without a finish, Complete with one. With neither, the time is Missing and has no
    /// segments.
    /// </summary>
    private static WorkTimeContribution WorkTimeOf(WorkSessionWorker worker)
    {
        if (worker.WorkTime.Segments.Length > 0 ||
            worker.WorkTime.State != WorkTimeState.Missing ||
            worker.WorkTime.HoursClocked != 0 ||
            worker.WorkTime.HoursWorked != 0)
            return worker.WorkTime;

        var hasBoundary = worker.Time.StartedAt is not null || worker.Time.FinishedAt is not null;
        var mode = worker.Time.IsPaidHourly ? WorkPaymentMode.Hourly : WorkPaymentMode.Piecework;
        return new WorkTimeContribution
        {
            Segments = hasBoundary
            ? [new WorkTimeSegment
            {
                // A boundary counts as recorded only when the worker clocked on or off; otherwise
                // its provenance is Unknown.
                Start = new WorkTimeBoundary { At = worker.Time.StartedAt, Provenance = worker.Time.ClockedOn ? WorkTimeBoundaryProvenance.Recorded : WorkTimeBoundaryProvenance.Unknown },
                Finish = new WorkTimeBoundary { At = worker.Time.FinishedAt, Provenance = worker.Time.ClockedOff ? WorkTimeBoundaryProvenance.Recorded : WorkTimeBoundaryProvenance.Unknown },
                HoursClocked = worker.Time.HoursClocked,
                HoursWorked = worker.Time.HoursWorked,
                LunchHours = worker.Time.LunchHours,
                PaymentMode = mode,
                State = worker.Time.FinishedAt is null ? WorkTimeState.Open : WorkTimeState.Complete,
                Quality = WorkTimeQuality.Reliable
            }]
            : [],
            StartedAt = worker.Time.StartedAt,
            FinishedAt = worker.Time.FinishedAt,
            HoursClocked = worker.Time.HoursClocked,
            HoursWorked = worker.Time.HoursWorked,
            LunchHours = worker.Time.LunchHours,
            PaymentModes = hasBoundary ? [mode] : [],
            State = hasBoundary ? worker.Time.FinishedAt is null ? WorkTimeState.Open : WorkTimeState.Complete : WorkTimeState.Missing,
            Quality = WorkTimeQuality.Reliable
        };
    }

    /// <summary>
    /// Blank when there is no start. A null or default finish shows Open, as in 07:30–Open.
    /// </summary>
    private static string FormatTimeRange(WorkTimeContribution time)
    {
        if (time.StartedAt is null)
            return "";
        var end = time.FinishedAt is { } finish && finish != default ? finish.ToString("HH:mm", CultureInfo.InvariantCulture) : "Open";
        return $"{time.StartedAt:HH:mm}–{end}";
    }

    /// <summary>
    /// Example: 1 segment · hourly · Open. Estimated appears only when the state is neither Open
    /// nor Invalid.
    /// </summary>
    private static string TimeDetail(WorkTimeContribution time)
    {
        if (time.Segments.Length == 0)
            return "No time segments";

        var segmentText = time.Segments.Length == 1 ? "1 segment" : $"{time.Segments.Length} segments";
        var modes = string.Join(" + ", time.PaymentModes.Select(ModeLabel));
        var state = time.State switch
        {
            WorkTimeState.Open => "Open",
            WorkTimeState.Invalid => "Needs review",
            _ => time.Quality == WorkTimeQuality.Estimated ? "Estimated" : ""
        };
        return string.Join(" · ", new[] { segmentText, modes, state }.Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    private static string ModeLabel(WorkPaymentMode mode) => mode switch
    {
        WorkPaymentMode.Hourly => "hourly",
        WorkPaymentMode.Piecework => "piecework",
        _ => "unknown"
    };

    private static string FormatProduction(WorkSessionWorker worker)
    {
        var outputs = PerformanceOf(worker).PayableOutputs;
        return outputs.Length == 0
            ? ""
            : string.Join(" · ", outputs.Select(output => $"{FormatDecimal(output.Quantity)} {OutputLabel(output.UnitName, output.MeasureName)}"));
    }

    /// <summary>
    /// Performance with no outputs, rates or ratios is treated as missing and rebuilt from
    /// piecework unit totals. Payable outputs keep only positive payable quantities, and measured
    /// outputs group units by id and name. An output rate is created only when there is exactly one
    /// payable output and a positive units-per-hour figure.
    /// </summary>
    private static WorkPerformanceContribution PerformanceOf(WorkSessionWorker worker)
    {
        if (worker.Performance.MeasuredOutputs.Length > 0 ||
            worker.Performance.PayableOutputs.Length > 0 ||
            worker.Performance.OutputRates.Length > 0 ||
            worker.Performance.PieceworkValuePerHour is not null ||
            worker.Performance.ProductivityRatio is not null)
        {
            return worker.Performance;
        }

        var payableOutputs = worker.Piecework.Units
            .Where(unit => unit.PayableQuantity > decimal.Zero)
            .Select(unit => new WorkPayableOutput { Key = LegacyOutputKey(unit), UnitName = unit.UnitName, MeasureName = unit.VariantName ?? "", Quantity = unit.PayableQuantity })
            .ToArray();
        var outputRates = payableOutputs.Length == 1 && worker.Piecework.UnitsPerHour is > 0
            ? new[] { new WorkOutputRate { Key = payableOutputs[0].Key, UnitName = payableOutputs[0].UnitName, MeasureName = payableOutputs[0].MeasureName, QuantityPerHour = worker.Piecework.UnitsPerHour.Value } }
            : [];
        return new WorkPerformanceContribution
        {
            MeasuredOutputs = worker.Piecework.Units.GroupBy(unit => new { unit.UnitId, unit.UnitName }).Select(group => new WorkMeasuredOutput { SourceSystem = "FarmDb", UnitId = group.Key.UnitId?.ToString(CultureInfo.InvariantCulture) ?? group.Key.UnitName, UnitName = group.Key.UnitName, Measurements = group.Select(unit => new WorkOutputMeasurement { Key = LegacyOutputKey(unit), MeasureName = unit.VariantName ?? "", Quantity = unit.Quantity }).ToArray() }).ToArray(),
            PayableOutputs = payableOutputs,
            OutputRates = outputRates,
            PieceworkValuePerHour = worker.Piecework.PieceValuePerHour,
            ProductivityRatio = worker.Piecework.ProductivityScore
        };
    }

    /// <summary>
    /// The unit id falls back to the unit name, and the measure id falls back to pay-by, then
    /// variant name, then empty, so units without ids still get a key.
    /// </summary>
    private static WorkOutputKey LegacyOutputKey(WorkPieceUnitTotal unit) => new()
    {
        SourceSystem = "FarmDb",
        UnitId = unit.UnitId?.ToString(CultureInfo.InvariantCulture) ?? unit.UnitName,
        MeasureId = unit.PayBy ?? unit.VariantName ?? ""
    };

    /// <summary>
    /// Example: Tray with Kg gives Tray Kg. When the measure is blank or equal to the unit, only
    /// the unit is shown.
    /// </summary>
    private static string OutputLabel(string? unitName, string? measureName) =>
        !string.IsNullOrWhiteSpace(measureName) && !string.Equals(unitName, measureName, StringComparison.OrdinalIgnoreCase)
            ? $"{unitName} {measureName}"
            : unitName ?? "";

    /// <summary>
    /// Uses the common-measure rate first, for example 15 kgs per hour. Otherwise it shows an
    /// hourly pay rate such as $25/hr for hourly workers with a rate set. Failing both, it is
    /// blank.
    /// </summary>
    private static string FormatRate(WorkSessionWorker worker)
    {
        if (CommonMeasureRateOf(worker) is { } commonRate)
            return $"{FormatDecimal(commonRate.QuantityPerHour)} {RateMeasureLabel(commonRate.MeasureName)} per hour";

        return WorkTimeOf(worker).PaymentModes.Contains(WorkPaymentMode.Hourly) && worker.Time.HourlyRate is not null
            ? "$" + FormatDecimal(worker.Time.HourlyRate.Value) + "/hr"
            : "";
    }

    private static string FormatDecimal(decimal value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// A second call returns at once. It marks the component disposed so loads and polls that
    /// resume later stop, cancels polling, and unsubscribes from context events.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
            return;

        isDisposed = true;
        CancelPolling();
        WorkspaceSession.Changed -= HandleContextChanged;
        OrganisationSelection.Changed -= HandleContextChanged;
    }

    /// <summary>
    /// Runs the synchronous teardown first, then releases the export module if one was imported.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        Dispose();
        if (exportModule is not null)
            await exportModule.DisposeAsync();
    }
}
