/*
 * Renders a Blazor page where a signed-in user picks a date window and a report kind. It then
 * requests a report bundle from the injected query service and passes the returned ZIP bytes to a
 * JavaScript module, which downloads them in the browser. The render tree is built by hand:
 * BuildRenderTree shows either a sign-in card or the controls, the explanation, the status message
 * and, after a successful download, a per-host summary taken from the bundle manifest. Date
 * presets and manual date edits both write startDate and endDate, but only presets clear the last
 * result. Session and organisation change events clear the result and message, and disposal
 * unsubscribes from them and releases the lazily imported JavaScript module.
 */
using System.Globalization;
using Talredex.Work.Reports;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Services;
namespace NorraRel.Work.Pages;
/// <summary>
/// Implements both dispose interfaces; DisposeAsync calls Dispose first, so event unsubscription
/// happens on either path before the JavaScript module is released.
/// </summary>
public class WorkReportsContent : ComponentBase, IDisposable, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = default!;
    /// <summary>
    /// Performs the bundle request; its result carries a Bundle or a Failure, and DownloadAsync
    /// tells them apart through Succeeded.
    /// </summary>
    [Inject] private IWorkReportBundleDownloadQuery ReportQuery { get; set; } = default!;

    /// <summary>
    /// When true, the PageHero and its aside card are left out, leaving only the sign-in card or
    /// the report controls inside the shell section.
    /// </summary>
    [Parameter] public bool Embedded { get; set; }

    /// <summary>
    /// Inclusive window bounds sent to the query; presets and date inputs set them, and they are
    /// checked only when a download starts, so they may be out of order or too far apart until
    /// then.
    /// </summary>
    private DateOnly startDate;
    private DateOnly endDate;
    /// <summary>
    /// Decides which preset button is highlighted; any manual date change resets it to Custom
    /// through StartDateInput or EndDateInput.
    /// </summary>
    private WindowPreset preset = WindowPreset.Custom;
    private WorkReportArtifactKind artifactKind = WorkReportArtifactKind.ProductionDetailCsv;
    /// <summary>
    /// Manifest of the last successful download; null hides the result section, and presets,
    /// context changes and every new download attempt reset it.
    /// </summary>
    private WorkReportBundleManifest? manifest;
    private string? message;
    /// <summary>
    /// Chooses the error styling for message; SetError sets it to true and only a successful
    /// download sets it back to false.
    /// </summary>
    private bool messageIsError;
    /// <summary>
    /// Disables every preset button, date input, the report select and the download button while a
    /// request is in flight, which stops the UI from starting a second download.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Imported on the first download and reused after that; released only in DisposeAsync.
    /// </summary>
    private IJSObjectReference? exportModule;
    /// <summary>
    /// Set by Dispose so that a context-change event arriving later does not queue a render.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// Binding target for the From input; unlike a preset, editing it keeps the previous manifest
    /// and message on screen.
    /// </summary>
    private DateOnly StartDateInput
    {
        get => startDate;
        set
        {
            startDate = value;
            preset = WindowPreset.Custom;
        }
    }

    private DateOnly EndDateInput
    {
        get => endDate;
        set
        {
            endDate = value;
            preset = WindowPreset.Custom;
        }
    }

    /// <summary>
    /// Labels match the option labels in the report select, so the explanation heading repeats the
    /// chosen option.
    /// </summary>
    private string ArtifactTitle => artifactKind switch
    {
        WorkReportArtifactKind.ProductionDetailCsv => "Production detail",
        WorkReportArtifactKind.WorkerSessionCsv => "Worker sessions",
        WorkReportArtifactKind.LabourHireInvoiceBreakdownCsv => "Labour hire invoice breakdown",
        _ => "Work report",
    };

    private string ArtifactExplanation => artifactKind switch
    {
        WorkReportArtifactKind.ProductionDetailCsv =>
            "One row per recorded production line, retaining worker, quantity, unit, activity and location evidence where supplied.",
        WorkReportArtifactKind.WorkerSessionCsv =>
            "One row per worker and source session, with time completeness, production summary and rate-fitness indicators.",
        WorkReportArtifactKind.LabourHireInvoiceBreakdownCsv =>
            "Recorded Work grouped by day and rate, retaining activity, location and unit. Observed amounts remain separate from invoice-ready amounts when rate authority is incomplete.",
        _ => string.Empty,
    };

    /// <summary>
    /// With no current organisation, or a blank code, the text says the server resolves every host;
    /// otherwise it names the home code, the same value DownloadAsync sends as HomeOrgCode.
    /// </summary>
    private string ScopeExplanation =>
        string.IsNullOrWhiteSpace(OrganisationSelection.Current?.Code)
            ? "The server will resolve every host organisation available to this signed-in user."
            : $"Home organisation: {OrganisationSelection.Current!.Code}. Linked host access is resolved by the server.";

    private string MessageClass =>
        messageIsError ? "report-message report-message-error" : "report-message";

    /// <summary>
    /// Only Loaded hosts count here. NoRecords, disabled, unsupported and failed hosts still appear
    /// in the per-host list, but add nothing to the host or row totals.
    /// </summary>
    private int LoadedHostCount =>
        manifest?.Hosts.Count(host => host.Status == WorkReportHostStatus.Loaded) ?? 0;

    /// <summary>
    /// Example: Loaded hosts with 120 and 30 rows plus a NoRecords host give 150; with no manifest
    /// the value is 0.
    /// </summary>
    private int TotalRows =>
        manifest?.Hosts.Where(host => host.Status == WorkReportHostStatus.Loaded)
            .Sum(host => host.RowCount) ?? 0;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders; each
    /// helper is wrapped in a region, which gives it its own sequence space starting again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Work Reports")));
        builder.CloseComponent();

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "work-reports-shell");
        if (!Embedded)
        {
            builder.OpenComponent<PageHero>(4);
            builder.AddComponentParameter(5, "Kicker", "Work");
            builder.AddComponentParameter(6, "Title", "Work Reports");
            builder.AddComponentParameter(7, "Subtitle", "Export recorded production and worker-session evidence across the farms you can access.");
            builder.AddAttribute(8, "Aside", (RenderFragment)RenderAside);
            builder.CloseComponent();
        }

        // When signed out, only the sign-in card is rendered, so no control that starts a download
        // exists.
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
            RenderControls(builder);
            builder.CloseRegion();

            builder.OpenRegion(15);
            RenderExplanation(builder);
            builder.CloseRegion();

            // The status role lets assistive technology announce both success and error text when
            // it changes.
            if (!string.IsNullOrWhiteSpace(message))
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", MessageClass);
                builder.AddAttribute(18, "role", "status");
                builder.AddContent(19, message);
                builder.CloseElement();
            }

            if (manifest is not null)
            {
                builder.OpenRegion(20);
                RenderResult(builder, manifest);
                builder.CloseRegion();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Static text stating the same 31-day limit that ValidateWindow enforces on its own, so a
    /// change to one needs a matching change in the other.
    /// </summary>
    private static void RenderAside(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageAsideCard>(0);
        builder.AddComponentParameter(1, "Eyebrow", "Date limit");
        builder.AddComponentParameter(2, "Value", "31 days");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(0, "<p>Each download is resolved against your current farm and linked-employer access.</p>")));
        builder.CloseComponent();
    }

    private void RenderControls(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "report-controls");
        builder.AddAttribute(2, "aria-label", "Work report options");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "report-presets");
        builder.AddAttribute(5, "aria-label", "Date presets");
        // Each preset button gets its own region sequence, and the space markup between buttons
        // keeps the inline buttons apart.
        RenderPresetButton(builder, 6, WindowPreset.ThisWeek, "This week", UseThisWeek);
        builder.AddMarkupContent(7, " ");
        RenderPresetButton(builder, 8, WindowPreset.LastWeek, "Last week", UseLastWeek);
        builder.AddMarkupContent(9, " ");
        RenderPresetButton(builder, 10, WindowPreset.ThisMonth, "This month", UseThisMonth);
        builder.AddMarkupContent(11, " ");
        RenderPresetButton(builder, 12, WindowPreset.LastMonth, "Last month", UseLastMonth);
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "report-fields");
        RenderDateField(builder, 15, "From", StartDateInput, (DateOnly value) => StartDateInput = value);
        builder.AddMarkupContent(16, " ");
        RenderDateField(builder, 17, "To", EndDateInput, (DateOnly value) => EndDateInput = value);
        builder.AddMarkupContent(18, " ");

        builder.OpenElement(19, "label");
        builder.AddAttribute(20, "class", "report-kind");
        builder.AddContent(21, "Report ");
        builder.OpenElement(22, "select");
        builder.AddAttribute(23, "disabled", isLoading);
        // The enum is formatted for the value attribute, and CreateBinder parses the chosen option
        // back into WorkReportArtifactKind before assigning it.
        builder.AddAttribute(24, "value", BindConverter.FormatValue(artifactKind));
        builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(
            this, (WorkReportArtifactKind value) => artifactKind = value, artifactKind));
        // Tells the renderer that onchange updates the value attribute, so it tracks the browser's
        // current selection instead of treating it as stale.
        builder.SetUpdatesAttributeName("value");
        RenderOption(builder, 26, WorkReportArtifactKind.ProductionDetailCsv, "Production detail");
        RenderOption(builder, 27, WorkReportArtifactKind.WorkerSessionCsv, "Worker sessions");
        RenderOption(builder, 28, WorkReportArtifactKind.LabourHireInvoiceBreakdownCsv, "Labour hire invoice breakdown");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(29, " ");

        builder.OpenElement(30, "button");
        builder.AddAttribute(31, "class", "report-download");
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadAsync));
        builder.AddAttribute(33, "disabled", isLoading);
        builder.AddContent(34, isLoading ? "Preparing report" : "Download ZIP");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The select delegate sets preset and the dates; the EventCallback re-renders the component
    /// afterwards, so the highlight from PresetClass follows the click.
    /// </summary>
    private void RenderPresetButton(RenderTreeBuilder builder, int sequence, WindowPreset value, string label, Action select)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", PresetClass(value));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, select));
        builder.AddAttribute(3, "disabled", isLoading);
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Formats and parses as yyyy-MM-dd in invariant culture, the value format HTML date inputs use
    /// whatever the browser locale; the setter passed in goes through StartDateInput or
    /// EndDateInput, so edits switch preset to Custom.
    /// </summary>
    private void RenderDateField(RenderTreeBuilder builder, int sequence, string label, DateOnly value, Action<DateOnly> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddContent(1, label + " ");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "date");
        builder.AddAttribute(4, "disabled", isLoading);
        builder.AddAttribute(5, "value", BindConverter.FormatValue(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(
            this, setter, value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderOption(RenderTreeBuilder builder, int sequence, WorkReportArtifactKind value, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "option");
        builder.AddAttribute(1, "value", value);
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Read on every render from artifactKind and the current organisation, so the text changes as
    /// soon as the select or the organisation changes.
    /// </summary>
    private void RenderExplanation(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "report-explanation");
        builder.AddAttribute(2, "aria-label", "Selected report explanation");
        builder.OpenElement(3, "strong");
        builder.AddContent(4, ArtifactTitle);
        builder.CloseElement();
        builder.AddMarkupContent(5, " ");
        builder.OpenElement(6, "span");
        builder.AddContent(7, ArtifactExplanation);
        builder.CloseElement();
        builder.AddMarkupContent(8, " ");
        builder.OpenElement(9, "small");
        builder.AddContent(10, ScopeExplanation);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The heading dates come from the manifest, not the inputs, so they describe the last
    /// downloaded window even after the inputs are edited. Every host in the manifest is listed,
    /// while the summary counts only Loaded hosts.
    /// </summary>
    private void RenderResult(RenderTreeBuilder builder, WorkReportBundleManifest result)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "report-result");
        builder.AddAttribute(2, "aria-label", "Downloaded report bundle");

        builder.OpenElement(3, "header");
        builder.OpenElement(4, "div");
        builder.AddMarkupContent(5, "<span class=\"result-kicker\">Last download</span> ");
        builder.OpenElement(6, "h3");
        builder.AddContent(7, result.StartDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture));
        builder.AddMarkupContent(8, "–");
        builder.AddContent(9, result.EndDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, " ");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "result-summary");
        builder.OpenElement(13, "strong");
        builder.AddContent(14, LoadedHostCount);
        builder.CloseElement();
        // Example: one Loaded host reads "1 host with data" and two read "2 hosts with data".
        builder.AddContent(15, $" host{(LoadedHostCount == 1 ? "" : "s")} with data ");
        builder.OpenElement(16, "span");
        // Invariant N0 adds thousands separators, so 12345 is shown as "12,345 rows".
        builder.AddContent(17, $"{TotalRows.ToString("N0", CultureInfo.InvariantCulture)} rows");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "host-results");
        foreach (var host in result.Hosts)
        {
            // Every host uses the same region sequence and no key, so hosts are matched by
            // position between renders.
            builder.OpenRegion(20);
            RenderHost(builder, host);
            builder.CloseRegion();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Rows and File appear only for Loaded hosts; other statuses show the population label, the
    /// status text and any server message.
    /// </summary>
    private static void RenderHost(RenderTreeBuilder builder, WorkReportHostManifest host)
    {
        builder.OpenElement(0, "article");
        builder.AddAttribute(1, "class", HostClass(host));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "host-heading");
        builder.OpenElement(4, "div");
        builder.OpenElement(5, "strong");
        builder.AddContent(6, HostName(host));
        builder.CloseElement();
        builder.AddMarkupContent(7, " ");
        builder.OpenElement(8, "small");
        builder.AddContent(9, host.Organisation.Code);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, " ");
        builder.OpenElement(11, "span");
        builder.AddContent(12, HostStatus(host));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "dl");
        RenderDetail(builder, 14, "Population", VisibilityLabel(host));
        if (host.Status == WorkReportHostStatus.Loaded)
        {
            RenderDetail(builder, 15, "Rows", host.RowCount.ToString("N0", CultureInfo.InvariantCulture));
            RenderDetail(builder, 16, "File", host.FileName);
        }
        builder.CloseElement();

        // A host message is shown for any status whenever the server supplies non-blank text.
        if (!string.IsNullOrWhiteSpace(host.Message))
        {
            builder.OpenElement(17, "p");
            builder.AddContent(18, host.Message);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private static void RenderDetail(RenderTreeBuilder builder, int sequence, string term, string? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "dt");
        builder.AddContent(2, term);
        builder.CloseElement();
        builder.OpenElement(3, "dd");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Subscribes to both context events, then sets the window to the current month through
    /// SetThisMonth without ClearResult, because nothing has been loaded yet.
    /// </summary>
    protected override void OnInitialized()
    {
        WorkspaceSession.Changed += HandleContextChanged;
        OrganisationSelection.Changed += HandleContextChanged;
        SetThisMonth();
    }

    /// <summary>
    /// Drops the result and message, since they were resolved for the previous session or
    /// organisation; InvokeAsync runs StateHasChanged on the component's dispatcher whatever thread
    /// raised the event.
    /// </summary>
    private void HandleContextChanged()
    {
        manifest = null;
        message = null;
        if (!disposed) InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Monday to Sunday of the current week: if today is a Wednesday, the start is two days back
    /// and the end is the following Sunday.
    /// </summary>
    private void UseThisWeek()
    {
        preset = WindowPreset.ThisWeek;
        startDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today));
        endDate = startDate.AddDays(6);
        ClearResult();
    }

    /// <summary>
    /// The end is the Sunday before this week's Monday and the start is six days earlier, which
    /// gives the previous Monday to Sunday.
    /// </summary>
    private void UseLastWeek()
    {
        preset = WindowPreset.LastWeek;
        endDate = StartOfWeek(DateOnly.FromDateTime(DateTime.Today)).AddDays(-1);
        startDate = endDate.AddDays(-6);
        ClearResult();
    }

    private void UseThisMonth()
    {
        SetThisMonth();
        ClearResult();
    }

    /// <summary>
    /// Kept apart from UseThisMonth so OnInitialized can set the window without clearing state; the
    /// end is the first of next month minus one day, so a 30-day month ends on day 30 and February
    /// on day 28 or 29.
    /// </summary>
    private void SetThisMonth()
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        preset = WindowPreset.ThisMonth;
        startDate = new DateOnly(today.Year, today.Month, 1);
        endDate = startDate.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// AddMonths(-1) on the first of the month crosses year boundaries, so in January the start
    /// becomes the first of December of the previous year.
    /// </summary>
    private void UseLastMonth()
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        preset = WindowPreset.LastMonth;
        startDate = new DateOnly(today.Year, today.Month, 1).AddMonths(-1);
        endDate = startDate.AddMonths(1).AddDays(-1);
        ClearResult();
    }

    private void ClearResult()
    {
        manifest = null;
        message = null;
    }

    /// <summary>
    /// A failed validation returns before isLoading is set, so the controls stay enabled and the
    /// earlier manifest stays visible beside the error.
    /// </summary>
    private async Task DownloadAsync()
    {
        if (!ValidateWindow(out var validationMessage))
        {
            SetError(validationMessage);
            return;
        }

        // Clearing message and manifest here means a failed attempt shows only its error, not the
        // earlier result.
        isLoading = true;
        message = null;
        manifest = null;
        try
        {
            var result = await ReportQuery.DownloadAsync(new WorkReportBundleRequest
            {
                HomeOrgCode = OrganisationSelection.Current?.Code,
                OrganisationCodes = [],
                StartDate = startDate,
                EndDate = endDate,
                ArtifactKind = artifactKind,
            });
            if (!result.Succeeded)
            {
                SetError(result.Failure?.Message ?? "The Work report could not be prepared.");
                return;
            }

            // The null-forgiving access relies on Succeeded meaning that a Bundle is present.
            var bundle = result.Bundle!;
            // The module is imported only when exportModule is still null, so later downloads
            // reuse the same reference.
            exportModule ??= await JS.InvokeAsync<IJSObjectReference>(
                "import", "./_content/NorraRel.Work/workExport.js");
            // The byte array is wrapped read-only and passed as a DotNetStreamReference that the
            // JavaScript downloadStream function reads from; both usings dispose only when the
            // method ends, after the interop await has returned.
            using var stream = new MemoryStream(bundle.Content, false);
            using var streamReference = new DotNetStreamReference(stream, leaveOpen: false);
            await exportModule.InvokeVoidAsync(
                "downloadStream", bundle.FileName, bundle.MediaType, streamReference);
            // The manifest and success message are set only after the browser download call
            // returns, so an interop failure reaches the catch and shows an error instead.
            manifest = bundle.Manifest;
            messageIsError = false;
            message = DownloadMessage(bundle.Manifest);
        }
        catch (OperationCanceledException)
        {
            // Cancellation gets its own fixed text rather than the exception message.
            SetError("The Work report download was cancelled.");
        }
        catch (Exception error)
        {
            // Any other failure, including JavaScript interop errors, shows the exception's own
            // message text.
            SetError(error.Message);
        }
        finally
        {
            // Runs on every path after the flag was set, including the early return when Succeeded
            // is false, so the controls are enabled again.
            isLoading = false;
        }
    }

    /// <summary>
    /// Checks order first and then the inclusive length: day 1 to day 31 of one month is 31 - 1 + 1
    /// = 31 days and passes, while a 31-day month's day 1 to the next month's day 1 is 32 and
    /// fails.
    /// </summary>
    private bool ValidateWindow(out string validationMessage)
    {
        if (endDate < startDate)
        {
            validationMessage = "The end date must not be earlier than the start date.";
            return false;
        }

        if (endDate.DayNumber - startDate.DayNumber + 1 > 31)
        {
            validationMessage = "Work report downloads are limited to 31 inclusive days.";
            return false;
        }

        validationMessage = "";
        return true;
    }

    private void SetError(string error)
    {
        messageIsError = true;
        message = error;
    }

    private static string DownloadMessage(WorkReportBundleManifest value)
    {
        var loaded = value.Hosts.Count(host => host.Status == WorkReportHostStatus.Loaded);
        // Every non-Loaded status counts as failed, including NoRecords, because such a host
        // produced no file.
        var failed = value.Hosts.Length - loaded;
        // Example: three hosts with two Loaded give failed = 1 and "1 host returned no file"; an
        // empty host list gives "Downloaded 0 host reports."
        return failed == 0
            ? $"Downloaded {loaded} host report{(loaded == 1 ? "" : "s")}."
            : $"Downloaded the available reports. {failed} host{(failed == 1 ? "" : "s")} returned no file; see the details below.";
    }

    private string PresetClass(WindowPreset value) => preset == value ? "is-active" : "";

    /// <summary>
    /// DayOfWeek numbers Sunday as 0, so adding 6 and taking the remainder by 7 gives days since
    /// Monday: Monday 1 becomes 0, Wednesday 3 becomes 2, Sunday 0 becomes 6.
    /// </summary>
    private static DateOnly StartOfWeek(DateOnly date) =>
        date.AddDays(-(((int)date.DayOfWeek + 6) % 7));

    /// <summary>
    /// Falls back to the organisation code when the name is blank or whitespace.
    /// </summary>
    private static string HostName(WorkReportHostManifest host) =>
        string.IsNullOrWhiteSpace(host.Organisation.Name) ? host.Organisation.Code
            : host.Organisation.Name;

    /// <summary>
    /// Any status other than Loaded gets the warning styling, including NoRecords.
    /// </summary>
    private static string HostClass(WorkReportHostManifest host) =>
        host.Status == WorkReportHostStatus.Loaded ? "host-result host-result-ok" : "host-result host-result-warn";

    /// <summary>
    /// Any status value not listed here reads "Could not load".
    /// </summary>
    private static string HostStatus(WorkReportHostManifest host) => host.Status switch
    {
        WorkReportHostStatus.Loaded => "Included",
        WorkReportHostStatus.NoRecords => "No records",
        WorkReportHostStatus.ReportingDisabled => "Reporting disabled",
        WorkReportHostStatus.Unsupported => "Not supported",
        _ => "Could not load",
    };

    /// <summary>
    /// Anything other than FullOrganisation is labelled as employer contributions, with the count pluralised. A
    /// count of 1 reads "Employer contribution (1)".
    /// </summary>
    private static string VisibilityLabel(WorkReportHostManifest host) =>
        host.Visibility == WorkReportOrganisationVisibility.FullOrganisation
            ? "Full organisation"
            : $"Employer contribution{(host.EmployerCount == 1 ? "" : "s")} ({host.EmployerCount})";

    /// <summary>
    /// Sets disposed, which HandleContextChanged checks before queueing a render, then detaches
    /// from both events subscribed in OnInitialized.
    /// </summary>
    public void Dispose()
    {
        disposed = true;
        WorkspaceSession.Changed -= HandleContextChanged;
        OrganisationSelection.Changed -= HandleContextChanged;
    }

    /// <summary>
    /// Only this path releases the imported JavaScript module; calling Dispose on its own leaves it
    /// in place.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        Dispose();
        if (exportModule is not null) await exportModule.DisposeAsync();
    }

    /// <summary>
    /// Custom means the dates came from the inputs, and then no preset button is highlighted.
    /// </summary>
    private enum WindowPreset
    {
        Custom = 0,
        ThisWeek = 1,
        LastWeek = 2,
        ThisMonth = 3,
        LastMonth = 4,
    }
}
