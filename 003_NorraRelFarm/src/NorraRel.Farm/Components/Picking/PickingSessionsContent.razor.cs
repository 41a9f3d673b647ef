/*
 * Renders a Blazor page that loads picking sessions for a date range under the selected
 * organisation, loads picker performance for one clicked session, inspects one clicked picker,
 * charts that performance and exports either list as a spreadsheet. BuildRenderTree and its Render
 * helpers only read the component's fields; the event handlers change them and Blazor re-renders
 * afterwards. Data flows one way: LoadSessionsAsync fills sessions, SelectSessionAsync fills
 * selectedPerformance for one session, SelectPicker sets selectedPicker, and the inspector, charts
 * and exports are derived from those. OnInitializedAsync subscribes to organisation changes before
 * the first load, and Dispose removes that subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Components.Charts;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Charts.PickingPerformance;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;
using Yummy.Picking;
using Yummy.Performance;

namespace NorraRel.Farm.Components.Picking;

/// <summary>
/// IDisposable is implemented so that Dispose can detach the organisation Changed handler. Blazor
/// calls Dispose when the component leaves the page, which stops a long-lived selection state from
/// keeping this instance alive or reloading it after removal.
/// </summary>
public class PickingSessionsContent : ComponentBase, IDisposable
{
    /// <summary>
    /// This is the CSS isolation attribute. It has to match the b-p25qtge3fs literal written into
    /// the static markup strings below, or those elements lose their scoped styles.
    /// </summary>
    private const string ScopeId = "b-p25qtge3fs";

    /// <summary>
    /// Both lists are readonly and are cleared and refilled in place rather than replaced. Every
    /// render helper, chart builder and export therefore reads the same instance. Code that needs a
    /// fresh list should call Clear and AddRange as the loaders do, not assign a new one.
    /// </summary>
    private readonly List<PickSession> sessions = [];
    /// <summary>
    /// Holds the pickers of selectedSession only, sorted by kg per hour. It is emptied at the start
    /// of every session load and every performance load, so it is empty while a performance query
    /// is running and after one fails.
    /// </summary>
    private readonly List<PerfPicker> selectedPerformance = [];
    /// <summary>
    /// One factory instance builds the chart points, the line chart model and the heatmap for the
    /// whole life of the component. Each build is handed the current selectedPerformance, so the
    /// factory is given no state of its own by this class.
    /// </summary>
    private readonly PickingPerformanceChartFactory chartFactory = new();

    /// <summary>
    /// The default range is the last 7 days including today: six days back through today.
    /// </summary>
    private string startDateText = DateOnly.FromDateTime(DateTime.Today.AddDays(-6)).ToString("yyyy-MM-dd");
    /// <summary>
    /// The dates are kept as text in the HTML date format yyyy-MM-dd, which is what a date input
    /// expects in its value attribute. StartDate and EndDate parse the text on every read, so the
    /// stored text and the dates the query uses can differ.
    /// </summary>
    private string endDateText = DateOnly.FromDateTime(DateTime.Today).ToString("yyyy-MM-dd");
    /// <summary>
    /// Set by SelectSessionAsync before its query runs and cleared by every session load. The hero
    /// aside, the picker panel and the performance export all key off it, and the export uses its
    /// WorkDate in the file name.
    /// </summary>
    private PickSession? selectedSession;
    /// <summary>
    /// Refers to an item of selectedPerformance. It is cleared whenever that list is cleared, so
    /// the inspector and the chart highlight never point at a picker from an earlier session.
    /// </summary>
    private PerfPicker? selectedPicker;
    /// <summary>
    /// One status line shared by loads, errors, date edits and confirmation. The last writer wins,
    /// and a null, empty or whitespace value hides the banner.
    /// </summary>
    private string? statusMessage;
    /// <summary>
    /// True from the start of LoadSessionsAsync until its finally block. It disables the date
    /// inputs and the Load button, and it makes CanLoadSessions false, which stops a second load
    /// from starting while one is running.
    /// </summary>
    private bool isLoadingSessions;
    /// <summary>
    /// True while the newest performance query is outstanding. Only the load whose version is still
    /// current clears it, so an older load finishing late cannot hide the loading card of a newer
    /// one.
    /// </summary>
    private bool isLoadingPerformance;
    /// <summary>
    /// Set only by ConfirmLargeRange and cleared by every date edit. It has no effect for ranges of
    /// 7 days or less, which load without it.
    /// </summary>
    private bool largeRangeConfirmed;
    /// <summary>
    /// Set by HandleOrganisationChanged when the organisation changes during a running session
    /// load. LoadSessionsAsync checks it after its finally block and runs one more load, so the
    /// final list matches the organisation selected last.
    /// </summary>
    private bool sessionsReloadPending;
    /// <summary>
    /// A counter that each session click increments and captures. A performance load writes its
    /// results only while the captured number still equals this field. With clicks on A then B, A
    /// captures 1 and B captures 2; when A returns late, 1 differs from 2, so A's rows are dropped.
    /// </summary>
    private int performanceLoadVersion;

    /// <summary>
    /// The injected properties are set by the framework before OnInitializedAsync runs. The
    /// default! initialisers only satisfy nullable analysis and are never read.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;
    [Inject] private IPickingSessionsPageQuery PickingSessionsQuery { get; set; } = default!;

    /// <summary>
    /// The subtitle follows the organisation state on each render, so it switches text as soon as
    /// an organisation is chosen or cleared.
    /// </summary>
    private string HeroCopy => OrganisationSelection.Current is null
        ? "Select a Farm organisation to load yapi-backed Picking sessions."
        : "Session lists are range-loaded; picker performance is loaded only for the selected session.";

    /// <summary>
    /// Input that does not parse falls back to the default start date of six days ago. The text box
    /// keeps what the user typed, but the query uses the fallback date.
    /// </summary>
    private DateOnly StartDate =>
        DateOnly.TryParse(startDateText, out var parsed)
            ? parsed
            : DateOnly.FromDateTime(DateTime.Today.AddDays(-6));

    /// <summary>
    /// Text that does not parse falls back to today, mirroring StartDate. With both fields invalid
    /// the range becomes the default 7 days.
    /// </summary>
    private DateOnly EndDate =>
        DateOnly.TryParse(endDateText, out var parsed)
            ? parsed
            : DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// The count includes both ends, so 2024-01-01 to 2024-01-07 gives 7. A reversed range gives 0,
    /// and that disables loading.
    /// </summary>
    private int RangeDays => Math.Max(0, EndDate.DayNumber - StartDate.DayNumber + 1);

    /// <summary>
    /// Ranges up to 7 days load straight away. Longer ranges need ConfirmLargeRange first, and any
    /// date edit resets that confirmation.
    /// </summary>
    private bool CanLoadSessions =>
        !isLoadingSessions && RangeDays > 0 && (RangeDays <= 7 || largeRangeConfirmed);

    /// <summary>
    /// Built from the parsed dates, so the label shows the range the next query will use, including
    /// any fallback dates, rather than the raw text in the boxes.
    /// </summary>
    private string DateRangeLabel =>
        $"{StartDate:yyyy-MM-dd} to {EndDate:yyyy-MM-dd}";

    /// <summary>
    /// The render tree is written by hand. Sequence numbers are constant literals that rise in
    /// source order through this method and the Render helpers it calls, which lets Blazor's diff
    /// match frames between renders. New frames need unused numbers that keep that order, and the
    /// hard-coded scope attribute has to be repeated on each element.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // PageTitle takes its text as a ChildContent fragment. The fragment uses its own builder,
        // so sequence number 2 inside it does not clash with the outer frames.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Picking Sessions")));
        builder.CloseComponent();
        // The single-space markup frames keep a space between sibling elements, as whitespace in
        // markup would, so inline layout is not squeezed.
        builder.AddMarkupContent(3, " ");

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "picking-sessions-page");
        // The two-argument AddAttribute writes a bare attribute with no value. The scoped CSS
        // selectors match on that attribute's presence.
        builder.AddAttribute(6, ScopeId);

        builder.OpenComponent<PageHero>(7);
        builder.AddComponentParameter(8, "Kicker", "Farm");
        builder.AddComponentParameter(9, "Title", "Picking Sessions");
        builder.AddComponentParameter(10, "Subtitle", HeroCopy);
        // RenderHeroAside is passed as a delegate, so PageHero runs it when it renders, and it
        // reads sessions and selectedSession at that moment.
        builder.AddAttribute(11, "Aside", (RenderFragment)RenderHeroAside);
        builder.CloseComponent();

        // Without an organisation only the prompt card is shown. The toolbar, the lists and the
        // charts are skipped, so none of the handlers that need an organisation can be reached
        // from the page.
        if (OrganisationSelection.Current is null)
        {
            builder.OpenComponent<StateCard>(28);
            builder.AddComponentParameter(29, "Title", "Choose a Farm organisation");
            builder.AddComponentParameter(30, "Copy", "Select a Farm organisation before loading Picking session data.");
            builder.AddComponentParameter(31, "ActionHref", "/organisations");
            builder.AddComponentParameter(32, "ActionLabel", "Choose Organisation");
            builder.CloseComponent();
        }
        else
        {
            // The toolbar is rendered before the range warning and the status banner, so the date
            // inputs and buttons stay in place while messages come and go below them.
            RenderToolbar(builder);

            // The warning and confirm button appear only while an over-long range is still
            // unconfirmed. Confirming hides them and enables Load Sessions.
            if (RangeDays > 7 && !largeRangeConfirmed)
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "range-guard");
                builder.AddAttribute(81, ScopeId);
                builder.OpenElement(82, "span");
                builder.AddAttribute(83, ScopeId);
                builder.AddContent(84, "This range is ");
                // The count is the inclusive RangeDays value, so a start date thirteen days before
                // the end shows 14 here and on the confirm button.
                builder.AddContent(85, RangeDays);
                builder.AddContent(86, " days. Picking sessions default to 7 days or less.");
                builder.CloseElement();
                builder.AddMarkupContent(87, " ");
                builder.OpenElement(88, "button");
                builder.AddAttribute(89, "type", "button");
                builder.AddAttribute(90, "class", "session-button");
                // Passing this as the receiver makes Blazor re-render the component after
                // ConfirmLargeRange. That re-render hides this warning and enables Load Sessions.
                builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmLargeRange));
                builder.AddAttribute(92, ScopeId);
                builder.AddContent(93, "Load ");
                builder.AddContent(94, RangeDays);
                builder.AddContent(95, " Days");
                builder.CloseElement();
                builder.CloseElement();
            }

            // The banner appears only when the status text has visible characters, so
            // HandleDateChanged can hide it by setting null.
            if (!string.IsNullOrWhiteSpace(statusMessage))
            {
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "session-message");
                builder.AddAttribute(98, ScopeId);
                builder.AddContent(99, statusMessage);
                builder.CloseElement();
            }

            // The workbench holds two columns: a left column that stacks the session list, the
            // picker list and the inspector, and the chart panel beside it.
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "session-workbench");
            builder.AddAttribute(102, ScopeId);

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "session-left");
            builder.AddAttribute(105, ScopeId);
            RenderSessionList(builder);
            builder.AddMarkupContent(171, " ");
            RenderPickerList(builder);
            builder.AddMarkupContent(244, " ");
            RenderPickerInspector(builder);
            builder.CloseElement();

            builder.AddMarkupContent(462, " ");
            RenderChartPanel(builder);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the two hero cards: one shows the number of loaded sessions with the date range, the
    /// other shows the selected session with its picker count. DateRangeLabel reads the current
    /// inputs, so after a date edit the label shows the new range while the count still belongs to
    /// the last load.
    /// </summary>
    private void RenderHeroAside(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageAsideCard>(12);
        builder.AddComponentParameter(13, "Eyebrow", "Loaded Sessions");
        builder.AddComponentParameter(14, "Value", sessions.Count.ToString());
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(16, "span");
            content.AddAttribute(17, ScopeId);
            content.AddContent(18, DateRangeLabel);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(19, " ");
        builder.OpenComponent<PageAsideCard>(20);
        builder.AddComponentParameter(21, "Eyebrow", "Selected Session");
        // Shows None until a session is clicked. Every session load clears the selection, so after
        // a reload it shows None again.
        builder.AddComponentParameter(22, "Value", selectedSession?.SessionDescription ?? "None");
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(24, "span");
            content.AddAttribute(25, ScopeId);
            // The picker count is zero while a performance load is running, because
            // selectedPerformance is cleared before the query.
            content.AddContent(26, selectedPerformance.Count);
            content.AddContent(27, " pickers");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The date inputs are bound one way: value comes from the text fields, and onchange writes
    /// back through the handlers. Edits therefore take effect when the browser fires change, not on
    /// each keystroke.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "session-toolbar");
        builder.AddAttribute(35, ScopeId);

        builder.OpenElement(36, "label");
        builder.AddAttribute(37, ScopeId);
        builder.AddMarkupContent(38, " Start ");
        builder.OpenElement(39, "input");
        builder.AddAttribute(40, "type", "date");
        builder.AddAttribute(41, "value", startDateText);
        builder.AddAttribute(42, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleStartDateChanged));
        // Blazor leaves the disabled attribute out when the value is false. The inputs are locked
        // only during a session load, so the range cannot be edited while a query for it is
        // running.
        builder.AddAttribute(43, "disabled", isLoadingSessions);
        builder.AddAttribute(44, ScopeId);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(45, " ");

        builder.OpenElement(46, "label");
        builder.AddAttribute(47, ScopeId);
        builder.AddMarkupContent(48, " End ");
        builder.OpenElement(49, "input");
        builder.AddAttribute(50, "type", "date");
        builder.AddAttribute(51, "value", endDateText);
        builder.AddAttribute(52, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleEndDateChanged));
        builder.AddAttribute(53, "disabled", isLoadingSessions);
        builder.AddAttribute(54, ScopeId);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(55, " ");

        builder.OpenElement(56, "button");
        builder.AddAttribute(57, "type", "button");
        builder.AddAttribute(58, "class", "session-button");
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadSessionsAsync));
        // For example, a 10-day range keeps this disabled until the range is confirmed, and a
        // reversed range keeps it disabled because RangeDays is 0.
        builder.AddAttribute(60, "disabled", !CanLoadSessions);
        builder.AddAttribute(61, ScopeId);
        builder.AddContent(62, isLoadingSessions ? "Loading..." : "Load Sessions");
        builder.CloseElement();
        builder.AddMarkupContent(63, " ");

        builder.OpenElement(64, "button");
        builder.AddAttribute(65, "type", "button");
        builder.AddAttribute(66, "class", "session-button");
        builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportSessionsAsync));
        // ExportSessionsAsync repeats this check, so calling it with an empty list does nothing
        // even if the button state is stale.
        builder.AddAttribute(68, "disabled", sessions.Count == 0);
        builder.AddAttribute(69, ScopeId);
        builder.AddMarkupContent(70, " Export Sessions ");
        builder.CloseElement();
        builder.AddMarkupContent(71, " ");

        builder.OpenElement(72, "button");
        builder.AddAttribute(73, "type", "button");
        builder.AddAttribute(74, "class", "session-button");
        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportPerformanceAsync));
        // Disabled while no performance rows are loaded, which covers no selection, a running load
        // and a session that returned nothing.
        builder.AddAttribute(76, "disabled", selectedPerformance.Count == 0);
        builder.AddAttribute(77, ScopeId);
        builder.AddMarkupContent(78, " Export Performance ");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The empty card covers three cases: no load has run yet, the last load returned no sessions,
    /// and the last load failed, since the list is cleared before the query.
    /// </summary>
    private void RenderSessionList(RenderTreeBuilder builder)
    {
        builder.OpenElement(106, "section");
        builder.AddAttribute(107, "class", "session-panel session-list-panel");
        builder.AddAttribute(108, ScopeId);
        builder.OpenComponent<PageSectionHeader>(109);
        builder.AddComponentParameter(110, "Kicker", "Sessions");
        builder.AddComponentParameter(111, "Title", "Pick Sessions");
        builder.AddComponentParameter(112, "Description", "Selecting a row loads picker performance only for that session.");
        builder.CloseComponent();

        if (sessions.Count == 0)
        {
            builder.OpenComponent<StateCard>(113);
            builder.AddComponentParameter(114, "Title", "No sessions loaded");
            builder.AddComponentParameter(115, "Copy", "Choose a date range and load Picking sessions.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "session-grid-wrap");
            builder.AddAttribute(118, ScopeId);
            builder.OpenElement(119, "table");
            builder.AddAttribute(120, "class", "session-grid");
            builder.AddAttribute(121, ScopeId);
            // The scope attribute is hard-coded here because raw markup does not go through
            // AddAttribute. If ScopeId changes, this text has to change with it.
            builder.AddMarkupContent(122,
                "<thead b-p25qtge3fs><tr b-p25qtge3fs><th b-p25qtge3fs>Date</th> <th b-p25qtge3fs>Session</th> <th b-p25qtge3fs>Division</th> <th b-p25qtge3fs>Location</th> <th b-p25qtge3fs>Activity</th> <th b-p25qtge3fs>Workers</th> <th b-p25qtge3fs>Kgs</th> <th b-p25qtge3fs>Outers</th> <th b-p25qtge3fs>Cost</th> <th b-p25qtge3fs>Status</th></tr></thead> ");
            builder.OpenElement(123, "tbody");
            builder.AddAttribute(124, ScopeId);

            foreach (var session in sessions)
            {
                builder.OpenElement(125, "tr");
                // A null class value makes Blazor leave the class attribute out, so unselected
                // rows carry no class.
                builder.AddAttribute(126, "class", IsSelected(session) ? "selected-row" : null);
                // The lambda captures the loop variable for each row, so each click selects its
                // own session. Sequence numbers stay fixed inside the loop, so Blazor compares
                // rows by their position in the list.
                builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSessionAsync(session)));
                builder.AddAttribute(128, ScopeId);

                builder.OpenElement(129, "td");
                builder.AddAttribute(130, ScopeId);
                builder.AddContent(131, session.WorkDate.ToString("yyyy-MM-dd"));
                builder.CloseElement();
                builder.AddMarkupContent(132, " ");

                builder.OpenElement(133, "td");
                builder.AddAttribute(134, ScopeId);
                builder.AddContent(135, session.SessionDescription);
                builder.CloseElement();
                builder.AddMarkupContent(136, " ");

                // The division cell reads as the name followed by the code in brackets, for
                // example North (N1). The export writes the same combined text into its Division
                // column.
                builder.OpenElement(137, "td");
                builder.AddAttribute(138, ScopeId);
                builder.AddContent(139, session.DivisionName);
                builder.AddContent(140, " (");
                builder.AddContent(141, session.DivisionCode);
                builder.AddContent(142, ")");
                builder.CloseElement();
                builder.AddMarkupContent(143, " ");

                builder.OpenElement(144, "td");
                builder.AddAttribute(145, ScopeId);
                builder.AddContent(146, session.LocationName);
                builder.CloseElement();
                builder.AddMarkupContent(147, " ");

                builder.OpenElement(148, "td");
                builder.AddAttribute(149, ScopeId);
                builder.AddContent(150, session.ActivityName);
                builder.CloseElement();
                builder.AddMarkupContent(151, " ");

                builder.OpenElement(152, "td");
                builder.AddAttribute(153, ScopeId);
                builder.AddContent(154, session.WorkerCount);
                builder.CloseElement();
                builder.AddMarkupContent(155, " ");

                builder.OpenElement(156, "td");
                builder.AddAttribute(157, ScopeId);
                // Null quantities show as an empty cell, not as 0. The cost column below behaves
                // the same way.
                builder.AddContent(158, FormatDecimal(session.KgsPicked));
                builder.CloseElement();
                builder.AddMarkupContent(159, " ");

                builder.OpenElement(160, "td");
                builder.AddAttribute(161, ScopeId);
                builder.AddContent(162, FormatDecimal(session.OuterCount));
                builder.CloseElement();
                builder.AddMarkupContent(163, " ");

                builder.OpenElement(164, "td");
                builder.AddAttribute(165, ScopeId);
                // The currency symbol and separators come from the current culture, so the same
                // value can render differently for different users.
                builder.AddContent(166, FormatMoney(session.Cost));
                builder.CloseElement();
                builder.AddMarkupContent(167, " ");

                builder.OpenElement(168, "td");
                builder.AddAttribute(169, ScopeId);
                builder.AddContent(170, session.IsOngoing ? "Ongoing" : "Finished");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The branches are ordered: no selection, then loading, then empty, then the table. The
    /// loading check has to come before the empty check, because selectedPerformance is empty
    /// during a load and would otherwise show the No picker performance card.
    /// </summary>
    private void RenderPickerList(RenderTreeBuilder builder)
    {
        builder.OpenElement(172, "section");
        builder.AddAttribute(173, "class", "session-panel picker-list-panel");
        builder.AddAttribute(174, ScopeId);
        builder.OpenComponent<PageSectionHeader>(175);
        builder.AddComponentParameter(176, "Kicker", "Selected Session");
        builder.AddComponentParameter(177, "Title", "Picker Performance");
        builder.AddComponentParameter(178, "Description", "Performance is loaded only after a session is selected.");
        builder.CloseComponent();

        if (selectedSession is null)
        {
            builder.OpenComponent<StateCard>(179);
            builder.AddComponentParameter(180, "Title", "No selected session");
            builder.AddComponentParameter(181, "Copy", "Select a session to load its picker performance.");
            builder.CloseComponent();
        }
        else if (isLoadingPerformance)
        {
            builder.OpenComponent<StateCard>(182);
            builder.AddComponentParameter(183, "Title", "Loading performance");
            builder.AddComponentParameter(184, "Copy", "Loading selected-session picker performance through yapi.");
            builder.CloseComponent();
        }
        else if (selectedPerformance.Count == 0)
        {
            builder.OpenComponent<StateCard>(185);
            builder.AddComponentParameter(186, "Title", "No picker performance");
            builder.AddComponentParameter(187, "Copy", "The selected session returned no picker performance rows.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(188, "div");
            builder.AddAttribute(189, "class", "session-grid-wrap");
            builder.AddAttribute(190, ScopeId);
            builder.OpenElement(191, "table");
            builder.AddAttribute(192, "class", "session-grid");
            builder.AddAttribute(193, ScopeId);
            builder.AddMarkupContent(194,
                "<thead b-p25qtge3fs><tr b-p25qtge3fs><th b-p25qtge3fs>Employee</th> <th b-p25qtge3fs>Employer</th> <th b-p25qtge3fs>Hours</th> <th b-p25qtge3fs>Lunch</th> <th b-p25qtge3fs>Kgs</th> <th b-p25qtge3fs>Kgs/Hr</th> <th b-p25qtge3fs>Outers</th> <th b-p25qtge3fs>Units/Hr</th> <th b-p25qtge3fs>Piece Pay</th> <th b-p25qtge3fs>Hourly Pay</th> <th b-p25qtge3fs>Warnings</th></tr></thead> ");
            builder.OpenElement(195, "tbody");
            builder.AddAttribute(196, ScopeId);

            foreach (var picker in selectedPerformance)
            {
                builder.OpenElement(197, "tr");
                builder.AddAttribute(198, "class", IsSelectedPicker(picker) ? "selected-row" : null);
                // Clicking a picker row only sets selectedPicker and runs no query. The re-render
                // then updates the row highlight, the inspector and the chart highlight.
                builder.AddAttribute(199, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPicker(picker)));
                builder.AddAttribute(200, ScopeId);

                builder.OpenElement(201, "td");
                builder.AddAttribute(202, ScopeId);
                builder.AddContent(203, picker.EmployeeName);
                builder.CloseElement();
                builder.AddMarkupContent(204, " ");

                builder.OpenElement(205, "td");
                builder.AddAttribute(206, ScopeId);
                builder.AddContent(207, picker.EmployerName);
                builder.CloseElement();
                builder.AddMarkupContent(208, " ");

                builder.OpenElement(209, "td");
                builder.AddAttribute(210, ScopeId);
                // HoursWorked is a double while the other numeric columns are decimals, so it goes
                // through FormatDouble. The output looks the same, for example 7.5.
                builder.AddContent(211, FormatDouble(picker.HoursWorked));
                builder.CloseElement();
                builder.AddMarkupContent(212, " ");

                builder.OpenElement(213, "td");
                builder.AddAttribute(214, ScopeId);
                builder.AddContent(215, FormatDecimal(picker.LunchTime));
                builder.CloseElement();
                builder.AddMarkupContent(216, " ");

                builder.OpenElement(217, "td");
                builder.AddAttribute(218, ScopeId);
                builder.AddContent(219, FormatDecimal(picker.Kgs));
                builder.CloseElement();
                builder.AddMarkupContent(220, " ");

                builder.OpenElement(221, "td");
                builder.AddAttribute(222, ScopeId);
                builder.AddContent(223, FormatDecimal(picker.KgsPerHour));
                builder.CloseElement();
                builder.AddMarkupContent(224, " ");

                builder.OpenElement(225, "td");
                builder.AddAttribute(226, ScopeId);
                builder.AddContent(227, FormatDecimal(picker.OuterCount));
                builder.CloseElement();
                builder.AddMarkupContent(228, " ");

                builder.OpenElement(229, "td");
                builder.AddAttribute(230, ScopeId);
                builder.AddContent(231, FormatDecimal(picker.UnitsPerHour));
                builder.CloseElement();
                builder.AddMarkupContent(232, " ");

                builder.OpenElement(233, "td");
                builder.AddAttribute(234, ScopeId);
                builder.AddContent(235, FormatMoney(picker.PayIfPieceRate));
                builder.CloseElement();
                builder.AddMarkupContent(236, " ");

                builder.OpenElement(237, "td");
                builder.AddAttribute(238, ScopeId);
                builder.AddContent(239, FormatMoney(picker.PayIfHourly));
                builder.CloseElement();
                builder.AddMarkupContent(240, " ");

                builder.OpenElement(241, "td");
                builder.AddAttribute(242, ScopeId);
                // The warning count is written as is, with no formatting, so it always shows a
                // number.
                builder.AddContent(243, picker.NumWarnings);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the selected picker as a set of property rows, counts of its child collections, every
    /// work unit, every time row and a preview of its events. Nothing here is cached; each render
    /// reads the picker's collections again.
    /// </summary>
    private void RenderPickerInspector(RenderTreeBuilder builder)
    {
        builder.OpenElement(245, "section");
        builder.AddAttribute(246, "class", "session-panel picker-inspector-panel");
        builder.AddAttribute(247, ScopeId);
        builder.OpenComponent<PageSectionHeader>(248);
        builder.AddComponentParameter(249, "Kicker", "Object Inspector");
        builder.AddComponentParameter(250, "Title", "Selected PerfPicker");
        builder.AddComponentParameter(251, "Description", "Structure of the selected picker object returned by yapi.");
        builder.CloseComponent();

        if (selectedPicker is null)
        {
            builder.OpenComponent<StateCard>(252);
            builder.AddComponentParameter(253, "Title", "No selected picker");
            builder.AddComponentParameter(254, "Copy", "Select a picker row to inspect its properties and child collections.");
            builder.CloseComponent();
        }
        else
        {
            // The field is read once into a local, so every part of the inspector uses the same
            // picker and needs no further null checks.
            var picker = selectedPicker;

            builder.OpenElement(255, "div");
            builder.AddAttribute(256, "class", "picker-inspector-wrap");
            builder.AddAttribute(257, ScopeId);

            builder.OpenElement(258, "div");
            builder.AddAttribute(259, "class", "picker-inspector-heading");
            builder.AddAttribute(260, ScopeId);
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, ScopeId);
            builder.OpenElement(263, "strong");
            builder.AddAttribute(264, ScopeId);
            builder.AddContent(265, picker.EmployeeName);
            builder.CloseElement();
            builder.AddMarkupContent(266, " ");
            builder.OpenElement(267, "span");
            builder.AddAttribute(268, ScopeId);
            builder.AddContent(269, "EmployeeId ");
            builder.AddContent(270, picker.EmployeeId);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(271, " ");
            builder.OpenElement(272, "span");
            builder.AddAttribute(273, ScopeId);
            // The runtime type name is shown, so a subtype of PerfPicker displays its own name
            // rather than PerfPicker.
            builder.AddContent(274, picker.GetType().Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(275, " ");

            builder.OpenElement(276, "div");
            builder.AddAttribute(277, "class", "picker-inspector-section");
            builder.AddAttribute(278, ScopeId);
            builder.AddMarkupContent(279, "<h3 b-p25qtge3fs>Properties</h3> ");
            builder.OpenElement(280, "div");
            builder.AddAttribute(281, "class", "picker-property-grid");
            builder.AddAttribute(282, ScopeId);
            // The rows and their order come from SelectedPickerProperties. A new field is shown by
            // adding a row there, not here.
            foreach (var property in SelectedPickerProperties)
            {
                builder.OpenElement(283, "div");
                builder.AddAttribute(284, "class", "picker-property-row");
                builder.AddAttribute(285, ScopeId);
                builder.OpenElement(286, "span");
                builder.AddAttribute(287, ScopeId);
                builder.AddContent(288, property.Name);
                builder.CloseElement();
                builder.AddMarkupContent(289, " ");
                builder.OpenElement(290, "strong");
                builder.AddAttribute(291, ScopeId);
                builder.AddContent(292, property.Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(293, " ");

            builder.OpenElement(294, "div");
            builder.AddAttribute(295, "class", "picker-inspector-section");
            builder.AddAttribute(296, ScopeId);
            builder.AddMarkupContent(297, "<h3 b-p25qtge3fs>Child Collections</h3> ");
            builder.OpenElement(298, "div");
            builder.AddAttribute(299, "class", "picker-child-summary");
            builder.AddAttribute(300, ScopeId);
            builder.OpenElement(301, "div");
            builder.AddAttribute(302, ScopeId);
            builder.AddMarkupContent(303, "<span b-p25qtge3fs>WorkUnits</span> ");
            builder.OpenElement(304, "strong");
            builder.AddAttribute(305, ScopeId);
            // WorkUnits is read through Length, while Times and Events are read through Count.
            // Count walks the whole sequence unless it is already a collection.
            builder.AddContent(306, picker.WorkUnits.Length);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(307, " ");
            builder.OpenElement(308, "div");
            builder.AddAttribute(309, ScopeId);
            builder.AddMarkupContent(310, "<span b-p25qtge3fs>Times</span> ");
            builder.OpenElement(311, "strong");
            builder.AddAttribute(312, ScopeId);
            builder.AddContent(313, picker.Times.Count());
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(314, " ");
            builder.OpenElement(315, "div");
            builder.AddAttribute(316, ScopeId);
            builder.AddMarkupContent(317, "<span b-p25qtge3fs>Events</span> ");
            builder.OpenElement(318, "strong");
            builder.AddAttribute(319, ScopeId);
            builder.AddContent(320, picker.Events.Count());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(321, " ");

            builder.OpenElement(322, "div");
            builder.AddAttribute(323, "class", "picker-inspector-section");
            builder.AddAttribute(324, ScopeId);
            builder.AddMarkupContent(325, "<h3 b-p25qtge3fs>WorkUnits</h3>");
            if (picker.WorkUnits.Length == 0)
            {
                builder.AddMarkupContent(326, "<p class=\"picker-inspector-empty\" b-p25qtge3fs>No work units returned.</p>");
            }
            else
            {
                builder.OpenElement(327, "div");
                builder.AddAttribute(328, "class", "picker-child-list");
                builder.AddAttribute(329, ScopeId);
                foreach (var unit in picker.WorkUnits)
                {
                    builder.OpenElement(330, "article");
                    builder.AddAttribute(331, "class", "picker-child-card");
                    builder.AddAttribute(332, ScopeId);

                    builder.OpenElement(333, "div");
                    builder.AddAttribute(334, "class", "picker-child-card-top");
                    builder.AddAttribute(335, ScopeId);
                    builder.OpenElement(336, "strong");
                    builder.AddAttribute(337, ScopeId);
                    builder.AddContent(338, unit.UnitName);
                    builder.CloseElement();
                    builder.AddMarkupContent(339, " ");
                    builder.OpenElement(340, "span");
                    builder.AddAttribute(341, ScopeId);
                    builder.AddContent(342, "UnitId ");
                    builder.AddContent(343, unit.UnitId);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(344, " ");

                    builder.OpenElement(345, "div");
                    builder.AddAttribute(346, "class", "picker-child-fields");
                    builder.AddAttribute(347, ScopeId);
                    builder.OpenElement(348, "span");
                    builder.AddAttribute(349, ScopeId);
                    builder.AddContent(350, "PayBy: ");
                    // PayBy is shown through ToString, so an enum shows its member name and a null
                    // shows as empty.
                    builder.AddContent(351, FormatValue(unit.PayBy));
                    builder.CloseElement();
                    builder.AddMarkupContent(352, " ");
                    builder.OpenElement(353, "span");
                    builder.AddAttribute(354, ScopeId);
                    builder.AddContent(355, "Rate: ");
                    builder.AddContent(356, FormatDecimal(unit.Rate));
                    builder.CloseElement();
                    builder.AddMarkupContent(357, " ");
                    builder.OpenElement(358, "span");
                    builder.AddAttribute(359, ScopeId);
                    builder.AddContent(360, "Payable Qty: ");
                    builder.AddContent(361, FormatDecimal(unit.PayableQty));
                    builder.CloseElement();
                    builder.AddMarkupContent(362, " ");
                    builder.OpenElement(363, "span");
                    builder.AddAttribute(364, ScopeId);
                    builder.AddContent(365, "Pay: ");
                    builder.AddContent(366, FormatMoney(unit.Pay));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(367, " ");

                    builder.OpenElement(368, "div");
                    builder.AddAttribute(369, "class", "picker-child-detail");
                    builder.AddAttribute(370, ScopeId);
                    // The pay variants are joined into one line, for example Tray: 12, Bin: 3.5.
                    // An empty variant list gives an empty detail line.
                    builder.AddContent(371, FormatPayVariants(unit.PayVariants));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(372, " ");

            builder.OpenElement(373, "div");
            builder.AddAttribute(374, "class", "picker-inspector-section");
            builder.AddAttribute(375, ScopeId);
            builder.AddMarkupContent(376, "<h3 b-p25qtge3fs>Times</h3>");
            if (!picker.Times.Any())
            {
                builder.AddMarkupContent(377, "<p class=\"picker-inspector-empty\" b-p25qtge3fs>No time rows returned.</p>");
            }
            else
            {
                builder.OpenElement(378, "div");
                builder.AddAttribute(379, "class", "picker-mini-table-wrap");
                builder.AddAttribute(380, ScopeId);
                builder.OpenElement(381, "table");
                builder.AddAttribute(382, "class", "picker-mini-table");
                builder.AddAttribute(383, ScopeId);
                builder.AddMarkupContent(384,
                    "<thead b-p25qtge3fs><tr b-p25qtge3fs><th b-p25qtge3fs>Start</th> <th b-p25qtge3fs>Finish</th> <th b-p25qtge3fs>Worked</th> <th b-p25qtge3fs>Lunch</th> <th b-p25qtge3fs>Division</th> <th b-p25qtge3fs>Piecework</th></tr></thead> ");
                builder.OpenElement(385, "tbody");
                builder.AddAttribute(386, ScopeId);
                foreach (var time in picker.Times)
                {
                    builder.OpenElement(387, "tr");
                    builder.AddAttribute(388, ScopeId);

                    builder.OpenElement(389, "td");
                    builder.AddAttribute(390, ScopeId);
                    // Each time cell shows the clock time and whether it was clocked or set, for
                    // example 07:30 clocked or 16:00 set. The HH pattern uses a 24-hour clock.
                    builder.AddContent(391, time.StartedAt.ToString("HH:mm"));
                    builder.AddContent(392, " ");
                    builder.AddContent(393, time.ClockedOn ? "clocked" : "set");
                    builder.CloseElement();
                    builder.AddMarkupContent(394, " ");

                    builder.OpenElement(395, "td");
                    builder.AddAttribute(396, ScopeId);
                    builder.AddContent(397, time.FinishedAt.ToString("HH:mm"));
                    builder.AddContent(398, " ");
                    builder.AddContent(399, time.ClockedOff ? "clocked" : "set");
                    builder.CloseElement();
                    builder.AddMarkupContent(400, " ");

                    builder.OpenElement(401, "td");
                    builder.AddAttribute(402, ScopeId);
                    // The worked hours come from GetHoursWorked on each time row. The Worked
                    // column can therefore differ from the Lunch column plus the start and finish
                    // times shown.
                    builder.AddContent(403, FormatDecimal(time.GetHoursWorked()));
                    builder.CloseElement();
                    builder.AddMarkupContent(404, " ");

                    builder.OpenElement(405, "td");
                    builder.AddAttribute(406, ScopeId);
                    builder.AddContent(407, FormatDecimal(time.LunchTime));
                    builder.CloseElement();
                    builder.AddMarkupContent(408, " ");

                    builder.OpenElement(409, "td");
                    builder.AddAttribute(410, ScopeId);
                    builder.AddContent(411, time.DivisionCode);
                    builder.CloseElement();
                    builder.AddMarkupContent(412, " ");

                    builder.OpenElement(413, "td");
                    builder.AddAttribute(414, ScopeId);
                    builder.AddContent(415, FormatBool(time.IsPiecework));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(416, " ");

            builder.OpenElement(417, "div");
            builder.AddAttribute(418, "class", "picker-inspector-section");
            builder.AddAttribute(419, ScopeId);
            builder.AddMarkupContent(420, "<h3 b-p25qtge3fs>Events Preview</h3>");
            if (!picker.Events.Any())
            {
                builder.AddMarkupContent(421, "<p class=\"picker-inspector-empty\" b-p25qtge3fs>No pick events returned.</p>");
            }
            else
            {
                builder.OpenElement(422, "div");
                builder.AddAttribute(423, "class", "picker-mini-table-wrap");
                builder.AddAttribute(424, ScopeId);
                builder.OpenElement(425, "table");
                builder.AddAttribute(426, "class", "picker-mini-table");
                builder.AddAttribute(427, ScopeId);
                builder.AddMarkupContent(428,
                    "<thead b-p25qtge3fs><tr b-p25qtge3fs><th b-p25qtge3fs>Time</th> <th b-p25qtge3fs>Unit</th> <th b-p25qtge3fs>Station</th> <th b-p25qtge3fs>Block</th> <th b-p25qtge3fs>Kgs</th> <th b-p25qtge3fs>Qtys</th></tr></thead> ");
                builder.OpenElement(429, "tbody");
                builder.AddAttribute(430, ScopeId);
                // At most 25 events are shown, ordered by time. The note below gives the full
                // count when more than 25 are returned.
                foreach (var pickEvent in picker.Events.OrderBy(item => item.RecordedAt).Take(25))
                {
                    builder.OpenElement(431, "tr");
                    builder.AddAttribute(432, ScopeId);

                    builder.OpenElement(433, "td");
                    builder.AddAttribute(434, ScopeId);
                    // Events are shown to the second, because several pick events can fall within
                    // the same minute.
                    builder.AddContent(435, pickEvent.RecordedAt.ToString("HH:mm:ss"));
                    builder.CloseElement();
                    builder.AddMarkupContent(436, " ");

                    builder.OpenElement(437, "td");
                    builder.AddAttribute(438, ScopeId);
                    // FormatUnitName joins the unit name and detail with a space and leaves out a
                    // detail that repeats the name.
                    builder.AddContent(439, FormatUnitName(pickEvent.UnitName, pickEvent.UnitDetail));
                    builder.CloseElement();
                    builder.AddMarkupContent(440, " ");

                    builder.OpenElement(441, "td");
                    builder.AddAttribute(442, ScopeId);
                    builder.AddContent(443, pickEvent.StationName);
                    builder.CloseElement();
                    builder.AddMarkupContent(444, " ");

                    builder.OpenElement(445, "td");
                    builder.AddAttribute(446, ScopeId);
                    builder.AddContent(447, pickEvent.BlockId);
                    builder.CloseElement();
                    builder.AddMarkupContent(448, " ");

                    builder.OpenElement(449, "td");
                    builder.AddAttribute(450, ScopeId);
                    builder.AddContent(451, FormatDecimal(pickEvent.KgsPicked));
                    builder.CloseElement();
                    builder.AddMarkupContent(452, " ");

                    builder.OpenElement(453, "td");
                    builder.AddAttribute(454, ScopeId);
                    // Each quantity prints as its PayById and formatted amount, comma-separated,
                    // for example 2: 14, 5: 3.
                    builder.AddContent(455, FormatQuantities(pickEvent.Quantities));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Events is enumerated several times here: by Any, by OrderBy and by each Count.
                // When Events is a lazy sequence, each of those runs it again.
                if (picker.Events.Count() > 25)
                {
                    builder.OpenElement(456, "p");
                    builder.AddAttribute(457, "class", "picker-inspector-empty");
                    builder.AddAttribute(458, ScopeId);
                    builder.AddContent(459, "Showing first 25 of ");
                    builder.AddContent(460, picker.Events.Count());
                    builder.AddContent(461, " events.");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The panel shows one of three states: no performance loaded, performance with no chart
    /// points, or a line chart followed by a heatmap. Both charts are built from PickerChartPoints,
    /// which calls BuildPoints again on each read.
    /// </summary>
    private void RenderChartPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(463, "section");
        builder.AddAttribute(464, "class", "picker-chart-panel");
        builder.AddAttribute(465, ScopeId);

        builder.OpenElement(466, "div");
        builder.AddAttribute(467, "class", "picker-chart-header");
        builder.AddAttribute(468, ScopeId);
        builder.AddMarkupContent(469,
            "<div b-p25qtge3fs><div class=\"chart-label\" b-p25qtge3fs>Picker Charts</div> <h2 b-p25qtge3fs>Kgs Per Hour</h2></div> ");
        builder.OpenElement(470, "span");
        builder.AddAttribute(471, ScopeId);
        // The header names the selected picker, whom the line chart highlights, or invites a
        // selection when none is set.
        builder.AddContent(472, ChartHeaderContext);
        builder.CloseElement();
        builder.CloseElement();

        // An empty performance list is checked first, so "No chartable events" appears only when
        // pickers loaded but BuildPoints returned no points.
        if (selectedPerformance.Count == 0)
        {
            builder.OpenComponent<StateCard>(473);
            builder.AddComponentParameter(474, "Title", "No chart data");
            builder.AddComponentParameter(475, "Copy", "Select a session to load picker performance charts.");
            builder.CloseComponent();
        }
        else if (PickerChartPoints.Count == 0)
        {
            builder.OpenComponent<StateCard>(476);
            builder.AddComponentParameter(477, "Title", "No chartable events");
            builder.AddComponentParameter(478, "Copy", "The selected session did not return performance events.");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<AgrChart>(479);
            // Reading PickerChartModel builds the points again and passes selectedPicker, so a
            // picker click changes the highlight on the next render without any reload.
            builder.AddComponentParameter(480, "Model", PickerChartModel);
            builder.AddComponentParameter(481, "Class", "picker-chart");
            builder.AddComponentParameter(482, "AriaLabel", "Picker kilograms per hour over the selected session");
            builder.CloseComponent();
            builder.AddMarkupContent(483,
                "<div class=\"picker-chart-subheader\" b-p25qtge3fs><div b-p25qtge3fs><div class=\"chart-label\" b-p25qtge3fs>Session Terrain</div> <h3 b-p25qtge3fs>Performance Heatmap</h3></div> <span b-p25qtge3fs>All picker events bucketed by session time and kg/hr.</span></div>");
            builder.OpenComponent<AgrPlotlyChart>(484);
            // The heatmap uses the same points as the line chart but does not depend on
            // selectedPicker.
            builder.AddComponentParameter(485, "Figure", SessionPerformanceHeatmap);
            builder.AddComponentParameter(486, "Class", "session-heatmap");
            builder.AddComponentParameter(487, "AriaLabel", "Session performance heatmap by time and kilograms per hour");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The handler is subscribed before the first load so an organisation change made during that
    /// load is not missed. Dispose unsubscribes it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleOrganisationChanged;
        // On the first render this loads the default 7-day range. It does nothing when no
        // organisation is selected.
        await LoadSessionsAsync();
    }

    /// <summary>
    /// The browser sends the date input's value as text in yyyy-MM-dd form, and a cleared input
    /// sends an empty string. An empty string does not parse, so StartDate falls back to the
    /// default date.
    /// </summary>
    private void HandleStartDateChanged(ChangeEventArgs args)
    {
        // A null value from the change event keeps the previous text instead of blanking the
        // field.
        startDateText = args.Value?.ToString() ?? startDateText;
        HandleDateChanged();
    }

    /// <summary>
    /// Mirrors HandleStartDateChanged for the end date. An empty value likewise makes EndDate fall
    /// back to today.
    /// </summary>
    private void HandleEndDateChanged(ChangeEventArgs args)
    {
        endDateText = args.Value?.ToString() ?? endDateText;
        HandleDateChanged();
    }

    private void HandleDateChanged()
    {
        // Any edit to either date removes an earlier confirmation, so a large range has to be
        // confirmed again after it changes.
        largeRangeConfirmed = false;
        // At 7 days or less the status becomes null. That also hides any earlier load or error
        // message, because the banner has nothing left to show.
        statusMessage = RangeDays > 7
            ? "This date range is larger than 7 days. Confirm before loading."
            : null;
    }

    /// <summary>
    /// Confirming does not start a load. It only enables Load Sessions and hides the warning, and
    /// the user still has to press the button.
    /// </summary>
    private void ConfirmLargeRange()
    {
        largeRangeConfirmed = true;
        statusMessage = $"Confirmed loading {RangeDays} days.";
    }

    /// <summary>
    /// Runs the session query for the selected organisation and the parsed range, sorts the results
    /// into sessions and sets the status line. It can run itself once more at the end when an
    /// organisation change arrived during the query.
    /// </summary>
    private async Task LoadSessionsAsync()
    {
        // This guard covers three cases: a load already in progress, an empty or reversed range,
        // and a range over 7 days that has not been confirmed. When there is no organisation it
        // returns before clearing anything, so the previous results stay on screen.
        if (!CanLoadSessions || OrganisationSelection.Current is not { } org)
        {
            return;
        }

        // The old sessions and selection are cleared before the await so that the list and the
        // performance panel never show rows from the previous range while the new query is still
        // running.
        isLoadingSessions = true;
        statusMessage = "Loading Picking sessions.";
        sessions.Clear();
        selectedSession = null;
        selectedPicker = null;
        selectedPerformance.Clear();

        try
        {
            // StartDate and EndDate are read here, before the await, so the query uses the range
            // as it was when the load started.
            var loaded = await PickingSessionsQuery.GetSessionsAsync(org, StartDate, EndDate);
            // Newest work date first, and sessions within one day in start-time order.
            sessions.AddRange(
                loaded
                    .OrderByDescending(session => session.WorkDate)
                    .ThenBy(session => session.StartTime));
            // The count in the message is the number kept after sorting, which equals the number
            // the query returned.
            statusMessage = $"Loaded {sessions.Count} Picking sessions.";
        }
        catch (Exception exception)
        {
            // The exception message is shown to the user as the status text, and the loading flag
            // is reset in finally.
            statusMessage = exception.Message;
        }
        finally
        {
            isLoadingSessions = false;
        }

        // The pending flag is checked after finally has cleared isLoadingSessions, so
        // CanLoadSessions can pass for the follow-up load. The flag is reset before the call, so a
        // change during the follow-up sets it again and triggers one more load.
        if (sessionsReloadPending)
        {
            sessionsReloadPending = false;
            // The follow-up load uses the same date range, and it still needs confirmation for a
            // range over 7 days. That confirmation stays set unless a date was edited in the
            // meantime.
            await LoadSessionsAsync();
        }
    }

    /// <summary>
    /// Loads picker performance for one clicked session. Blazor renders once when the handler first
    /// awaits and again when it completes, so the loading card and the clicked-row highlight show
    /// while the query runs.
    /// </summary>
    private async Task SelectSessionAsync(PickSession session)
    {
        // selectedSession is set before the await so the clicked row highlights at once. If the
        // user clicks another row while this load is still running, only the latest load fills
        // the selectedPerformance list.
        var version = ++performanceLoadVersion;
        selectedSession = session;
        selectedPicker = null;
        selectedPerformance.Clear();
        // Set after the list is cleared, so the picker panel shows the loading card rather than
        // the empty card until this load, or a newer one, finishes.
        isLoadingPerformance = true;
        statusMessage = $"Loading picker performance for {session.SessionDescription}.";

        try
        {
            // The null-forgiving operator depends on session rows existing only after
            // LoadSessionsAsync has run with a non-null organisation. If that rule changes, this
            // line can pass null.
            var loaded = await PickingSessionsQuery.GetPickerPerformanceAsync(OrganisationSelection.Current!, session);
            // A stale load returns here without touching the list or the status. Its finally block
            // still runs, but the version check there leaves isLoadingPerformance set for the
            // newer load.
            if (version != performanceLoadVersion)
            {
                return;
            }
            // The fastest pickers come first by kg per hour. Ties are ordered by name so the order
            // stays the same between loads.
            selectedPerformance.AddRange(
                loaded
                    .OrderByDescending(picker => picker.KgsPerHour)
                    .ThenBy(picker => picker.EmployeeName));
            // This message replaces the loading message. A newer load that has already finished is
            // not overwritten, because stale loads returned above.
            statusMessage = $"Loaded {selectedPerformance.Count} picker performance rows.";
        }
        catch (Exception exception)
        {
            // Errors from a stale load are dropped, so a late failure for an earlier click cannot
            // replace the status line of the current one.
            if (version == performanceLoadVersion)
            {
                statusMessage = exception.Message;
            }
        }
        finally
        {
            if (version == performanceLoadVersion)
            {
                isLoadingPerformance = false;
            }
        }
    }

    private bool IsSelected(PickSession session)
    {
        // Rows are compared by GetVars() rather than by reference, so the highlight matches a
        // selected session that is equal by value to the row.
        return selectedSession is not null && selectedSession.GetVars().Equals(session.GetVars());
    }

    private bool IsSelectedPicker(PerfPicker picker)
    {
        // Pickers are matched by EmployeeId, so two rows that share an EmployeeId would both show
        // as selected.
        return selectedPicker is not null && selectedPicker.EmployeeId == picker.EmployeeId;
    }

    /// <summary>
    /// Sets the selection only, with no data load. The row highlight, the inspector, the chart
    /// header and the chart highlight all read this field on the next render.
    /// </summary>
    private void SelectPicker(PerfPicker picker)
    {
        selectedPicker = picker;
    }

    /// <summary>
    /// These properties call the factory on every read. PickerChartModel reads PickerChartPoints
    /// itself, so a single chart render builds the points more than once.
    /// </summary>
    private IReadOnlyList<PickerPerformancePoint> PickerChartPoints => BuildPickerChartPoints();
    private AgrChartModel PickerChartModel => BuildPickerChartModel();
    /// <summary>
    /// The session list, chart model and heatmap are rebuilt from selectedPerformance on every
    /// read, and a single render reads PickerChartPoints more than once, so each render runs
    /// BuildPoints several times. Keep these as computed properties only while BuildPoints stays
    /// cheap; otherwise cache the points when selectedPerformance changes.
    /// </summary>
    private AgrPlotlyFigure SessionPerformanceHeatmap => chartFactory.BuildSessionPerformanceHeatmap(PickerChartPoints);
    /// <summary>
    /// Shows the selected picker's EmployeeName, or a prompt when no picker is selected.
    /// </summary>
    private string ChartHeaderContext => selectedPicker is null ? "Select a picker to highlight" : selectedPicker.EmployeeName;

    /// <summary>
    /// Builds the inspector's rows in a fixed order, each value formatted by type: money with the
    /// currency format, decimals and doubles with up to two places, flags as Yes or No, and
    /// anything else through ToString. With no selected picker it returns an empty list, and the
    /// inspector does not read it in that case.
    /// </summary>
    private IReadOnlyList<PickerPropertyRow> SelectedPickerProperties =>
        selectedPicker is null
            ? []
            :
            [
                new PickerPropertyRow("EmployeeId", FormatValue(selectedPicker.EmployeeId)),
                new PickerPropertyRow("EmployeeName", FormatValue(selectedPicker.EmployeeName)),
                new PickerPropertyRow("ContractorId", FormatValue(selectedPicker.ContractorId)),
                new PickerPropertyRow("RecruiterId", FormatValue(selectedPicker.RecruiterId)),
                new PickerPropertyRow("EmployerName", FormatValue(selectedPicker.EmployerName)),
                new PickerPropertyRow("EmploymentBasis", FormatValue(selectedPicker.EmploymentBasis)),
                new PickerPropertyRow("PayRateHourly", FormatMoney(selectedPicker.PayRateHourly)),
                new PickerPropertyRow("RubbishKgs", FormatDecimal(selectedPicker.RubbishKgs)),
                new PickerPropertyRow("NumWarnings", FormatValue(selectedPicker.NumWarnings)),
                new PickerPropertyRow("Experience", FormatValue(selectedPicker.Experience)),
                new PickerPropertyRow("CanPieceWork", FormatBool(selectedPicker.CanPieceWork)),
                new PickerPropertyRow("IsActive", FormatBool(selectedPicker.IsActive)),
                new PickerPropertyRow("Kgs", FormatDecimal(selectedPicker.Kgs)),
                new PickerPropertyRow("OuterCount", FormatDecimal(selectedPicker.OuterCount)),
                new PickerPropertyRow("InnerCount", FormatDecimal(selectedPicker.InnerCount)),
                new PickerPropertyRow("KgsPerHour", FormatDecimal(selectedPicker.KgsPerHour)),
                new PickerPropertyRow("OutersPerHour", FormatDecimal(selectedPicker.OutersPerHour)),
                new PickerPropertyRow("InnersPerHour", FormatDecimal(selectedPicker.InnersPerHour)),
                new PickerPropertyRow("PayableQty", FormatDecimal(selectedPicker.PayableQty)),
                new PickerPropertyRow("UnitsPerHour", FormatDecimal(selectedPicker.UnitsPerHour)),
                new PickerPropertyRow("HoursClocked", FormatDouble(selectedPicker.HoursClocked)),
                new PickerPropertyRow("HoursWorked", FormatDouble(selectedPicker.HoursWorked)),
                new PickerPropertyRow("LunchTime", FormatDecimal(selectedPicker.LunchTime)),
                new PickerPropertyRow("HasValidTimeRecord", FormatBool(selectedPicker.HasValidTimeRecord)),
                new PickerPropertyRow("HasAnyTimeRecord", FormatBool(selectedPicker.HasAnyTimeRecord)),
                new PickerPropertyRow("ClockedOn", FormatBool(selectedPicker.ClockedOn)),
                new PickerPropertyRow("ClockedOff", FormatBool(selectedPicker.ClockedOff)),
                new PickerPropertyRow("IsPaidHourly", FormatBool(selectedPicker.IsPaidHourly)),
                new PickerPropertyRow("PayIfPieceRate", FormatMoney(selectedPicker.PayIfPieceRate)),
                new PickerPropertyRow("PayIfHourly", FormatMoney(selectedPicker.PayIfHourly)),
                new PickerPropertyRow("PieceValuePerHour", FormatMoney(selectedPicker.PieceValuePerHour)),
                new PickerPropertyRow("ProductivityScore", FormatDecimal(selectedPicker.ProductivityScore)),
            ];

    /// <summary>
    /// The sessions export has 17 headers, and Row receives 17 values in the same order. A column
    /// is added or moved by changing both lists together, because cells are matched to headers only
    /// by position.
    /// </summary>
    private async Task ExportSessionsAsync()
    {
        if (sessions.Count == 0)
        {
            return;
        }

        // The export uses the current sorted order of sessions: newest WorkDate first, then by
        // StartTime.
        var list = new PickingResourceList(
            "picking-sessions",
            "Picking Sessions",
            ["Date", "Session Id", "Session", "Division", "Location Id", "Location", "Activity Id", "Activity", "Contractor", "Workers", "Start", "Finish", "Ongoing", "Kgs", "Outers", "Inners", "Cost"],
            sessions.Select(session => Row(
                session.WorkDate,
                session.SessionId,
                session.SessionDescription,
                session.DivisionName + " (" + session.DivisionCode + ")",
                session.LocationId,
                session.LocationName,
                session.ActivityId,
                session.ActivityName,
                session.ContractorName,
                session.WorkerCount,
                session.StartTime,
                session.FinishTime,
                session.IsOngoing,
                session.KgsPicked,
                session.OuterCount,
                session.InnerCount,
                session.Cost)).ToArray());

        await ExportAsync(list, "picking-sessions.xlsx");
    }

    /// <summary>
    /// Exports the pickers of the selected session in their on-screen order: fastest kg per hour
    /// first, then by name. The 23 headers line up by position with the 23 values passed to Row.
    /// </summary>
    private async Task ExportPerformanceAsync()
    {
        // selectedSession is checked as well so the file name below can read WorkDate without a
        // null check.
        if (selectedSession is null || selectedPerformance.Count == 0)
        {
            return;
        }

        var list = new PickingResourceList(
            "picker-performance",
            "Picker Performance",
            ["Employee Id", "Employee", "Contractor Id", "Recruiter Id", "Employer", "Hours Clocked", "Hours Worked", "Lunch", "Kgs", "Kgs Per Hour", "Outers", "Outers Per Hour", "Inners", "Inners Per Hour", "Payable Qty", "Units Per Hour", "Piece Pay", "Hourly Pay", "Piece Value Per Hour", "Warnings", "Experience", "Can Piece Work", "Active"],
            selectedPerformance.Select(picker => Row(
                picker.EmployeeId,
                picker.EmployeeName,
                picker.ContractorId,
                picker.RecruiterId,
                picker.EmployerName,
                picker.HoursClocked,
                picker.HoursWorked,
                picker.LunchTime,
                picker.Kgs,
                picker.KgsPerHour,
                picker.OuterCount,
                picker.OutersPerHour,
                picker.InnerCount,
                picker.InnersPerHour,
                picker.PayableQty,
                picker.UnitsPerHour,
                picker.PayIfPieceRate,
                picker.PayIfHourly,
                picker.PieceValuePerHour,
                picker.NumWarnings,
                picker.Experience,
                picker.CanPieceWork,
                picker.IsActive)).ToArray());

        // For example, a session on 2024-03-05 exports as
        // picking-session-2024-03-05-performance.xlsx.
        await ExportAsync(list, $"picking-session-{selectedSession.WorkDate:yyyy-MM-dd}-performance.xlsx");
    }

    /// <summary>
    /// Converts the list to spreadsheet bytes and sends them to the browser for download. Base64
    /// turns every 3 bytes into 4 characters, so the interop payload is about a third larger than
    /// the file.
    /// </summary>
    private async Task ExportAsync(PickingResourceList list, string fileName)
    {
        var file = PickingResourcesXlsxExporter.Export(list);
        // The file goes to the browser as a base64 string because the bytes are passed through JS
        // interop. A script has to define NorraRelFarmPickingResources.download on the page.
        await JS.InvokeVoidAsync("NorraRelFarmPickingResources.download", fileName, Convert.ToBase64String(file));
    }

    /// <summary>
    /// The params array boxes each value, and Format turns each one into a cell string in argument
    /// order. Headers and Row arguments therefore have to stay in the same order.
    /// </summary>
    private static IReadOnlyList<string> Row(params object?[] values)
    {
        return values.Select(Format).ToArray();
    }

    /// <summary>
    /// Each cell becomes a string, or null when the value is null. Both numeric types keep at most
    /// two decimals, for example 12.345 becomes "12.35" and 3.0 becomes "3". DateTime keeps only
    /// the date part.
    /// </summary>
    private static string? Format(object? value)
    {
        // The case order matters only for the fallback. Each specific type is caught before
        // ToString, so for example true becomes Yes rather than True. A DateTimeOffset keeps its
        // time and offset, for example yyyy-MM-dd 07:30:00 +13:00, while a DateTime keeps only the
        // date part.
        return value switch
        {
            null => null,
            DateTime dateTime => dateTime.ToString("yyyy-MM-dd"),
            DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss zzz"),
            bool boolean => boolean ? "Yes" : "No",
            double number => number.ToString("0.##"),
            decimal number => number.ToString("0.##"),
            _ => value.ToString(),
        };
    }

    /// <summary>
    /// Null becomes an empty cell instead of "0". Formatting follows the current culture.
    /// </summary>
    private static string FormatDecimal(decimal? value) =>
        value?.ToString("0.##") ?? string.Empty;

    /// <summary>
    /// Unlike FormatDecimal, this takes a non-nullable double, so it always returns digits. For
    /// example, 7.999 gives 8 and 0.004 gives 0.
    /// </summary>
    private static string FormatDouble(double value) =>
        value.ToString("0.##");

    /// <summary>
    /// The "C" format uses the current culture's currency symbol and separators.
    /// </summary>
    private static string FormatMoney(decimal? value) =>
        value is null ? string.Empty : value.Value.ToString("C");

    /// <summary>
    /// Matches the Yes and No text that Format writes into exports, so screen and spreadsheet read
    /// the same.
    /// </summary>
    private static string FormatBool(bool value) =>
        value ? "Yes" : "No";

    /// <summary>
    /// A null value becomes an empty string, so a missing field leaves an empty grid cell instead
    /// of raising an error.
    /// </summary>
    private static string FormatValue(object? value) =>
        value?.ToString() ?? string.Empty;

    /// <summary>
    /// The detail is appended only when it is not blank and differs from the name ignoring case.
    /// For example, "Bin" with "bin" shows "Bin".
    /// </summary>
    private static string FormatUnitName(string unitName, string? unitDetail)
    {
        if (!string.IsNullOrWhiteSpace(unitDetail) &&
            !string.Equals(unitName, unitDetail, StringComparison.OrdinalIgnoreCase))
        {
            return unitName + " " + unitDetail;
        }

        return unitName;
    }

    /// <summary>
    /// Each variant becomes its name, a colon and its formatted quantity, joined by commas. A null
    /// quantity leaves only the name and the colon, and an empty sequence gives an empty string.
    /// </summary>
    private static string FormatPayVariants(IEnumerable<PayVariantQuantity> variants)
    {
        return string.Join(", ", variants.Select(item => item.Name + ": " + FormatDecimal(item.Quantity)));
    }

    /// <summary>
    /// Same layout as FormatPayVariants, but keyed by PayById instead of a name. The ids are
    /// printed through string concatenation as they are.
    /// </summary>
    private static string FormatQuantities(IEnumerable<QuantityVariant> quantities)
    {
        return string.Join(", ", quantities.Select(item => item.PayById + ": " + FormatDecimal(item.Quantity)));
    }

    /// <summary>
    /// Handles organisation changes raised outside Blazor's event pipeline. When a load is running,
    /// LoadSessionsAsync returns at once because CanLoadSessions is false, and the pending flag
    /// makes the running load reload when it finishes. Otherwise the load runs here directly.
    /// </summary>
    private void HandleOrganisationChanged()
    {
        // The Changed event can be raised from outside the renderer's synchronisation context, so
        // the reload is marshalled through InvokeAsync. StateHasChanged is called by hand because
        // an event handler that Blazor did not wire up does not trigger a re-render on its own.
        _ = InvokeAsync(async () =>
        {
            // A change that arrives during a load is picked up when that load finishes.
            sessionsReloadPending |= isLoadingSessions;
            await LoadSessionsAsync();
            // This path is not an EventCallback, so the page renders only at this StateHasChanged,
            // after the load has completed.
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        // The handler is removed with the same method group that was added, which removes that one
        // subscription.
        OrganisationSelection.Changed -= HandleOrganisationChanged;
    }

    private IReadOnlyList<PickerPerformancePoint> BuildPickerChartPoints()
    {
        // Points are rebuilt from selectedPerformance on each call. An empty list is handled
        // earlier by RenderChartPanel, which shows a card before asking for points.
        return chartFactory.BuildPoints(selectedPerformance);
    }

    private AgrChartModel BuildPickerChartModel()
    {
        // The current selectedPicker, which may be null, is passed along with HighlightSelected
        // mode. The chart therefore changes with each picker click, and no separate state is kept
        // for the highlight.
        return chartFactory.BuildChartModel(
            PickerChartPoints,
            PickerChartMode.HighlightSelected,
            selectedPicker);
    }

    /// <summary>
    /// One name and formatted value pair shown in the inspector's property grid.
    /// </summary>
    private sealed record PickerPropertyRow(string Name, string Value);
}
