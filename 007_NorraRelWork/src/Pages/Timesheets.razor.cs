/*
 * Renders the /timesheets page: it loads timesheet records for a date window across host
 * organisations, then lets the user filter, inspect and export them as CSV. Every load goes
 * through RefreshAsync, which replaces the snapshot field as a whole. Host options, visible rows,
 * counts and labels are all recomputed from snapshot and the filter fields on each render.
 * Query-string values can name one linked session. OnInitializedAsync resolves them into
 * targetSession and narrows the window to that session's date and host, and MatchesFilters keeps
 * only rows tied to that session until a preset, Refresh or the banner button leaves that mode.
 * Changed events from the workspace session and the organisation selection trigger reloads, and
 * disposal detaches them and releases the lazily imported JavaScript export module.
 */
using Talredex;
using Talredex.Work.Activity;
using Talredex.Work.Sessions;
using Talredex.Work.Time;
using Talredex.Work.Timesheets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Services;
using NorraRel.Work.Navigation;
using System.Globalization;
using System.Text;

namespace NorraRel.Work.Pages;

/// <summary>
/// Renders accessible host-level timesheets for the signed-in workspace.
/// </summary>
[Route("/timesheets")]
public class Timesheets : ComponentBase, IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Attribute name added with no value to every element the page renders. The same literal also
    /// appears inside the raw markup strings passed to AddMarkupContent below. If it is changed
    /// here, it must be changed in those strings as well, or the elements written as markup will no
    /// longer carry the attribute that styling is keyed to.
    /// </summary>
    private const string CssScope = "b-tobig8my22";

    /// <summary>
    /// The nine query-string properties below describe one linked session. They are read once, in
    /// OnInitializedAsync, through WorkSessionNavigation.ResolveTarget. When that call yields null,
    /// the page opens in normal mode. Later changes to these properties are not read again by this
    /// component.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "organisation")]
    public string? TargetOrganisationCode { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "source-system")]
    public string? TargetSourceSystem { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "source-kind")]
    public string? TargetSourceKind { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "source-session")]
    public string? TargetSourceSessionId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "work-date")]
    public string? TargetWorkDate { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "title")]
    public string? TargetSessionTitle { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "division")]
    public string? TargetDivisionCode { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "location")]
    public string? TargetLocationId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "activity")]
    public string? TargetActivityId { get; set; }

    /// <summary>
    /// Filled by dependency injection before OnInitializedAsync runs; the null! initialisers only
    /// satisfy nullable analysis.
    /// </summary>
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    /// <summary>
    /// Its Current code is sent as HomeOrgCode on every query, and its Changed event causes a
    /// reload through HandleContextChanged.
    /// </summary>
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = null!;
    /// <summary>
    /// IsSignedIn gates both what BuildRenderTree shows and whether RefreshAsync queries at all;
    /// its Changed event also causes a reload.
    /// </summary>
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = null!;
    [Inject] private IWorkTimesheetQuery TimesheetQuery { get; set; } = null!;

    /// <summary>
    /// The last loaded result. RefreshAsync only ever replaces it with a new object and never edits
    /// it in place, so the derived properties below always read Records, Hosts, Errors and Summary
    /// from the same load.
    /// </summary>
    private WorkTimesheetSnapshot snapshot = new();
    /// <summary>
    /// Decides which preset button carries the is-active class. Editing either date or pressing
    /// Refresh switches it to Custom.
    /// </summary>
    private ViewPreset preset = ViewPreset.Today;
    /// <summary>
    /// The date window sent with each query, starting on today's local date. The week presets set
    /// endDate to startDate plus six days, so both ends are inclusive. RefreshAsync refuses to
    /// query when endDate is earlier than startDate.
    /// </summary>
    private DateOnly startDate = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly endDate = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Sent as IncludeDeleted on the next query. Ticking the checkbox alone does not reload; a
    /// preset or the Refresh button must run first.
    /// </summary>
    private bool includeDeleted;
    /// <summary>
    /// True while a query is in flight. It disables the toolbar buttons and the banner button, and
    /// it replaces the table with the loading card.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Operational key of the single record whose evidence row is expanded, or null. Only one
    /// record can be expanded at a time. RefreshAsync clears this key when the new snapshot no
    /// longer holds a record with that key.
    /// </summary>
    private WorkTimesheetOperationalKey? openEvidenceKey;
    /// <summary>
    /// Set together from the query string and reset together by ExitSessionNavigation and
    /// ClearSessionNavigationAsync. The session filter, the organisation restriction and the banner
    /// apply only while both are set.
    /// </summary>
    private WorkSessionNavigationTarget? targetSession;
    private bool sessionNavigationActive;
    /// <summary>
    /// Client-side filters applied by MatchesFilters to records that are already loaded; an empty
    /// or whitespace value means no filter. The time and processing values hold enum member names,
    /// taken from the option values of the selects.
    /// </summary>
    private string selectedHostCode = "";
    private string employeeSearch = "";
    private string selectedTimeState = "";
    private string selectedProcessingState = "";
    /// <summary>
    /// Imported on the first CSV export and reused by later exports; DisposeAsync releases it.
    /// </summary>
    private IJSObjectReference? exportModule;

    /// <summary>
    /// Shown in the hero card. Outside a load it reports the window and HostCount, which falls back
    /// to codes found on records and errors when the snapshot lists no hosts.
    /// </summary>
    private string WindowSummary => isLoading
        ? "Loading accessible host records."
        : $"{startDate:dd MMM} to {endDate:dd MMM} across {HostCount} host organisation(s).";

    /// <summary>
    /// Builds "organisation · date · system/kind · identifier" for the linked-session banner. The
    /// identifier is the session id when present, otherwise the title. The banner checks
    /// targetSession itself before rendering, so the empty branch is only a fallback.
    /// </summary>
    private string TargetSessionLabel => targetSession is { } target
        ? $"{target.OperationalKey.OrganisationCode} · {target.WorkDate:dd MMM yyyy} · {target.OperationalKey.SourceSystem}/{target.OperationalKey.SourceKind} · {TargetSessionIdentifier(target.OperationalKey)}"
        : "";

    /// <summary>
    /// Recomputed on every access. BuildRenderTree reads this several times per render, and each
    /// read runs MatchesFilters over all loaded records again. The order of snapshot.Records is
    /// kept.
    /// </summary>
    private WorkTimesheetRecord[] VisibleRecords =>
        snapshot.Records.Where(MatchesFilters).ToArray();

    /// <summary>
    /// Totals for the filtered rows, rebuilt from VisibleRecords on each access. The hero card
    /// instead shows snapshot.Summary, so the two hours figures differ whenever filters hide rows.
    /// </summary>
    private WorkTimesheetSummary VisibleSummary =>
        WorkTimesheetSummaryAssembler.FromRecords(VisibleRecords);

    /// <summary>
    /// Merges hosts listed in snapshot.Hosts with organisation codes found on records, so a record
    /// whose host is missing from Hosts can still be filtered. Options are grouped by code ignoring
    /// case. In each group the entry whose label differs from its code wins, so a real name beats a
    /// bare code; Hosts entries come first and win ties. For example, a host ("ab", "North Farm")
    /// and a record with "AB" give one option with code "ab" and label "North Farm". Blank codes
    /// are dropped, and the options are sorted by label.
    /// </summary>
    private HostOption[] AvailableHosts =>
        snapshot.Hosts
            .Select(host => new HostOption(host.Organisation.Code, string.IsNullOrWhiteSpace(host.Organisation.Name) ? host.Organisation.Code : host.Organisation.Name))
            .Concat(snapshot.Records.Select(record => new HostOption(record.Identity.OrganisationCode, record.Identity.OrganisationCode)))
            .Where(host => !string.IsNullOrWhiteSpace(host.Code))
            .GroupBy(host => host.Code, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.OrderByDescending(host => !string.Equals(host.Code, host.Label, StringComparison.OrdinalIgnoreCase)).First())
            .OrderBy(host => host.Label, StringComparer.OrdinalIgnoreCase)
            .ToArray();

    /// <summary>
    /// When snapshot.Hosts is empty, this counts distinct non-blank organisation codes across
    /// records and errors, ignoring case. Errors without a code add nothing, so a lone date-order
    /// error gives zero. Otherwise it uses Hosts.Length as given.
    /// </summary>
    private int HostCount =>
        snapshot.Hosts.Length == 0
            ? snapshot.Records.Select(record => record.Identity.OrganisationCode).Concat(snapshot.Errors.Select(error => error.OrganisationCode ?? ""))
                .Where(code => !string.IsNullOrWhiteSpace(code)).Distinct(StringComparer.OrdinalIgnoreCase).Count()
            : snapshot.Hosts.Length;

    /// <summary>
    /// Builds the whole page on every render. The sequence numbers are fixed literals that the
    /// renderer uses to match nodes between renders, so each must keep its own number rather than
    /// be renumbered by position. Loop bodies reuse the same numbers for every item. Sections
    /// appear in this order: title and hero; then either the sign-in card or the toolbar; host
    /// errors; host statuses; the linked-session banner; filters; the summary strip; and one state
    /// card or the records table.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Timesheets")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "timesheet-shell");
        builder.AddAttribute(6, CssScope);
        builder.OpenComponent<PageHero>(7);
        builder.AddComponentParameter(8, "Kicker", "Work");
        builder.AddComponentParameter(9, "Title", "Timesheets");
        builder.AddComponentParameter(10, "Subtitle", "Worker time records across the host organisations connected to your employer.");
        // The aside card reports hours from snapshot.Summary, which covers the whole loaded
        // window, not only the rows left after filtering.
        builder.AddAttribute(11, "Aside", (RenderFragment)(aside =>
        {
            aside.OpenComponent<PageAsideCard>(12);
            aside.AddComponentParameter(13, "Eyebrow", "Hours worked");
            aside.AddComponentParameter(14, "Value", FormatDecimal(snapshot.Summary.HoursWorked));
            aside.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(16, "p");
                card.AddAttribute(17, CssScope);
                card.AddContent(18, WindowSummary);
                card.CloseElement();
            }));
            aside.CloseComponent();
        }));
        builder.CloseComponent();

        // When signed out, only the sign-in card follows the hero. RefreshAsync also leaves the
        // snapshot empty in that state, so the hero shows no loaded data.
        if (!WorkspaceSession.IsSignedIn)
        {
            builder.OpenComponent<StateCard>(19);
            builder.AddComponentParameter(20, "Title", "Sign in first");
            builder.AddComponentParameter(21, "Copy", WorkspaceSession.StatusMessage);
            builder.AddComponentParameter(22, "ActionHref", "/login");
            builder.AddComponentParameter(23, "ActionLabel", "Open Sign In");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(24, "section");
            builder.AddAttribute(25, "class", "timesheet-toolbar");
            builder.AddAttribute(26, "aria-label", "Timesheet date window");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "window-presets");
            builder.AddAttribute(30, CssScope);
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", PresetClass(ViewPreset.Today));
            // Each preset button runs its loader. The loader leaves linked-session mode, sets the
            // window and reloads. All three buttons are disabled while isLoading is true.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadTodayAsync));
            builder.AddAttribute(34, "disabled", isLoading);
            builder.AddAttribute(35, CssScope);
            builder.AddContent(36, "Today");
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n");
            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", PresetClass(ViewPreset.CurrentWeek));
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadCurrentWeekAsync));
            builder.AddAttribute(41, "disabled", isLoading);
            builder.AddAttribute(42, CssScope);
            builder.AddContent(43, "This week");
            builder.CloseElement();
            builder.AddMarkupContent(44, "\n");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", PresetClass(ViewPreset.LastWeek));
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadLastWeekAsync));
            builder.AddAttribute(48, "disabled", isLoading);
            builder.AddAttribute(49, CssScope);
            builder.AddContent(50, "Last week");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "date-fields");
            builder.AddAttribute(54, CssScope);
            builder.OpenElement(55, "label");
            builder.AddAttribute(56, CssScope);
            builder.AddContent(57, "From ");
            builder.OpenElement(58, "input");
            builder.AddAttribute(59, "type", "date");
            // Bound through StartDateInput rather than the field, so that picking a date also
            // switches the preset to Custom. The yyyy-MM-dd invariant format matches the value
            // format of an HTML date input. Choosing a date does not reload on its own.
            builder.AddAttribute(60, "value", BindConverter.FormatValue(StartDateInput, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(61, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly value) => StartDateInput = value, StartDateInput, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Marks the binder above as the handler that updates the value attribute, which
            // two-way binding needs so the renderer and the browser agree on the current value.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(62, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(63, "\n");
            builder.OpenElement(64, "label");
            builder.AddAttribute(65, CssScope);
            builder.AddContent(66, "To ");
            builder.OpenElement(67, "input");
            builder.AddAttribute(68, "type", "date");
            builder.AddAttribute(69, "value", BindConverter.FormatValue(EndDateInput, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The end date is bound through EndDateInput for the same reason as the start date. An
            // end date earlier than the start only shows an error on the next load; it is not
            // blocked here.
            builder.AddAttribute(70, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly value) => EndDateInput = value, EndDateInput, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(71, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(72, "\n");
            builder.OpenElement(73, "label");
            builder.AddAttribute(74, "class", "deleted-toggle");
            builder.AddAttribute(75, CssScope);
            builder.OpenElement(76, "input");
            builder.AddAttribute(77, "type", "checkbox");
            builder.AddAttribute(78, "checked", BindConverter.FormatValue(includeDeleted));
            // Only sets includeDeleted; the new value takes effect on the next load.
            builder.AddAttribute(79, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => includeDeleted = value, includeDeleted));
            builder.SetUpdatesAttributeName("checked");
            builder.AddAttribute(80, CssScope);
            builder.CloseElement();
            builder.AddContent(81, " Include deleted");
            builder.CloseElement();
            builder.AddMarkupContent(82, "\n");
            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "class", "timesheet-action");
            // RefreshCustomAsync applies the edited dates and the include-deleted flag. The button
            // label switches to Loading while a load runs.
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshCustomAsync));
            builder.AddAttribute(86, "disabled", isLoading);
            builder.AddAttribute(87, CssScope);
            builder.AddContent(88, isLoading ? "Loading" : "Refresh");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Errors without an organisation code are labelled "Timesheets". The date-order error
            // and the query-failure errors built in RefreshAsync have no code, so they fall into
            // this case.
            if (snapshot.Errors.Length != 0)
            {
                builder.OpenElement(89, "section");
                builder.AddAttribute(90, "class", "timesheet-errors");
                builder.AddAttribute(91, "aria-label", "Timesheet host errors");
                builder.AddAttribute(92, CssScope);
                foreach (var error in snapshot.Errors)
                {
                    builder.OpenElement(93, "div");
                    builder.AddAttribute(94, CssScope);
                    builder.OpenElement(95, "strong");
                    builder.AddAttribute(96, CssScope);
                    builder.AddContent(97, error.OrganisationCode ?? "Timesheets");
                    builder.CloseElement();
                    builder.OpenElement(98, "span");
                    builder.AddAttribute(99, CssScope);
                    builder.AddContent(100, error.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // One pill per host in the snapshot. HostStatusClass picks the colour and
            // HostStatusLabel picks the text.
            if (snapshot.Hosts.Length != 0)
            {
                builder.OpenElement(101, "section");
                builder.AddAttribute(102, "class", "timesheet-hosts");
                builder.AddAttribute(103, "aria-label", "Timesheet hosts");
                builder.AddAttribute(104, CssScope);
                foreach (var host in snapshot.Hosts)
                {
                    builder.OpenElement(105, "span");
                    builder.AddAttribute(106, "class", HostStatusClass(host.Status));
                    builder.AddAttribute(107, CssScope);
                    builder.OpenElement(108, "strong");
                    builder.AddAttribute(109, CssScope);
                    builder.AddContent(110, HostName(host));
                    builder.CloseElement();
                    builder.AddMarkupContent(111, "\n");
                    builder.AddContent(112, HostStatusLabel(host));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Shown only in linked-session mode. Its button leaves that mode but keeps the current
            // one-day window, which is where the "Show all for this date" wording comes from.
            if (sessionNavigationActive && targetSession is not null)
            {
                builder.OpenElement(113, "section");
                builder.AddAttribute(114, "class", "session-filter-message");
                builder.AddAttribute(115, "aria-label", "Linked session filter");
                builder.AddAttribute(116, CssScope);
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, CssScope);
                builder.AddMarkupContent(119, "<strong b-tobig8my22>Linked session</strong>\n");
                builder.OpenElement(120, "span");
                builder.AddAttribute(121, CssScope);
                builder.AddContent(122, TargetSessionLabel);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(123, "\n");
                builder.OpenElement(124, "button");
                builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSessionNavigationAsync));
                builder.AddAttribute(126, "disabled", isLoading);
                builder.AddAttribute(127, CssScope);
                builder.AddContent(128, "Show all for this date");
                builder.CloseElement();
                builder.CloseElement();
            }

            // The filter bar appears only when records were loaded. The filter values themselves
            // stay in their fields across loads and apply again once records return.
            if (snapshot.Records.Length != 0)
            {
                builder.OpenElement(129, "section");
                builder.AddAttribute(130, "class", "timesheet-filters");
                builder.AddAttribute(131, "aria-label", "Timesheet filters");
                builder.AddAttribute(132, CssScope);
                builder.OpenElement(133, "label");
                builder.AddAttribute(134, CssScope);
                builder.AddMarkupContent(135, "\nHost\n");
                builder.OpenElement(136, "select");
                // Options come from AvailableHosts, and the first option, with an empty value,
                // means all hosts. RefreshAsync clears selectedHostCode when a reload drops that
                // host from the options.
                builder.AddAttribute(137, "value", BindConverter.FormatValue(selectedHostCode));
                builder.AddAttribute(138, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => selectedHostCode = value!, selectedHostCode));
                builder.SetUpdatesAttributeName("value");
                builder.AddAttribute(139, CssScope);
                builder.OpenElement(140, "option");
                // Attribute with no value, so the option's value is empty, which MatchesFilters
                // treats as no host filter.
                builder.AddAttribute(141, "value");
                builder.AddAttribute(142, CssScope);
                builder.AddContent(143, "All hosts");
                builder.CloseElement();
                foreach (var host in AvailableHosts)
                {
                    builder.OpenElement(144, "option");
                    builder.AddAttribute(145, "value", host.Code);
                    builder.AddAttribute(146, CssScope);
                    builder.AddContent(147, host.Label);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(148, "\n");
                builder.OpenElement(149, "label");
                builder.AddAttribute(150, "class", "employee-filter");
                builder.AddAttribute(151, CssScope);
                builder.AddMarkupContent(152, "\nEmployee or worker\n");
                builder.OpenElement(153, "input");
                builder.AddAttribute(154, "type", "search");
                builder.AddAttribute(155, "placeholder", "Name, Employee ID, Worker ID");
                builder.AddAttribute(156, "value", BindConverter.FormatValue(employeeSearch));
                // Bound to oninput rather than onchange, so the table narrows on each keystroke.
                builder.AddAttribute(157, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => employeeSearch = value!, employeeSearch));
                builder.SetUpdatesAttributeName("value");
                builder.AddAttribute(158, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(159, "\n");
                builder.OpenElement(160, "label");
                builder.AddAttribute(161, CssScope);
                builder.AddMarkupContent(162, "\nTime state\n");
                builder.OpenElement(163, "select");
                builder.AddAttribute(164, "value", BindConverter.FormatValue(selectedTimeState));
                builder.AddAttribute(165, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => selectedTimeState = value!, selectedTimeState));
                builder.SetUpdatesAttributeName("value");
                builder.AddAttribute(166, CssScope);
                builder.OpenElement(167, "option");
                builder.AddAttribute(168, "value");
                builder.AddAttribute(169, CssScope);
                builder.AddContent(170, "All states");
                builder.CloseElement();
                builder.AddMarkupContent(171, "\n");
                builder.OpenElement(172, "option");
                // Option values are WorkTimeState member names, compared with the record's
                // State.ToString() ignoring case. The value Invalid is labelled Questionable to
                // match TimeStateLabel.
                builder.AddAttribute(173, "value", "Complete");
                builder.AddAttribute(174, CssScope);
                builder.AddContent(175, "Complete");
                builder.CloseElement();
                builder.AddMarkupContent(176, "\n");
                builder.OpenElement(177, "option");
                builder.AddAttribute(178, "value", "Open");
                builder.AddAttribute(179, CssScope);
                builder.AddContent(180, "Open");
                builder.CloseElement();
                builder.AddMarkupContent(181, "\n");
                builder.OpenElement(182, "option");
                builder.AddAttribute(183, "value", "Invalid");
                builder.AddAttribute(184, CssScope);
                builder.AddContent(185, "Questionable");
                builder.CloseElement();
                builder.AddMarkupContent(186, "\n");
                builder.OpenElement(187, "option");
                builder.AddAttribute(188, "value", "Missing");
                builder.AddAttribute(189, CssScope);
                builder.AddContent(190, "Missing");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(191, "\n");
                builder.OpenElement(192, "label");
                builder.AddAttribute(193, CssScope);
                builder.AddMarkupContent(194, "\nProcessing\n");
                builder.OpenElement(195, "select");
                builder.AddAttribute(196, "value", BindConverter.FormatValue(selectedProcessingState));
                builder.AddAttribute(197, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => selectedProcessingState = value!, selectedProcessingState));
                builder.SetUpdatesAttributeName("value");
                builder.AddAttribute(198, CssScope);
                builder.OpenElement(199, "option");
                builder.AddAttribute(200, "value");
                builder.AddAttribute(201, CssScope);
                builder.AddContent(202, "All processing");
                builder.CloseElement();
                builder.AddMarkupContent(203, "\n");
                builder.OpenElement(204, "option");
                // Option values are WorkTimesheetProcessingState member names, compared the same
                // way as the time state.
                builder.AddAttribute(205, "value", "Unassigned");
                builder.AddAttribute(206, CssScope);
                builder.AddContent(207, "Unassigned");
                builder.CloseElement();
                builder.AddMarkupContent(208, "\n");
                builder.OpenElement(209, "option");
                builder.AddAttribute(210, "value", "PayRunAssigned");
                builder.AddAttribute(211, CssScope);
                builder.AddContent(212, "Pay run assigned");
                builder.CloseElement();
                builder.AddMarkupContent(213, "\n");
                builder.OpenElement(214, "option");
                builder.AddAttribute(215, "value", "Deleted");
                builder.AddAttribute(216, CssScope);
                builder.AddContent(217, "Deleted");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(218, "\n");
                builder.OpenElement(219, "div");
                builder.AddAttribute(220, "class", "filter-actions");
                builder.AddAttribute(221, CssScope);
                builder.OpenElement(222, "button");
                builder.AddAttribute(223, "class", "filter-reset");
                // Clears only the four client-side filters. The date window, include-deleted and
                // any linked-session filter stay as they are.
                builder.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
                builder.AddAttribute(225, CssScope);
                builder.AddContent(226, "Reset");
                builder.CloseElement();
                builder.AddMarkupContent(227, "\n");
                builder.OpenElement(228, "button");
                builder.AddAttribute(229, "class", "timesheet-action");
                builder.AddAttribute(230, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportVisibleAsync));
                // Disabled when filtering leaves no rows. ExportVisibleAsync repeats the same
                // check.
                builder.AddAttribute(231, "disabled", VisibleRecords.Length == 0);
                builder.AddAttribute(232, CssScope);
                builder.AddContent(233, "CSV");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The summary strip is rendered in every signed-in state, including during a load and
            // when nothing is loaded, and it then shows figures for zero rows.
            builder.OpenComponent<SummaryStrip>(234);
            builder.AddAttribute(235, "ChildContent", (RenderFragment)(strip =>
            {
                strip.OpenComponent<SummaryStat>(236);
                strip.AddComponentParameter(237, "Label", "Visible rows");
                // Counts every visible row, deleted ones included. The other figures come from
                // WorkTimesheetSummaryAssembler over the same rows.
                strip.AddComponentParameter(238, "Value", VisibleRecords.Length.ToString(CultureInfo.InvariantCulture));
                strip.CloseComponent();
                strip.AddMarkupContent(239, "\n");
                strip.OpenComponent<SummaryStat>(240);
                strip.AddComponentParameter(241, "Label", "Employees");
                strip.AddComponentParameter(242, "Value", VisibleSummary.ParticipantCount.ToString(CultureInfo.InvariantCulture));
                strip.CloseComponent();
                strip.AddMarkupContent(243, "\n");
                strip.OpenComponent<SummaryStat>(244);
                strip.AddComponentParameter(245, "Label", "Hours worked");
                strip.AddComponentParameter(246, "Value", FormatDecimal(VisibleSummary.HoursWorked));
                strip.CloseComponent();
                strip.AddMarkupContent(247, "\n");
                strip.OpenComponent<SummaryStat>(248);
                strip.AddComponentParameter(249, "Label", "Open");
                strip.AddComponentParameter(250, "Value", VisibleSummary.OpenRecordCount.ToString(CultureInfo.InvariantCulture));
                strip.CloseComponent();
                strip.AddMarkupContent(251, "\n");
                strip.OpenComponent<SummaryStat>(252);
                strip.AddComponentParameter(253, "Label", "Questionable");
                strip.AddComponentParameter(254, "Value", VisibleSummary.QuestionableRecordCount.ToString(CultureInfo.InvariantCulture));
                strip.CloseComponent();
            }));
            builder.CloseComponent();

            // Exactly one of four outcomes is rendered. Loading comes first, so the table is
            // hidden during every reload even when old records exist. Next is the case of no
            // loaded records, then the case where filters hide every row, and otherwise the table.
            if (isLoading)
            {
                builder.OpenComponent<StateCard>(255);
                builder.AddComponentParameter(256, "Title", "Loading timesheets");
                builder.AddComponentParameter(257, "Copy", "Reading accessible worker time from linked host organisations.");
                builder.CloseComponent();
            }
            else if (snapshot.Records.Length == 0)
            {
                builder.OpenComponent<StateCard>(258);
                builder.AddComponentParameter(259, "Title", "No timesheets");
                builder.AddComponentParameter(260, "Copy", "No accessible timesheet records were found for this date window.");
                builder.CloseComponent();
            }
            else if (VisibleRecords.Length == 0)
            {
                builder.OpenComponent<StateCard>(261);
                builder.AddComponentParameter(262, "Title", "No matching timesheets");
                builder.AddComponentParameter(263, "Copy", "No loaded records match the current host, employee, time-state, and processing filters.");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(264, "section");
                builder.AddAttribute(265, "class", "timesheet-records");
                builder.AddAttribute(266, CssScope);
                builder.OpenComponent<PageSectionHeader>(267);
                builder.AddComponentParameter(268, "Kicker", "Work");
                builder.AddComponentParameter(269, "Title", "Worker time");
                builder.AddComponentParameter(270, "Description", "Farm Employee records remain distinct even when they refer to the same canonical Worker.");
                builder.CloseComponent();
                // Appears only when the visible rows contain deleted records, using the count from
                // VisibleSummary.
                if (VisibleSummary.DeletedRecordCount > 0)
                {
                    builder.OpenElement(271, "p");
                    builder.AddAttribute(272, "class", "deleted-note");
                    builder.AddAttribute(273, CssScope);
                    builder.AddContent(274, VisibleSummary.DeletedRecordCount);
                    builder.AddContent(275, " deleted record(s) are shown but excluded from totals.");
                    builder.CloseElement();
                }
                builder.OpenElement(276, "div");
                builder.AddAttribute(277, "class", "timesheet-table-wrap");
                builder.AddAttribute(278, CssScope);
                builder.OpenElement(279, "table");
                builder.AddAttribute(280, "class", "timesheet-table");
                builder.AddAttribute(281, CssScope);
                // Twelve header cells. The evidence row's colspan of 12 below must match this
                // count.
                builder.AddMarkupContent(282, "<thead b-tobig8my22><tr b-tobig8my22><th b-tobig8my22>Date</th>\n<th b-tobig8my22>Worker</th>\n<th b-tobig8my22>Host employee</th>\n<th b-tobig8my22>Employer</th>\n<th b-tobig8my22>Contractor</th>\n<th b-tobig8my22>Work context</th>\n<th b-tobig8my22>Time</th>\n<th b-tobig8my22>Hours</th>\n<th b-tobig8my22>Mode</th>\n<th b-tobig8my22>Time state</th>\n<th b-tobig8my22>Processing</th>\n<th b-tobig8my22><span class=\"visually-hidden\" b-tobig8my22>Record evidence</span></th></tr></thead>\n");
                builder.OpenElement(283, "tbody");
                builder.AddAttribute(284, CssScope);
                // Each record produces a data row and, when its evidence is open, a second
                // full-width row directly after it.
                foreach (var record in VisibleRecords)
                {
                    builder.OpenElement(285, "tr");
                    // Rows in the Deleted processing state get the is-deleted class; all other
                    // rows get an empty class.
                    builder.AddAttribute(286, "class", record.Processing.State == WorkTimesheetProcessingState.Deleted ? "is-deleted" : "");
                    builder.AddAttribute(287, CssScope);
                    builder.OpenElement(288, "td");
                    builder.AddAttribute(289, CssScope);
                    builder.AddContent(290, record.WorkDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture));
                    builder.CloseElement();
                    builder.AddMarkupContent(291, "\n");
                    builder.OpenElement(292, "td");
                    builder.AddAttribute(293, CssScope);
                    builder.OpenElement(294, "strong");
                    builder.AddAttribute(295, CssScope);
                    builder.AddContent(296, WorkerName(record));
                    builder.CloseElement();
                    builder.OpenElement(297, "small");
                    builder.AddAttribute(298, CssScope);
                    builder.AddContent(299, WorkerIdentityLabel(record));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(300, "\n");
                    builder.OpenElement(301, "td");
                    builder.AddAttribute(302, CssScope);
                    builder.OpenElement(303, "strong");
                    builder.AddAttribute(304, CssScope);
                    // The host column shows the record's organisation code and the host-side
                    // employee id, not the worker id.
                    builder.AddContent(305, record.Identity.OrganisationCode);
                    builder.CloseElement();
                    builder.OpenElement(306, "small");
                    builder.AddAttribute(307, CssScope);
                    builder.AddContent(308, "Employee ");
                    builder.AddContent(309, record.Participant.Key.EmployeeId);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(310, "\n");
                    builder.OpenElement(311, "td");
                    builder.AddAttribute(312, CssScope);
                    builder.AddContent(313, EmployerLabel(record));
                    builder.CloseElement();
                    builder.AddMarkupContent(314, "\n");
                    builder.OpenElement(315, "td");
                    builder.AddAttribute(316, CssScope);
                    builder.AddContent(317, ContractorLabel(record));
                    builder.CloseElement();
                    builder.AddMarkupContent(318, "\n");
                    builder.OpenElement(319, "td");
                    builder.AddAttribute(320, CssScope);
                    builder.OpenElement(321, "strong");
                    builder.AddAttribute(322, CssScope);
                    builder.AddContent(323, ActivityLabel(record));
                    builder.CloseElement();
                    builder.OpenElement(324, "small");
                    builder.AddAttribute(325, CssScope);
                    builder.AddContent(326, ContextLabel(record));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(327, "\n");
                    builder.OpenElement(328, "td");
                    builder.AddAttribute(329, CssScope);
                    builder.OpenElement(330, "strong");
                    builder.AddAttribute(331, CssScope);
                    // TimeRange puts the clock times in bold; TimeEvidence adds the capture
                    // station and, when noteworthy, the quality underneath.
                    builder.AddContent(332, TimeRange(record));
                    builder.CloseElement();
                    builder.OpenElement(333, "small");
                    builder.AddAttribute(334, CssScope);
                    builder.AddContent(335, TimeEvidence(record));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(336, "\n");
                    builder.OpenElement(337, "td");
                    builder.AddAttribute(338, CssScope);
                    builder.OpenElement(339, "strong");
                    builder.AddAttribute(340, CssScope);
                    builder.AddContent(341, FormatDecimal(record.Time.HoursWorked));
                    builder.CloseElement();
                    builder.OpenElement(342, "small");
                    builder.AddAttribute(343, CssScope);
                    builder.AddContent(344, HoursDetail(record));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(345, "\n");
                    builder.OpenElement(346, "td");
                    builder.AddAttribute(347, CssScope);
                    builder.AddContent(348, PaymentModeLabel(record.Time.PaymentMode));
                    builder.CloseElement();
                    builder.AddMarkupContent(349, "\n");
                    builder.OpenElement(350, "td");
                    builder.AddAttribute(351, CssScope);
                    builder.OpenElement(352, "span");
                    // The pill's colour comes from both state and quality. Its tooltip lists the
                    // issue messages, or the quality name when there are no issues.
                    builder.AddAttribute(353, "class", TimeStateClass(record));
                    builder.AddAttribute(354, "title", IssueText(record));
                    builder.AddAttribute(355, CssScope);
                    builder.AddContent(356, TimeStateLabel(record));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(357, "\n");
                    builder.OpenElement(358, "td");
                    builder.AddAttribute(359, CssScope);
                    builder.OpenElement(360, "span");
                    builder.AddAttribute(361, "class", ProcessingClass(record.Processing.State));
                    builder.AddAttribute(362, CssScope);
                    builder.AddContent(363, ProcessingLabel(record.Processing));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(364, "\n");
                    builder.OpenElement(365, "td");
                    builder.AddAttribute(366, CssScope);
                    builder.OpenElement(367, "button");
                    builder.AddAttribute(368, "class", "evidence-toggle");
                    // The lambda captures this iteration's record, so each button toggles its own
                    // row. Both aria-expanded and the button label follow IsEvidenceOpen.
                    builder.AddAttribute(369, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleEvidence(record)));
                    builder.AddAttribute(370, "aria-expanded", IsEvidenceOpen(record));
                    builder.AddAttribute(371, "aria-label", IsEvidenceOpen(record) ? "Hide evidence for " + WorkerName(record) : "Inspect evidence for " + WorkerName(record));
                    builder.AddAttribute(372, CssScope);
                    builder.AddContent(373, IsEvidenceOpen(record) ? "Hide" : "Inspect");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    // The evidence row is built only for the one record whose operational key
                    // matches openEvidenceKey.
                    if (IsEvidenceOpen(record))
                    {
                        builder.OpenElement(374, "tr");
                        builder.AddAttribute(375, "class", "evidence-row");
                        builder.AddAttribute(376, CssScope);
                        builder.OpenElement(377, "td");
                        // Spans all twelve columns of the header above.
                        builder.AddAttribute(378, "colspan", "12");
                        builder.AddAttribute(379, CssScope);
                        builder.OpenElement(380, "section");
                        builder.AddAttribute(381, "class", "evidence-panel");
                        builder.AddAttribute(382, "aria-label", "Timesheet record evidence");
                        builder.AddAttribute(383, CssScope);
                        builder.OpenElement(384, "header");
                        builder.AddAttribute(385, CssScope);
                        builder.OpenElement(386, "div");
                        builder.AddAttribute(387, CssScope);
                        builder.AddMarkupContent(388, "<p b-tobig8my22>Record evidence</p>\n");
                        builder.OpenElement(389, "h3");
                        builder.AddAttribute(390, CssScope);
                        builder.AddContent(391, WorkerName(record));
                        builder.AddMarkupContent(392, " · ");
                        builder.AddContent(393, record.WorkDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(394, "\n");
                        builder.OpenElement(395, "span");
                        builder.AddAttribute(396, "class", "evidence-key");
                        builder.AddAttribute(397, CssScope);
                        // Shows organisation / system / kind / record id; blank source parts read
                        // "Not supplied".
                        builder.AddContent(398, OperationalKeyLabel(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(399, "\n\n");

                        builder.OpenElement(400, "div");
                        builder.AddAttribute(401, "class", "evidence-grid");
                        builder.AddAttribute(402, CssScope);

                        builder.OpenElement(403, "article");
                        builder.AddAttribute(404, CssScope);
                        builder.AddMarkupContent(405, "<h4 b-tobig8my22>Source identity</h4>\n");
                        builder.OpenElement(406, "dl");
                        builder.AddAttribute(407, CssScope);
                        builder.OpenElement(408, "div");
                        builder.AddAttribute(409, CssScope);
                        builder.AddMarkupContent(410, "<dt b-tobig8my22>Organisation</dt>");
                        builder.OpenElement(411, "dd");
                        builder.AddAttribute(412, CssScope);
                        builder.AddContent(413, EvidenceValue(record.Identity.OrganisationCode));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(414, "\n");
                        builder.OpenElement(415, "div");
                        builder.AddAttribute(416, CssScope);
                        builder.AddMarkupContent(417, "<dt b-tobig8my22>System</dt>");
                        builder.OpenElement(418, "dd");
                        builder.AddAttribute(419, CssScope);
                        builder.AddContent(420, EvidenceValue(record.Identity.Source.System));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(421, "\n");
                        builder.OpenElement(422, "div");
                        builder.AddAttribute(423, CssScope);
                        builder.AddMarkupContent(424, "<dt b-tobig8my22>Kind</dt>");
                        builder.OpenElement(425, "dd");
                        builder.AddAttribute(426, CssScope);
                        builder.AddContent(427, EvidenceValue(record.Identity.Source.Kind));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(428, "\n");
                        builder.OpenElement(429, "div");
                        builder.AddAttribute(430, CssScope);
                        builder.AddMarkupContent(431, "<dt b-tobig8my22>Record ID</dt>");
                        builder.OpenElement(432, "dd");
                        builder.AddAttribute(433, CssScope);
                        builder.AddContent(434, EvidenceValue(record.Identity.Source.SourceRecordId));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(435, "\n\n");

                        builder.OpenElement(436, "article");
                        builder.AddAttribute(437, CssScope);
                        builder.AddMarkupContent(438, "<h4 b-tobig8my22>Participant attribution</h4>\n");
                        builder.OpenElement(439, "dl");
                        builder.AddAttribute(440, CssScope);
                        builder.OpenElement(441, "div");
                        builder.AddAttribute(442, CssScope);
                        // Printed without EvidenceValue, unlike the neighbouring values, so a
                        // blank organisation code leaves nothing before the slash.
                        builder.AddMarkupContent(443, "<dt b-tobig8my22>Host employee</dt>");
                        builder.OpenElement(444, "dd");
                        builder.AddAttribute(445, CssScope);
                        builder.AddContent(446, record.Participant.Key.OrganisationCode);
                        builder.AddContent(447, " / ");
                        builder.AddContent(448, record.Participant.Key.EmployeeId);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(449, "\n");
                        builder.OpenElement(450, "div");
                        builder.AddAttribute(451, CssScope);
                        builder.AddMarkupContent(452, "<dt b-tobig8my22>Worker ID</dt>");
                        builder.OpenElement(453, "dd");
                        builder.AddAttribute(454, CssScope);
                        builder.AddContent(455, EvidenceValue(record.Participant.WorkerId));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(456, "\n");
                        builder.OpenElement(457, "div");
                        builder.AddAttribute(458, CssScope);
                        builder.AddMarkupContent(459, "<dt b-tobig8my22>Home employee</dt>");
                        builder.OpenElement(460, "dd");
                        builder.AddAttribute(461, CssScope);
                        builder.AddContent(462, EvidenceValue(record.Participant.HomeEmployeeId));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(463, "\n");
                        builder.OpenElement(464, "div");
                        builder.AddAttribute(465, CssScope);
                        builder.AddMarkupContent(466, "<dt b-tobig8my22>Employer</dt>");
                        builder.OpenElement(467, "dd");
                        builder.AddAttribute(468, CssScope);
                        builder.AddContent(469, EmployerEvidence(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(470, "\n");
                        builder.OpenElement(471, "div");
                        builder.AddAttribute(472, CssScope);
                        builder.AddMarkupContent(473, "<dt b-tobig8my22>Contractor</dt>");
                        builder.OpenElement(474, "dd");
                        builder.AddAttribute(475, CssScope);
                        builder.AddContent(476, ContractorEvidence(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(477, "\n\n");

                        builder.OpenElement(478, "article");
                        builder.AddAttribute(479, CssScope);
                        builder.AddMarkupContent(480, "<h4 b-tobig8my22>Work context</h4>\n");
                        builder.OpenElement(481, "dl");
                        builder.AddAttribute(482, CssScope);
                        builder.OpenElement(483, "div");
                        builder.AddAttribute(484, CssScope);
                        builder.AddMarkupContent(485, "<dt b-tobig8my22>Activity</dt>");
                        builder.OpenElement(486, "dd");
                        builder.AddAttribute(487, CssScope);
                        // Activity and location pass id, code and name. ContextEvidence always
                        // shows the name, or "Not supplied" when it is blank, and appends the code
                        // and id only when they have values.
                        builder.AddContent(488, ContextEvidence(record.Activity.Id, record.Activity.Code, record.Activity.Name));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(489, "\n");
                        builder.OpenElement(490, "div");
                        builder.AddAttribute(491, CssScope);
                        builder.AddMarkupContent(492, "<dt b-tobig8my22>Location</dt>");
                        builder.OpenElement(493, "dd");
                        builder.AddAttribute(494, CssScope);
                        builder.AddContent(495, ContextEvidence(record.Location.Id, record.Location.Code, record.Location.Name));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(496, "\n");
                        builder.OpenElement(497, "div");
                        builder.AddAttribute(498, CssScope);
                        builder.AddMarkupContent(499, "<dt b-tobig8my22>Division</dt>");
                        builder.OpenElement(500, "dd");
                        builder.AddAttribute(501, CssScope);
                        // Division carries only a code and a name here, so null is passed for the
                        // id and that part is omitted.
                        builder.AddContent(502, ContextEvidence(null, record.Division.Code, record.Division.Name));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(503, "\n");
                        builder.OpenElement(504, "div");
                        builder.AddAttribute(505, CssScope);
                        builder.AddMarkupContent(506, "<dt b-tobig8my22>Segment IDs</dt>");
                        builder.OpenElement(507, "dd");
                        builder.AddAttribute(508, CssScope);
                        // These ids come from record.Time, not from the record-level Activity,
                        // Location and Division shown just above, so the two sources can be
                        // compared side by side.
                        builder.AddContent(509, SegmentContextEvidence(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(510, "\n\n");

                        builder.OpenElement(511, "article");
                        builder.AddAttribute(512, CssScope);
                        builder.AddMarkupContent(513, "<h4 b-tobig8my22>Time evidence</h4>\n");
                        builder.OpenElement(514, "dl");
                        builder.AddAttribute(515, CssScope);
                        builder.OpenElement(516, "div");
                        builder.AddAttribute(517, CssScope);
                        builder.AddMarkupContent(518, "<dt b-tobig8my22>Start</dt>");
                        builder.OpenElement(519, "dd");
                        builder.AddAttribute(520, CssScope);
                        builder.AddContent(521, BoundaryEvidence(record.Time.Start));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(522, "\n");
                        builder.OpenElement(523, "div");
                        builder.AddAttribute(524, CssScope);
                        builder.AddMarkupContent(525, "<dt b-tobig8my22>Finish</dt>");
                        builder.OpenElement(526, "dd");
                        builder.AddAttribute(527, CssScope);
                        builder.AddContent(528, BoundaryEvidence(record.Time.Finish));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(529, "\n");
                        builder.OpenElement(530, "div");
                        builder.AddAttribute(531, CssScope);
                        builder.AddMarkupContent(532, "<dt b-tobig8my22>Hours</dt>");
                        builder.OpenElement(533, "dd");
                        builder.AddAttribute(534, CssScope);
                        builder.AddContent(535, HoursEvidence(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(536, "\n");
                        builder.OpenElement(537, "div");
                        builder.AddAttribute(538, CssScope);
                        builder.AddMarkupContent(539, "<dt b-tobig8my22>Assessment</dt>");
                        builder.OpenElement(540, "dd");
                        builder.AddAttribute(541, CssScope);
                        // State, quality and payment mode are printed as their raw enum names,
                        // unlike the friendlier labels used in the table.
                        builder.AddContent(542, record.Time.State);
                        builder.AddMarkupContent(543, " · ");
                        builder.AddContent(544, record.Time.Quality);
                        builder.AddMarkupContent(545, " · ");
                        builder.AddContent(546, record.Time.PaymentMode);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(547, "\n\n");

                        builder.OpenElement(548, "article");
                        builder.AddAttribute(549, CssScope);
                        builder.AddMarkupContent(550, "<h4 b-tobig8my22>Processing and audit</h4>\n");
                        builder.OpenElement(551, "dl");
                        builder.AddAttribute(552, CssScope);
                        builder.OpenElement(553, "div");
                        builder.AddAttribute(554, CssScope);
                        builder.AddMarkupContent(555, "<dt b-tobig8my22>Processing</dt>");
                        builder.OpenElement(556, "dd");
                        builder.AddAttribute(557, CssScope);
                        builder.AddContent(558, record.Processing.State);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(559, "\n");
                        builder.OpenElement(560, "div");
                        builder.AddAttribute(561, CssScope);
                        builder.AddMarkupContent(562, "<dt b-tobig8my22>Pay run ID</dt>");
                        builder.OpenElement(563, "dd");
                        builder.AddAttribute(564, CssScope);
                        builder.AddContent(565, EvidenceValue(record.Processing.SourcePayRunId));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(566, "\n");
                        builder.OpenElement(567, "div");
                        builder.AddAttribute(568, CssScope);
                        builder.AddMarkupContent(569, "<dt b-tobig8my22>Capture station</dt>");
                        builder.OpenElement(570, "dd");
                        builder.AddAttribute(571, CssScope);
                        builder.AddContent(572, EvidenceValue(record.Audit.CaptureStation));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(573, "\n");
                        builder.OpenElement(574, "div");
                        builder.AddAttribute(575, CssScope);
                        builder.AddMarkupContent(576, "<dt b-tobig8my22>Last edited</dt>");
                        builder.OpenElement(577, "dd");
                        builder.AddAttribute(578, CssScope);
                        builder.AddContent(579, EditedEvidence(record));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(580, "\n");
                        builder.OpenElement(581, "div");
                        builder.AddAttribute(582, CssScope);
                        builder.AddMarkupContent(583, "<dt b-tobig8my22>Edit reason</dt>");
                        builder.OpenElement(584, "dd");
                        builder.AddAttribute(585, CssScope);
                        builder.AddContent(586, EvidenceValue(record.Audit.EditReason));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(587, "\n\n");

                        builder.OpenElement(588, "article");
                        builder.AddAttribute(589, "class", "session-evidence");
                        builder.AddAttribute(590, CssScope);
                        builder.OpenElement(591, "div");
                        builder.AddAttribute(592, "class", "evidence-heading");
                        builder.AddAttribute(593, CssScope);
                        builder.AddMarkupContent(594, "<h4 b-tobig8my22>Linked session</h4>");
                        // The link back to host activity is shown only when the source supplied a
                        // session. WorkSessionNavigation.HostActivityUri builds the link from the
                        // session identity.
                        if (record.Session is not null)
                        {
                            builder.OpenElement(595, "a");
                            builder.AddAttribute(596, "class", "session-link");
                            builder.AddAttribute(597, "href", WorkSessionNavigation.HostActivityUri(record.Session.Identity));
                            builder.AddAttribute(598, CssScope);
                            builder.AddContent(599, "Open in Host Activity");
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        // The same null check decides between the empty note and the session
                        // details, which sit outside the heading div opened above.
                        if (record.Session is null)
                        {
                            builder.AddMarkupContent(600, "<p class=\"evidence-empty\" b-tobig8my22>No linked session was supplied by the source.</p>");
                        }
                        else
                        {
                            builder.OpenElement(601, "dl");
                            builder.AddAttribute(602, CssScope);
                            builder.OpenElement(603, "div");
                            builder.AddAttribute(604, CssScope);
                            builder.AddMarkupContent(605, "<dt b-tobig8my22>Identity</dt>");
                            builder.OpenElement(606, "dd");
                            builder.AddAttribute(607, CssScope);
                            builder.AddContent(608, SessionIdentityEvidence(record.Session));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(609, "\n");
                            builder.OpenElement(610, "div");
                            builder.AddAttribute(611, CssScope);
                            builder.AddMarkupContent(612, "<dt b-tobig8my22>Title and date</dt>");
                            builder.OpenElement(613, "dd");
                            builder.AddAttribute(614, CssScope);
                            builder.AddContent(615, SessionTitleEvidence(record.Session));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(616, "\n");
                            builder.OpenElement(617, "div");
                            builder.AddAttribute(618, CssScope);
                            builder.AddMarkupContent(619, "<dt b-tobig8my22>Window</dt>");
                            builder.OpenElement(620, "dd");
                            builder.AddAttribute(621, CssScope);
                            builder.AddContent(622, SessionWindowEvidence(record.Session));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(623, "\n");
                            builder.OpenElement(624, "div");
                            builder.AddAttribute(625, CssScope);
                            builder.AddMarkupContent(626, "<dt b-tobig8my22>Lifecycle</dt>");
                            builder.OpenElement(627, "dd");
                            builder.AddAttribute(628, CssScope);
                            builder.AddContent(629, SessionLifecycleEvidence(record.Session));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(630, "\n");
                            builder.OpenElement(631, "div");
                            builder.AddAttribute(632, CssScope);
                            builder.AddMarkupContent(633, "<dt b-tobig8my22>Determined</dt>");
                            builder.OpenElement(634, "dd");
                            builder.AddAttribute(635, CssScope);
                            builder.AddContent(636, LifecycleTimingEvidence(record.Session));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                            // One list item per lifecycle evidence entry: its basis, its reason
                            // code and the time of its last evidence.
                            if (record.Session.Lifecycle.Evidence.Length == 0)
                            {
                                builder.AddMarkupContent(637, "<p class=\"evidence-empty\" b-tobig8my22>No component lifecycle evidence was supplied.</p>");
                            }
                            else
                            {
                                builder.OpenElement(638, "ul");
                                builder.AddAttribute(639, "class", "lifecycle-evidence");
                                builder.AddAttribute(640, CssScope);
                                foreach (var evidence in record.Session.Lifecycle.Evidence)
                                {
                                    builder.OpenElement(641, "li");
                                    builder.AddAttribute(642, CssScope);
                                    builder.OpenElement(643, "strong");
                                    builder.AddAttribute(644, CssScope);
                                    builder.AddContent(645, evidence.Basis);
                                    builder.CloseElement();
                                    builder.AddMarkupContent(646, " · ");
                                    builder.AddContent(647, EvidenceValue(evidence.ReasonCode));
                                    builder.AddMarkupContent(648, " · last evidence ");
                                    builder.AddContent(649, EvidenceTimestamp(evidence.LastEvidenceAt));
                                    builder.CloseElement();
                                }
                                builder.CloseElement();
                            }
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(650, "\n\n");

                        builder.OpenElement(651, "article");
                        builder.AddAttribute(652, "class", "issue-evidence");
                        builder.AddAttribute(653, CssScope);
                        builder.AddMarkupContent(654, "<h4 b-tobig8my22>Time issues</h4>");
                        // Issues are listed as code and message, with blank parts shown as "Not
                        // supplied".
                        if (record.Time.Issues.Length == 0)
                        {
                            builder.AddMarkupContent(655, "<p class=\"evidence-empty\" b-tobig8my22>No time issues were supplied.</p>");
                        }
                        else
                        {
                            builder.OpenElement(656, "ul");
                            builder.AddAttribute(657, CssScope);
                            foreach (var issue in record.Time.Issues)
                            {
                                builder.OpenElement(658, "li");
                                builder.AddAttribute(659, CssScope);
                                builder.OpenElement(660, "strong");
                                builder.AddAttribute(661, CssScope);
                                builder.AddContent(662, EvidenceValue(issue.Code));
                                builder.CloseElement();
                                builder.OpenElement(663, "span");
                                builder.AddAttribute(664, CssScope);
                                builder.AddContent(665, EvidenceValue(issue.Message));
                                builder.CloseElement();
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Subscribes to both Changed events before the first load, so a change that arrives during the
    /// initial query also triggers a reload. With a resolved target, it forces a one-day Custom
    /// window on the session's work date and preselects that session's host. RefreshAsync then
    /// limits the query to that organisation. Without a target, the default Today window is loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        WorkspaceSession.Changed += HandleContextChanged;
        OrganisationSelection.Changed += HandleContextChanged;
        targetSession = WorkSessionNavigation.ResolveTarget(
            TargetOrganisationCode,
            TargetSourceSystem,
            TargetSourceKind,
            TargetSourceSessionId,
            TargetWorkDate,
            TargetSessionTitle,
            TargetDivisionCode,
            TargetLocationId,
            TargetActivityId);
        if (targetSession is not null)
        {
            sessionNavigationActive = true;
            preset = ViewPreset.Custom;
            // A session dated on some day sets both startDate and endDate to that day, giving a
            // one-day window.
            startDate = endDate = targetSession.WorkDate;
            selectedHostCode = targetSession.OperationalKey.OrganisationCode;
        }
        await RefreshAsync();
    }

    /// <summary>
    /// Event handlers return void, hence async void. The Changed events may be raised outside the
    /// renderer's synchronisation context, so the work is marshalled through InvokeAsync.
    /// StateHasChanged is called explicitly because no UI event handler is involved that would
    /// re-render afterwards.
    /// </summary>
    private async void HandleContextChanged() =>
        await InvokeAsync(async () =>
        {
            await RefreshAsync();
            StateHasChanged();
        });

    /// <summary>
    /// Each loader calls ExitSessionNavigation first, so the reload is no longer limited to the
    /// target's organisation or filtered to its session.
    /// </summary>
    private Task LoadTodayAsync()
    {
        ExitSessionNavigation();
        preset = ViewPreset.Today;
        startDate = endDate = DateOnly.FromDateTime(DateTime.Today);
        return RefreshAsync();
    }

    /// <summary>
    /// Loads Monday to Sunday of the week containing today, using StartOfWeek.
    /// </summary>
    private Task LoadCurrentWeekAsync()
    {
        ExitSessionNavigation();
        preset = ViewPreset.CurrentWeek;
        startDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today));
        endDate = startDate.AddDays(6);
        return RefreshAsync();
    }

    /// <summary>
    /// Ends on the Sunday before this week's Monday and starts six days earlier. For example, if
    /// today is a Wednesday, StartOfWeek returns this Monday, the end becomes the preceding Sunday,
    /// and the start becomes the Monday before that Sunday.
    /// </summary>
    private Task LoadLastWeekAsync()
    {
        ExitSessionNavigation();
        preset = ViewPreset.LastWeek;
        endDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today)).AddDays(-1);
        startDate = endDate.AddDays(-6);
        return RefreshAsync();
    }

    /// <summary>
    /// Reloads with whatever dates and include-deleted value are currently set, and marks the
    /// window as Custom.
    /// </summary>
    private Task RefreshCustomAsync()
    {
        ExitSessionNavigation();
        preset = ViewPreset.Custom;
        return RefreshAsync();
    }

    /// <summary>
    /// The single load path used by every trigger. The checks run in a fixed order: a signed-out
    /// session and a reversed window both replace the snapshot without querying. A real load first
    /// sets isLoading and renders, so the loading card appears before the await. Callers that are
    /// UI event callbacks get a render when their task completes. HandleContextChanged renders
    /// explicitly.
    /// </summary>
    private async Task RefreshAsync()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            // Signed out: the snapshot is cleared but keeps the current window; no error is shown,
            // because the sign-in card already explains the state.
            snapshot = EmptySnapshot();
            return;
        }
        // A reversed window produces a single error and no query. The next load with valid dates
        // clears the error.
        if (endDate < startDate)
        {
            snapshot = EmptySnapshot() with
            {
                Errors = new[] { new WorkTimesheetError { Message = "The end date must not be earlier than the start date." } }
            };
            return;
        }

        isLoading = true;
        // Rendering here, before the await, is what makes the loading card and the disabled
        // buttons visible during the query.
        await InvokeAsync(StateHasChanged);
        try
        {
            // In linked-session mode only, the request names the target's organisation; otherwise
            // an empty organisation list is sent.
            var result = await TimesheetQuery.GetTimesheetsAsync(new WorkTimesheetRequest
            {
                StartDate = startDate,
                EndDate = endDate,
                HomeOrgCode = OrganisationSelection.Current?.Code,
                OrganisationCodes = sessionNavigationActive && targetSession is not null
                    ? new[] { targetSession.OperationalKey.OrganisationCode }
                    : Array.Empty<string>(),
                IncludeDeleted = includeDeleted
            });
            // On a non-success result, any value is discarded and the result's Message, or a
            // default text, becomes the only error.
            snapshot = result.SuccessWithValue
                ? result.Value!
                : EmptySnapshot() with
                {
                    Errors = new[] { new WorkTimesheetError { Message = result.Message ?? "Timesheets could not be loaded." } }
                };
            // Drops a host selection that the new snapshot no longer offers. Without this, the
            // filter would hide every row while the select showed no matching option.
            if (!string.IsNullOrWhiteSpace(selectedHostCode) &&
                !AvailableHosts.Any(host => string.Equals(host.Code, selectedHostCode, StringComparison.OrdinalIgnoreCase)))
            {
                selectedHostCode = "";
            }
            // Closes the evidence row when its record is gone from the new snapshot. When the
            // record is still present, the row stays open across reloads.
            if (openEvidenceKey is not null &&
                !snapshot.Records.Any(record => record.Identity.OperationalKey == openEvidenceKey))
            {
                openEvidenceKey = null;
            }
        }
        catch (Exception ex)
        {
            snapshot = EmptySnapshot() with
            {
                Errors = new[] { new WorkTimesheetError { Message = ex.Message } }
            };
        }
        finally
        {
            // Cleared in finally, so a thrown query cannot leave the buttons disabled.
            isLoading = false;
        }
    }

    /// <summary>
    /// An empty snapshot that still carries the current window dates, used for every failure and
    /// for the signed-out state.
    /// </summary>
    private WorkTimesheetSnapshot EmptySnapshot() => new()
    {
        StartDate = startDate,
        EndDate = endDate
    };

    private string PresetClass(ViewPreset value) => preset == value ? "is-active" : "";
    /// <summary>
    /// Setter used by the date input binding. Any manual date switches the preset to Custom, so no
    /// preset button stays highlighted for a window it no longer matches.
    /// </summary>
    private DateOnly StartDateInput
    {
        get => startDate;
        set
        {
            startDate = value;
            preset = ViewPreset.Custom;
        }
    }

    private DateOnly EndDateInput
    {
        get => endDate;
        set
        {
            endDate = value;
            preset = ViewPreset.Custom;
        }
    }

    /// <summary>
    /// Filters run in a fixed order: linked session, host, time state, processing state, then the
    /// text search. Any failed filter rejects the record. An empty search accepts everything that
    /// passed the earlier filters.
    /// </summary>
    private bool MatchesFilters(WorkTimesheetRecord record)
    {
        // In linked-session mode, records without a session, or tied to a different session, are
        // hidden, whatever the other filters say.
        if (sessionNavigationActive && targetSession is not null &&
            (record.Session is null || record.Session.Identity.OperationalKey != targetSession.OperationalKey))
        {
            return false;
        }
        if (!string.IsNullOrWhiteSpace(selectedHostCode) &&
            !string.Equals(record.Identity.OrganisationCode, selectedHostCode, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        // Enum names are compared as text, so an option value that matches no member name would
        // hide every row.
        if (!string.IsNullOrWhiteSpace(selectedTimeState) &&
            !string.Equals(record.Time.State.ToString(), selectedTimeState, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        if (!string.IsNullOrWhiteSpace(selectedProcessingState) &&
            !string.Equals(record.Processing.State.ToString(), selectedProcessingState, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(employeeSearch))
        {
            return true;
        }
        // The search text is trimmed and then matched as a case-insensitive substring of the name,
        // the employee id, the worker id, the employer name or the contractor name. For example, "
        // 12 " becomes "12" and matches employee 3124 or a worker id of 120.
        var value = employeeSearch.Trim();
        return record.Participant.Name.Contains(value, StringComparison.OrdinalIgnoreCase)
            || record.Participant.Key.EmployeeId.ToString(CultureInfo.InvariantCulture).Contains(value, StringComparison.OrdinalIgnoreCase)
            || record.Participant.WorkerId?.ToString(CultureInfo.InvariantCulture).Contains(value, StringComparison.OrdinalIgnoreCase) == true
            || record.Participant.Employer?.Name.Contains(value, StringComparison.OrdinalIgnoreCase) == true
            || record.Participant.Contractor?.Name.Contains(value, StringComparison.OrdinalIgnoreCase) == true;
    }

    private void ResetFilters()
    {
        selectedHostCode = "";
        employeeSearch = "";
        selectedTimeState = "";
        selectedProcessingState = "";
    }

    /// <summary>
    /// Used by the banner button. It keeps the current one-day window and the Custom preset,
    /// replaces the URL with the bare path so the query string is dropped without a page reload or
    /// a new history entry, and then reloads without the organisation restriction.
    /// </summary>
    private async Task ClearSessionNavigationAsync()
    {
        sessionNavigationActive = false;
        targetSession = null;
        selectedHostCode = "";
        Navigation.NavigateTo("/timesheets", forceLoad: false, replace: true);
        await RefreshAsync();
    }

    /// <summary>
    /// Does nothing unless linked-session mode is active, so presets and Refresh do not rewrite the
    /// URL in normal mode. It does not reload; its callers do.
    /// </summary>
    private void ExitSessionNavigation()
    {
        if (!sessionNavigationActive)
        {
            return;
        }
        sessionNavigationActive = false;
        targetSession = null;
        selectedHostCode = "";
        Navigation.NavigateTo("/timesheets", forceLoad: false, replace: true);
    }

    /// <summary>
    /// Reads VisibleRecords once, so the file content matches the rows on screen at the moment of
    /// the click. The file name uses the selected host code, or all-hosts, plus both dates in
    /// yyyy-MM-dd form, as in timesheets-all-hosts-&lt;start&gt;-&lt;end&gt;.csv.
    /// </summary>
    private async Task ExportVisibleAsync()
    {
        var records = VisibleRecords;
        if (records.Length == 0)
        {
            return;
        }
        // The JavaScript module is imported on first use only and kept for later exports;
        // DisposeAsync releases it.
        exportModule ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/NorraRel.Work/workExport.js");
        var scope = string.IsNullOrWhiteSpace(selectedHostCode) ? "all-hosts" : selectedHostCode;
        var fileName = $"timesheets-{scope}-{startDate:yyyy-MM-dd}-{endDate:yyyy-MM-dd}.csv";
        await exportModule.InvokeVoidAsync("downloadCsv", fileName, BuildCsv(records));
    }

    /// <summary>
    /// The header and the field array both list 37 columns in the same order. A new column must be
    /// added to both, at the same position. Start and finish times use the sortable "s" format,
    /// while the edit time uses round-trip "o". Issues are joined into one cell as "code: message"
    /// pairs separated by " | ".
    /// </summary>
    private static string BuildCsv(IEnumerable<WorkTimesheetRecord> records)
    {
        var csv = new StringBuilder(
            "OrganisationCode,SourceSystem,SourceKind,SourceRecordId,WorkDate,EmployeeId,WorkerId,Worker,EmployerId,Employer,ContractorId,Contractor,SessionSourceId,SessionTitle,DivisionCode,Division,LocationId,Location,ActivityId,Activity,StartedAt,StartProvenance,FinishedAt,FinishProvenance,HoursClocked,LunchHours,HoursWorked,PaymentMode,TimeState,TimeQuality,Issues,ProcessingState,PayRunId,CaptureStation,EditedAt,EditedBy,EditReason\r\n");
        foreach (var record in records)
        {
            IEnumerable<string?> fields = new[]
            {
                record.Identity.OrganisationCode, record.Identity.Source.System, record.Identity.Source.Kind,
                record.Identity.Source.SourceRecordId ?? "", record.WorkDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                record.Participant.Key.EmployeeId.ToString(CultureInfo.InvariantCulture), record.Participant.WorkerId?.ToString(CultureInfo.InvariantCulture) ?? "",
                record.Participant.Name, record.Participant.Employer?.EmployerId.ToString(CultureInfo.InvariantCulture) ?? "", record.Participant.Employer?.Name ?? "",
                record.Participant.Contractor?.ContractorId.ToString(CultureInfo.InvariantCulture) ?? "", record.Participant.Contractor?.Name ?? "",
                record.Session?.Identity.SourceSessionId ?? "", record.Session?.Title ?? "",
                record.Division.Code, record.Division.Name, record.Location.Id, record.Location.Name,
                record.Activity.Id, record.Activity.Name,
                record.Time.Start.At?.ToString("s", CultureInfo.InvariantCulture) ?? "", record.Time.Start.Provenance.ToString(),
                record.Time.Finish.At?.ToString("s", CultureInfo.InvariantCulture) ?? "", record.Time.Finish.Provenance.ToString(),
                record.Time.HoursClocked.ToString(CultureInfo.InvariantCulture), record.Time.LunchHours.ToString(CultureInfo.InvariantCulture),
                record.Time.HoursWorked.ToString(CultureInfo.InvariantCulture), record.Time.PaymentMode.ToString(),
                record.Time.State.ToString(), record.Time.Quality.ToString(),
                string.Join(" | ", record.Time.Issues.Select(issue => issue.Code + ": " + issue.Message)),
                record.Processing.State.ToString(), record.Processing.SourcePayRunId ?? "",
                record.Audit.CaptureStation ?? "", record.Audit.LastEditedAt?.ToString("o", CultureInfo.InvariantCulture) ?? "",
                record.Audit.LastEditedBy ?? "", record.Audit.EditReason ?? ""
            };
            // Every field is quoted by CsvEscape before being joined with commas.
            csv.AppendLine(string.Join(',', fields.Select(CsvEscape)));
        }
        return csv.ToString();
    }

    /// <summary>
    /// Wraps every value in double quotes and doubles any quotes inside it, so commas and line
    /// breaks stay within one cell. Null becomes an empty quoted cell. For example, He said "hi"
    /// becomes "He said ""hi""".
    /// </summary>
    private static string CsvEscape(string? value) => "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// Returns the Monday on or before the given date. DayOfWeek numbers Sunday as 0, so adding 6
    /// and taking the remainder by 7 gives days since Monday: Monday (1) gives (1+6)%7 = 0 and
    /// stays put, while Sunday (0) gives 6 and steps back six days.
    /// </summary>
    private static DateOnly StartOfWeek(DateOnly date)
    {
        var offset = ((int)date.DayOfWeek + 6) % 7;
        return date.AddDays(-offset);
    }

    /// <summary>
    /// Falls back to the organisation code when the host has no name.
    /// </summary>
    private static string HostName(WorkTimesheetHostSnapshot host) =>
        string.IsNullOrWhiteSpace(host.Organisation.Name) ? host.Organisation.Code : host.Organisation.Name;

    /// <summary>
    /// Loaded hosts show their record count. Any status other than the three named cases reads
    /// Unavailable.
    /// </summary>
    private static string HostStatusLabel(WorkTimesheetHostSnapshot host) => host.Status switch
    {
        WorkTimesheetHostStatus.Loaded => $"{host.Summary.RecordCount} records",
        WorkTimesheetHostStatus.NoRecords => "No records",
        WorkTimesheetHostStatus.Unsupported => "Unsupported",
        _ => "Unavailable"
    };

    /// <summary>
    /// NoRecords counts as healthy. Only Unsupported and other non-ok statuses get the warning style.
    /// </summary>
    private static string HostStatusClass(WorkTimesheetHostStatus status) =>
        status is WorkTimesheetHostStatus.Loaded or WorkTimesheetHostStatus.NoRecords
            ? "host-status host-status-ok"
            : "host-status host-status-warn";

    /// <summary>
    /// Shown wherever a worker's name is needed, including the toggle's aria-label and the evidence
    /// heading.
    /// </summary>
    private static string WorkerName(WorkTimesheetRecord record) =>
        string.IsNullOrWhiteSpace(record.Participant.Name) ? "Unnamed worker" : record.Participant.Name;

    /// <summary>
    /// A record without a worker id shows "Worker link unavailable" instead of an id.
    /// </summary>
    private static string WorkerIdentityLabel(WorkTimesheetRecord record) =>
        record.Participant.WorkerId is { } workerId ? $"Worker {workerId}" : "Worker link unavailable";

    /// <summary>
    /// No employer gives an empty cell, and an employer with a blank name shows its id instead, as
    /// in "Employer 7".
    /// </summary>
    private static string EmployerLabel(WorkTimesheetRecord record) =>
        record.Participant.Employer is { } employer
            ? string.IsNullOrWhiteSpace(employer.Name) ? $"Employer {employer.EmployerId}" : employer.Name
            : "";

    /// <summary>
    /// No contractor gives an empty cell. A named contractor shows its name with the id, such as
    /// "Team North (42)", and an unnamed one shows "Contractor 42".
    /// </summary>
    private static string ContractorLabel(WorkTimesheetRecord record)
    {
        if (record.Participant.Contractor is not { } contractor)
        {
            return "";
        }
        return string.IsNullOrWhiteSpace(contractor.Name)
            ? $"Contractor {contractor.ContractorId}"
            : $"{contractor.Name} ({contractor.ContractorId})";
    }

    /// <summary>
    /// Falls back to the linked session's activity name when the record's own activity has no name,
    /// and to an empty string when there is no session.
    /// </summary>
    private static string ActivityLabel(WorkTimesheetRecord record) =>
        string.IsNullOrWhiteSpace(record.Activity.Name) ? record.Session?.Activity.Name ?? "" : record.Activity.Name;

    /// <summary>
    /// Joins the division (its name, or its code when the name is blank), the location (the
    /// record's name, or the session's location name) and the session title with " · ", dropping
    /// blanks. For example, with division code D1, no location name and a session titled Harvest,
    /// the result is "D1 · Harvest".
    /// </summary>
    private static string ContextLabel(WorkTimesheetRecord record)
    {
        var division = string.IsNullOrWhiteSpace(record.Division.Name) ? record.Division.Code : record.Division.Name;
        var location = string.IsNullOrWhiteSpace(record.Location.Name) ? record.Session?.Location.Name ?? "" : record.Location.Name;
        return string.Join(" · ", new[] { division, location, record.Session?.Title ?? "" }
            .Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    /// <summary>
    /// A missing start shows Missing. A missing finish shows Open only when the time state is Open,
    /// and Missing otherwise. For example, an open shift started at 07:00 reads "07:00–Open".
    /// </summary>
    private static string TimeRange(WorkTimesheetRecord record)
    {
        var start = record.Time.Start.At?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "Missing";
        var finish = record.Time.Finish.At?.ToString("HH:mm", CultureInfo.InvariantCulture)
            ?? (record.Time.State == WorkTimeState.Open ? "Open" : "Missing");
        return $"{start}–{finish}";
    }

    private static string TimeEvidence(WorkTimesheetRecord record)
    {
        // A blank capture station is dropped from the joined text, as is a quality that does not
        // rank above Reliable.
        var station = string.IsNullOrWhiteSpace(record.Audit.CaptureStation) ? "" : record.Audit.CaptureStation;
        // Quality is shown only when it ranks above Reliable. This relies on the declared order of
        // WorkTimeQuality members.
        var quality = record.Time.Quality <= WorkTimeQuality.Reliable ? "" : record.Time.Quality.ToString();
        return string.Join(" · ", new[] { station, quality }.Where(value => !string.IsNullOrWhiteSpace(value)));
    }

    /// <summary>
    /// Lunch is mentioned only when it is positive. For example, 8.5 hours clocked with 0.5 hours
    /// of lunch reads "8.5 clocked · 0.5 lunch", and zero lunch reads "8.5 clocked".
    /// </summary>
    private static string HoursDetail(WorkTimesheetRecord record)
    {
        if (record.Time.LunchHours <= 0)
        {
            return FormatDecimal(record.Time.HoursClocked) + " clocked";
        }
        return FormatDecimal(record.Time.HoursClocked) + " clocked · " + FormatDecimal(record.Time.LunchHours) + " lunch";
    }

    /// <summary>
    /// Any payment mode other than Hourly or Piecework shows Unknown.
    /// </summary>
    private static string PaymentModeLabel(WorkPaymentMode mode) => mode switch
    {
        WorkPaymentMode.Hourly => "Hourly",
        WorkPaymentMode.Piecework => "Piecework",
        _ => "Unknown"
    };

    /// <summary>
    /// Invalid is presented as Questionable. Any state other than Complete, Open or Invalid reads
    /// Missing, which matches the option values used by the time-state filter.
    /// </summary>
    private static string TimeStateLabel(WorkTimesheetRecord record) => record.Time.State switch
    {
        WorkTimeState.Complete => "Complete",
        WorkTimeState.Open => "Open",
        WorkTimeState.Invalid => "Questionable",
        _ => "Missing"
    };

    /// <summary>
    /// Green only for Complete time with Reliable quality. Complete time with any other quality falls
    /// through to the warning style.
    /// </summary>
    private static string TimeStateClass(WorkTimesheetRecord record) => record.Time.State switch
    {
        WorkTimeState.Complete when record.Time.Quality == WorkTimeQuality.Reliable => "state-pill state-good",
        WorkTimeState.Open => "state-pill state-open",
        _ => "state-pill state-warn"
    };

    /// <summary>
    /// Used as the tooltip on the state pill. When there are no issues, the quality name is shown
    /// instead.
    /// </summary>
    private static string IssueText(WorkTimesheetRecord record) =>
        record.Time.Issues.Length == 0
            ? record.Time.Quality.ToString()
            : string.Join(" ", record.Time.Issues.Select(issue => issue.Message));

    /// <summary>
    /// A pay-run-assigned record shows its pay run id when one is supplied. Any state other than
    /// PayRunAssigned or Deleted reads Unassigned.
    /// </summary>
    private static string ProcessingLabel(WorkTimesheetProcessing processing) => processing.State switch
    {
        WorkTimesheetProcessingState.PayRunAssigned => string.IsNullOrWhiteSpace(processing.SourcePayRunId)
            ? "Pay run"
            : "Pay run " + processing.SourcePayRunId,
        WorkTimesheetProcessingState.Deleted => "Deleted",
        _ => "Unassigned"
    };

    /// <summary>
    /// Only the pay-run and deleted states get an extra class; every other state uses the base
    /// pill.
    /// </summary>
    private static string ProcessingClass(WorkTimesheetProcessingState state) => state switch
    {
        WorkTimesheetProcessingState.PayRunAssigned => "processing-pill processing-paid",
        WorkTimesheetProcessingState.Deleted => "processing-pill processing-deleted",
        _ => "processing-pill"
    };

    /// <summary>
    /// Rounds to at most two decimals and drops trailing zeros, using invariant culture. For
    /// example, 7.50 gives "7.5", 8 gives "8" and 1.234 gives "1.23".
    /// </summary>
    private static string FormatDecimal(decimal value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// A record counts as open when its operational key equals the stored key.
    /// </summary>
    private bool IsEvidenceOpen(WorkTimesheetRecord record) =>
        openEvidenceKey is not null && record.Identity.OperationalKey == openEvidenceKey;

    private void ToggleEvidence(WorkTimesheetRecord record)
    {
        var key = record.Identity.OperationalKey;
        // Clicking an open record closes it, and clicking another record moves the single open
        // slot to that record.
        openEvidenceKey = openEvidenceKey == key ? null : key;
    }

    /// <summary>
    /// The organisation code is printed as given; only the source system, kind and record id fall
    /// back to "Not supplied".
    /// </summary>
    private static string OperationalKeyLabel(WorkTimesheetRecord record)
    {
        var source = record.Identity.Source;
        return $"{record.Identity.OrganisationCode} / {EvidenceValue(source.System)} / {EvidenceValue(source.Kind)} / {EvidenceValue(source.SourceRecordId)}";
    }

    /// <summary>
    /// The three EvidenceValue overloads turn a missing value into "Not supplied". For strings,
    /// whitespace-only also counts as missing.
    /// </summary>
    private static string EvidenceValue(string? value) =>
        string.IsNullOrWhiteSpace(value) ? "Not supplied" : value;

    private static string EvidenceValue(long? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? "Not supplied";

    private static string EvidenceValue(int? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? "Not supplied";

    /// <summary>
    /// Lowercase "not supplied" because this text sits mid-sentence, for example after "last
    /// evidence".
    /// </summary>
    private static string EvidenceTimestamp(DateTimeOffset? value) =>
        value?.ToString("dd MMM yyyy HH:mm zzz", CultureInfo.InvariantCulture) ?? "not supplied";

    /// <summary>
    /// Shows name, id and code, each part falling back separately; a missing employer gives just
    /// "Not supplied".
    /// </summary>
    private static string EmployerEvidence(WorkTimesheetRecord record)
    {
        if (record.Participant.Employer is not { } employer)
        {
            return "Not supplied";
        }
        return $"{EvidenceValue(employer.Name)} · ID {employer.EmployerId} · code {EvidenceValue(employer.Code)}";
    }

    /// <summary>
    /// Shows the name, then organisation/contractor id, then the employer id; a missing contractor
    /// gives "Not supplied".
    /// </summary>
    private static string ContractorEvidence(WorkTimesheetRecord record)
    {
        if (record.Participant.Contractor is not { } contractor)
        {
            return "Not supplied";
        }
        return $"{EvidenceValue(contractor.Name)} · {contractor.OrganisationCode}/{contractor.ContractorId} · Employer {contractor.EmployerId}";
    }

    /// <summary>
    /// The name part is always present, falling back to "Not supplied", while the code and id are
    /// appended only when non-blank. For example, a null name, code "D1" and null id give "Not
    /// supplied · code D1". The null-forgiving operator only satisfies nullable analysis after the
    /// null filter.
    /// </summary>
    private static string ContextEvidence(string? id, string? code, string? name) =>
        string.Join(" · ", new[]
        {
            EvidenceValue(name),
            string.IsNullOrWhiteSpace(code) ? null : "code " + code,
            string.IsNullOrWhiteSpace(id) ? null : "ID " + id
        }.Where(value => value is not null)!);

    /// <summary>
    /// Each segment id falls back on its own, so an absent location reads "Location Not supplied".
    /// </summary>
    private static string SegmentContextEvidence(WorkTimesheetRecord record) =>
        $"Activity {EvidenceValue(record.Time.ActivityId)} · Location {EvidenceValue(record.Time.LocationId)} · Division {EvidenceValue(record.Time.DivisionCode)}";

    /// <summary>
    /// Shows the full timestamp to the second, or "Not supplied", followed by the provenance enum
    /// name.
    /// </summary>
    private static string BoundaryEvidence(WorkTimeBoundary boundary) =>
        $"{boundary.At?.ToString("dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? "Not supplied"} · {boundary.Provenance}";

    /// <summary>
    /// Always lists all three figures, even when lunch is zero, unlike HoursDetail in the table.
    /// </summary>
    private static string HoursEvidence(WorkTimesheetRecord record) =>
        $"{FormatDecimal(record.Time.HoursClocked)} clocked · {FormatDecimal(record.Time.LunchHours)} lunch · {FormatDecimal(record.Time.HoursWorked)} worked";

    /// <summary>
    /// Reads "Not supplied" only when both the edit time and the editor are missing. When just one
    /// exists, both parts are printed with their own fallbacks, as in "not supplied · by jsmith".
    /// </summary>
    private static string EditedEvidence(WorkTimesheetRecord record) =>
        record.Audit.LastEditedAt is null && string.IsNullOrWhiteSpace(record.Audit.LastEditedBy)
            ? "Not supplied"
            : EvidenceTimestamp(record.Audit.LastEditedAt) + " · by " + EvidenceValue(record.Audit.LastEditedBy);

    /// <summary>
    /// Lists organisation, system, kind and source session id, followed by the source's native
    /// code.
    /// </summary>
    private static string SessionIdentityEvidence(WorkSessionContext session) =>
        $"{EvidenceValue(session.Identity.OrganisationCode)} / {EvidenceValue(session.Identity.Source.System)} / {EvidenceValue(session.Identity.Source.Kind)} / {EvidenceValue(session.Identity.SourceSessionId)} · native {EvidenceValue(session.Identity.Source.NativeCode)}";

    private static string SessionTitleEvidence(WorkSessionContext session) =>
        $"{EvidenceValue(session.Title)} · {session.Identity.WorkDate:dd MMM yyyy}";

    /// <summary>
    /// Either end of the session window may be missing and falls back on its own.
    /// </summary>
    private static string SessionWindowEvidence(WorkSessionContext session) =>
        $"{session.StartedAt?.ToString("dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? "Not supplied"} to {session.FinishedAt?.ToString("dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? "Not supplied"}";

    private static string SessionLifecycleEvidence(WorkSessionContext session) =>
        $"{session.Lifecycle.State} · {session.Lifecycle.Basis} · reason {EvidenceValue(session.Lifecycle.ReasonCode)}";

    /// <summary>
    /// Shows when the lifecycle state was determined and the time of its last evidence, each
    /// possibly "not supplied".
    /// </summary>
    private static string LifecycleTimingEvidence(WorkSessionContext session) =>
        EvidenceTimestamp(session.Lifecycle.DeterminedAt) + " · last evidence " + EvidenceTimestamp(session.Lifecycle.LastEvidenceAt);

    /// <summary>
    /// Identifies the target by session id when one exists, and otherwise by its title.
    /// </summary>
    private static string TargetSessionIdentifier(WorkSessionOperationalKey key) =>
        string.IsNullOrWhiteSpace(key.SourceSessionId) ? EvidenceValue(key.Title) : "session " + key.SourceSessionId;

    /// <summary>
    /// Value of one host filter option: Code is compared against records, and Label is what the
    /// select shows.
    /// </summary>
    private sealed record HostOption(string Code, string Label);

    /// <summary>
    /// Custom is listed first, so it is the enum's default value.
    /// </summary>
    private enum ViewPreset
    {
        Custom,
        Today,
        CurrentWeek,
        LastWeek
    }

    /// <summary>
    /// Detaches both Changed handlers, so later events no longer reach this component and trigger
    /// reloads.
    /// </summary>
    public void Dispose()
    {
        WorkspaceSession.Changed -= HandleContextChanged;
        OrganisationSelection.Changed -= HandleContextChanged;
    }

    /// <summary>
    /// Runs Dispose first, then releases the JavaScript export module if an export ever imported
    /// it.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        Dispose();
        if (exportModule is not null)
        {
            await exportModule.DisposeAsync();
        }
    }
}
