/*
 * Lets a user pick a period and an enabled host, count and list employees whose host pay
 * conditions differ from their home record, export every difference to CSV, and pass one employee
 * to a reconciliation detail component. Data comes from IHostPayAlignmentSource into hosts, counts
 * and records, and the render tree builds its employee list from records through ProjectedRows and
 * EmployeeRows. While the detail component saves, its callbacks move that employee's rows into
 * processingEmployees, and scans filter against that map. The rows stay hidden until the saved
 * callback drops the key and rescans, or the failed callback restores them. A refresh signal
 * subscribed at initialisation reloads hosts until Dispose detaches it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using System.Globalization;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

/// <summary>
/// Implements IDisposable to detach its handler from the injected refresh signal when the component
/// is torn down.
/// </summary>
public class HostPayDiscrepanciesGroupView : ComponentBase, IDisposable
{
    /// <summary>
    /// The default period is 28 days counting both ends: today minus 27 days through today.
    /// </summary>
    private DateOnly from = DateOnly.FromDateTime(DateTime.Today.AddDays(-27));
    private DateOnly to = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Organisation code of the chosen host chip. It is null when none is chosen and is compared
    /// without regard to case.
    /// </summary>
    private string? selectedHost;
    private IReadOnlyList<HostPayHostOption> hosts = [];
    /// <summary>
    /// Raw rows from the last scan of the selected host, minus any rows held in
    /// processingEmployees. The grouped view is derived from this list on each access rather than
    /// stored.
    /// </summary>
    private IReadOnlyList<HostPayDiscrepancyRow> records = [];
    /// <summary>
    /// Counts are keyed by organisation code without regard to case, so a count stored under one
    /// casing is still found when a chip looks it up under another.
    /// </summary>
    private readonly Dictionary<string, HostPayHostCount> counts = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds rows hidden while a reconciliation save is in flight, keyed by home employee and
    /// employer. On failure they can be put back exactly, and later scans use this map to keep them
    /// hidden.
    /// </summary>
    private readonly Dictionary<(int HomeEmployeeId,int EmployerId),IReadOnlyList<HostPayDiscrepancyRow>> processingEmployees=new();
    private string? status;
    private bool isLoadingHosts;
    private bool isCounting;
    private bool isScanning;
    private bool isExporting;
    /// <summary>
    /// Reset by SelectHost and set only after a scan returns, so the view can tell "not scanned
    /// yet" apart from "scanned and nothing found".
    /// </summary>
    private bool hasScannedSelectedHost;
    /// <summary>
    /// The projected row shown in the detail pane. It is cleared on every host change and at the
    /// start of every scan of the selected host.
    /// </summary>
    private HostPayDiscrepancyRow? selectedEmployee;
    /// <summary>
    /// Used as the render key of the detail component, so bumping it replaces that component
    /// instead of updating it in place.
    /// </summary>
    private int detailGeneration;
    [Parameter] public DateOnly? InitialFrom { get; set; }
    [Parameter] public DateOnly? InitialTo { get; set; }
    [Parameter] public IReadOnlyList<HostPayHostOption>? InitialHosts { get; set; }
    /// <summary>
    /// True while any of the four source calls is awaiting. Each flag is cleared in a finally
    /// block, so an exception does not leave the controls locked.
    /// </summary>
    private bool isBusy => isLoadingHosts || isCounting || isScanning || isExporting;
    /// <summary>
    /// Dates, host and scan controls stay locked while any reconciliation is pending. A new scope
    /// would mix rescans and restored rows from a different period or host.
    /// </summary>
    private bool isScopeLocked => isBusy || processingEmployees.Count > 0;
    /// <summary>
    /// Collapses rows into one per home employee and employer pair. The earliest-dated row supplies
    /// the other fields. Issues are summed and the earliest date is kept. For example, rows with 3
    /// issues on 5 Mar and 2 on 2 Mar become one row with 5 issues dated 2 Mar. Rows with no home
    /// employee all group together for their employer.
    /// </summary>
    private IReadOnlyList<HostPayDiscrepancyRow> ProjectedRows => records.GroupBy(row => (row.HomeEmployeeId,row.EmployerId)).Select(group => group.OrderBy(row=>row.WorkDate).First() with{IssueCount=group.Sum(row=>row.IssueCount),WorkDate=group.Min(row=>row.WorkDate)}).OrderBy(row=>row.DisplayName,StringComparer.OrdinalIgnoreCase).ToArray();
    /// <summary>
    /// Rows without a home employee cannot be reconciled here; they are only counted towards the
    /// allocation banner.
    /// </summary>
    private IReadOnlyList<HostPayDiscrepancyRow> EmployeeRows => ProjectedRows.Where(r => r.HomeEmployeeId.HasValue).ToArray();
    /// <summary>
    /// Counts projected rows, so several raw rows for the same employer without a home employee
    /// count as one.
    /// </summary>
    private int AllocationCount => ProjectedRows.Count(r => !r.HomeEmployeeId.HasValue);
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private IPeopleGroupsRefresh RefreshSignal { get; set; } = default!;
    [Inject] private IHostPayAlignmentSource Source { get; set; } = default!;

    /// <summary>
    /// Builds the markup by hand. Each sequence number is fixed to its place in the source so the
    /// renderer can match elements across renders, including inside loops. Each of the state cards
    /// near the end returns early, so at most one of them, and never the split view, is drawn after
    /// it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "people-groups-editor");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "people-groups-editor-fields");
        builder.OpenElement(4, "label");
        builder.AddAttribute(5, "class", "people-groups-date");
        builder.AddMarkupContent(6, "<span>From</span>");
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "type", "date");
        builder.AddAttribute(9, "value", Iso(from));
        // The flag tells ChangeDateAsync which end of the period the new value replaces.
        builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeDateAsync(e, true)));
        builder.AddAttribute(11, "disabled", isScopeLocked);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n        ");
        builder.OpenElement(13, "label");
        builder.AddAttribute(14, "class", "people-groups-date");
        builder.AddMarkupContent(15, "<span>To</span>");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "date");
        builder.AddAttribute(18, "value", Iso(to));
        builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeDateAsync(e, false)));
        builder.AddAttribute(20, "disabled", isScopeLocked);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n        ");
        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "type", "button");
        // Counts every host for the current period, independent of which host is selected.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ScanCountsAsync));
        builder.AddAttribute(25, "disabled", isScopeLocked);
        builder.AddContent(26, isCounting ? "Scanning counts..." : "Scan Host counts");
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n        ");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "type", "button");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ScanSelectedHostAsync));
        // Also disabled with no host chosen. ScanSelectedHostAsync repeats that check and returns
        // early.
        builder.AddAttribute(31, "disabled", isScopeLocked || selectedHost is null);
        builder.AddContent(32, isScanning ? "Scanning Host..." : "Scan selected Host");
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n        ");
        builder.OpenElement(34, "button");
        builder.AddAttribute(35, "type", "button");
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportAllAsync));
        // Export loops over the host list, so with no hosts there would be nothing to scan.
        builder.AddAttribute(37, "disabled", isScopeLocked || hosts.Count == 0);
        builder.AddContent(38, isExporting ? "Exporting..." : "Export all differences");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(39, "\n    ");
        builder.AddMarkupContent(40, "<div class=\"people-groups-editor-fields\"><span>Find differing pay conditions, then reconcile one employee's authoritative Home timeline across linked Hosts.</span></div>");
        if (!string.IsNullOrWhiteSpace(status))
        {
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "people-groups-message");
            builder.AddContent(43, status);
            builder.CloseElement();
        }
        // Shows the number of employee and employer keys on hold, not the number of raw rows
        // hidden under them.
        if (processingEmployees.Count > 0)
        {
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "people-groups-message");
            builder.AddContent(46, processingEmployees.Count);
            builder.AddContent(47, " worker reconciliation(s) in progress. They are temporarily hidden until the server check completes.");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n\n");
        builder.OpenElement(49, "nav");
        builder.AddAttribute(50, "class", "host-pay-host-picker");
        builder.AddAttribute(51, "aria-label", "Enabled Hosts");
        builder.AddMarkupContent(52, "<span class=\"host-pay-host-label\">Enabled Hosts</span>\n    ");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "host-pay-hosts");
        builder.AddAttribute(55, "role", "radiogroup");
        foreach (var host in hosts)
        {
            // A missing count means that host has not been counted for this period, so no badge is
            // drawn.
            var count = counts.GetValueOrDefault(host.OrganisationCode);
            // Matched without regard to case, in line with how counts and the host list are
            // compared elsewhere.
            var isActive = string.Equals(selectedHost, host.OrganisationCode, StringComparison.OrdinalIgnoreCase);
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "type", "button");
            builder.AddAttribute(58, "role", "radio");
            builder.AddAttribute(59, "aria-checked", isActive);
            // A null value makes Blazor leave the attribute out, so only the active chip carries
            // aria-current.
            builder.AddAttribute(60, "aria-current", isActive ? "true" : null);
            // Null when the host has no count, so the chip then has no tooltip.
            builder.AddAttribute(61, "title", count?.StatusMessage);
            builder.AddAttribute(62, "class", "host-pay-host-chip " + (isActive ? "is-active" : null));
            // The foreach variable is fresh on each pass, so each chip's lambda selects its own
            // organisation code.
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectHost(host.OrganisationCode)));
            builder.AddAttribute(64, "disabled", isScopeLocked);
            builder.OpenElement(65, "span");
            builder.AddAttribute(66, "class", "host-pay-host-name");
            builder.AddContent(67, host.DisplayName);
            builder.CloseElement();
            if (count is not null)
            {
                builder.OpenElement(68, "span");
                builder.AddAttribute(69, "class", HostCountClass(count));
                builder.AddContent(70, count.WorkerCount);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        // The allocation banner appears only after a scan of the selected host, because before
        // that records is empty.
        if (hasScannedSelectedHost && AllocationCount > 0)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "people-groups-message");
            builder.AddContent(73, AllocationCount);
            builder.AddContent(74, " worker(s) require Host allocation. ");
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "type", "button");
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHostAllocation));
            builder.AddContent(78, "Open Host allocation");
            builder.CloseElement();
            builder.CloseElement();
        }
        // With no enabled hosts nothing below applies, so rendering stops here.
        if (!isLoadingHosts && hosts.Count == 0)
        {
            builder.OpenComponent<StateCard>(79);
            builder.AddComponentParameter(80, "Title", "No enabled Hosts");
            builder.AddComponentParameter(81, "Copy", "No currently enabled employer–Host relationships are available.");
            builder.CloseComponent();
            return;
        }
        // A host is chosen but has not been scanned for this period, so the list would be empty
        // for the wrong reason.
        if (selectedHost is not null && !hasScannedSelectedHost)
        {
            builder.OpenComponent<StateCard>(82);
            builder.AddComponentParameter(83, "Title", "Host not scanned");
            builder.AddComponentParameter(84, "Copy", "Choose Scan selected Host to find employees whose conditions differ.");
            builder.CloseComponent();
            return;
        }
        // Even with no visible employees, the split view stays up while reconciliations are
        // pending, so the empty-result card is kept for when none are.
        if (hasScannedSelectedHost && EmployeeRows.Count == 0 && processingEmployees.Count == 0)
        {
            builder.OpenComponent<StateCard>(85);
            builder.AddComponentParameter(86, "Title", "No Host condition differences");
            builder.AddComponentParameter(87, "Copy", "No workers matched the selected Host and period, or their conditions are aligned.");
            builder.CloseComponent();
            return;
        }
        // The header count below is of visible employees only. Rows on hold are left out until a
        // rescan returns them.
        if (EmployeeRows.Count > 0 || processingEmployees.Count > 0)
        {
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "host-conditions-split");
            builder.OpenElement(90, "aside");
            builder.AddAttribute(91, "class", "host-conditions-employees");
            builder.AddAttribute(92, "aria-label", "Employees with Host differences");
            builder.OpenElement(93, "header");
            builder.OpenElement(94, "strong");
            builder.AddContent(95, EmployeeRows.Count);
            builder.AddContent(96, " employee(s)");
            builder.CloseElement();
            builder.AddMarkupContent(97, "<span>Select an employee to reconcile all linked Hosts.</span>");
            builder.CloseElement();
            foreach (var row in EmployeeRows)
            {
                // Matches on home employee only. The same person listed under two employers
                // highlights both entries.
                var isActive = selectedEmployee?.HomeEmployeeId == row.HomeEmployeeId;
                builder.OpenElement(98, "button");
                builder.AddAttribute(99, "type", "button");
                builder.AddAttribute(100, "class", "host-conditions-employee " + (isActive ? "is-active" : null));
                // Each button captures its own projected row. Selecting it bumps detailGeneration
                // even when the same row is chosen again.
                builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectEmployee(row)));
                builder.OpenElement(102, "strong");
                builder.AddContent(103, row.DisplayName);
                builder.CloseElement();
                builder.OpenElement(104, "span");
                builder.AddContent(105, row.EmployerName);
                builder.CloseElement();
                builder.AddMarkupContent(106, "\n                    ");
                builder.OpenElement(107, "small");
                builder.AddContent(108, "Home ID ");
                builder.AddContent(109, row.HomeEmployeeId?.ToString(CultureInfo.InvariantCulture) ?? "—");
                builder.AddContent(110, " · ");
                builder.AddContent(111, row.IssueCount);
                builder.AddContent(112, " difference(s) · first ");
                builder.AddContent(113, row.WorkDate.ToString("d MMM yyyy"));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(114, "\n        ");
            builder.OpenElement(115, "section");
            builder.AddAttribute(116, "class", "host-conditions-detail");
            // Nothing has been picked since the last scan or host change.
            if (selectedEmployee is null)
            {
                builder.OpenComponent<StateCard>(117);
                builder.AddComponentParameter(118, "Title", "Select an employee");
                builder.AddComponentParameter(119, "Copy", "The master Home and Host conditions timeline will appear here.");
                builder.CloseComponent();
            }
            else if (!selectedEmployee.HomeEmployeeId.HasValue)
            {
                builder.OpenComponent<StateCard>(120);
                builder.AddComponentParameter(121, "Title", "Home employee unavailable");
                builder.AddComponentParameter(122, "Copy", "Resolve this worker in Host allocation before reconciling conditions.");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<HostConditionsReconciliationDetail>(123);
                builder.AddComponentParameter(124, "Row", selectedEmployee);
                builder.AddComponentParameter(125, "From", from);
                builder.AddComponentParameter(126, "To", to);
                // Fires before the server call so the employee's rows can be hidden from the list
                // while the save is in flight.
                builder.AddComponentParameter(127, "OnSaveStarted", EventCallback.Factory.Create<HostPayDiscrepancyRow>(this, OnEmployeeSaveStarted));
                // Runs after a successful save and triggers a rescan of the selected host.
                builder.AddComponentParameter(128, "OnSaved", EventCallback.Factory.Create<HostPayDiscrepancyRow>(this, OnEmployeeSavedAsync));
                // Carries the row and an error message so the hidden rows can be restored and the
                // reason shown.
                builder.AddComponentParameter(129, "OnSaveFailed", EventCallback.Factory.Create<(HostPayDiscrepancyRow Row,string Message)>(this, OnEmployeeSaveFailedAsync));
                // The key changes on each selection and after a failed save. This forces a fresh
                // detail component and discards any half-edited state from the previous one.
                builder.SetKey(detailGeneration);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Seeds the period and the host list once, then subscribes to refresh requests.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The initial parameters only seed the period at first initialisation. Later parameter
        // changes do not move the dates.
        from = InitialFrom ?? from;
        to = InitialTo ?? to;
        // Subscribed on every path, including when InitialHosts skips the first load, so Dispose
        // always has a handler to remove.
        RefreshSignal.RefreshRequested += OnRefreshRequested;
        // Supplied hosts skip the first load; a refresh signal still reloads them from the source.
        if (InitialHosts is not null) hosts = InitialHosts;
        else await LoadHostsAsync();
    }
    /// <summary>
    /// The refresh event may be raised off the renderer's context, so the reload is marshalled
    /// through InvokeAsync and not awaited.
    /// </summary>
    private void OnRefreshRequested() => _ = InvokeAsync(async () => { await LoadHostsAsync(); StateHasChanged(); });
    /// <summary>
    /// Unsubscribing keeps the shared refresh signal from holding on to, and calling into, a
    /// disposed component.
    /// </summary>
    public void Dispose()=>RefreshSignal.RefreshRequested-=OnRefreshRequested;
    /// <summary>
    /// Replaces the host list for the current period and treats a null list as empty. The result's
    /// status message replaces any earlier status. If the selected host is no longer listed,
    /// SelectHost(null) clears the selection, the scanned rows and the chosen employee. An
    /// exception from the source propagates after the loading flag is cleared.
    /// </summary>
    private async Task LoadHostsAsync()
    { isLoadingHosts=true;status=null; try{var result=await Source.ListEnabledHostsAsync(from,to); hosts=result.Hosts??Array.Empty<HostPayHostOption>(); status=result.StatusMessage; if(selectedHost is not null && !hosts.Any(host=>host.OrganisationCode.Equals(selectedHost,StringComparison.OrdinalIgnoreCase))) SelectHost(null);}finally{isLoadingHosts=false;} }
    /// <summary>
    /// The old counts are cleared only after the call returns, so a failing call keeps the previous
    /// badges. Entries whose codes differ only in case overwrite each other, and the last one wins.
    /// </summary>
    private async Task ScanCountsAsync()
    { isCounting=true;status=null; try{var result=await Source.ScanHostCountsAsync(from,to); counts.Clear(); foreach(var count in result.Counts??Array.Empty<HostPayHostCount>()) counts[count.OrganisationCode]=count; status=result.StatusMessage;}finally{isCounting=false;} }
    /// <summary>
    /// Rows already on hold for a pending save are filtered out before they reach records. The
    /// selected host's badge is then replaced with the number of visible employees, not raw rows.
    /// For example, five raw rows for two employee and employer pairs plus one row without a home
    /// employee give a badge of 2.
    /// </summary>
    private async Task ScanSelectedHostAsync()
    { if(selectedHost is null) return; isScanning=true;status=null;selectedEmployee=null; try{var result=await Source.ScanHostAsync(selectedHost,from,to); records=ExcludeProcessing(result.Rows??Array.Empty<HostPayDiscrepancyRow>()); hasScannedSelectedHost=true; status=result.StatusMessage; counts[selectedHost]=new HostPayHostCount(selectedHost,EmployeeRows.Count,DateTimeOffset.Now,result.StatusMessage);}finally{isScanning=false;} }
    /// <summary>
    /// Scans every listed host in turn for the current period. It collects raw rows without
    /// grouping them or filtering out pending reconciliations, and hands the CSV text to a
    /// browser-side download function.
    /// </summary>
    private async Task ExportAllAsync()
    {
        // This progress message stays visible until the final summary replaces it. If a scan
        // throws, the progress message is left in place.
        isExporting=true; status="Scanning enabled Hosts for the report...";
        // Hosts are scanned one after another. A host that reports a status still contributes its
        // rows, and its message is appended to the final status instead of stopping the export.
        try{var exportRows=new List<HostPayDiscrepancyRow>();var failures=new List<string>(); foreach(var host in hosts){var result=await Source.ScanHostAsync(host.OrganisationCode,from,to);exportRows.AddRange(result.Rows??Array.Empty<HostPayDiscrepancyRow>());if(!string.IsNullOrWhiteSpace(result.StatusMessage))failures.Add($"{host.DisplayName}: {result.StatusMessage}");}var fileName=$"employment-host-condition-differences-{Iso(from)}-to-{Iso(to)}.csv";await JS.InvokeVoidAsync("NorraRelFarmAwol.downloadText",fileName,BuildExportCsv(exportRows),"text/csv;charset=utf-8");status=$"Exported {exportRows.Count} affected worker/Host record(s) across {hosts.Count} enabled Host(s)."+(failures.Count==0?string.Empty:" "+string.Join(" ",failures));}finally{isExporting=false;}
    }
    /// <summary>
    /// Clears everything derived from the previous host's scan. ChangeDateAsync calls it with the
    /// current code to clear results while keeping the same host selected.
    /// </summary>
    private void SelectHost(string? code)
    { selectedHost=code;records=Array.Empty<HostPayDiscrepancyRow>();selectedEmployee=null;hasScannedSelectedHost=false;status=null; }
    /// <summary>
    /// Bumping the generation gives the detail pane a fresh component, so edits made for a previous
    /// selection are discarded.
    /// </summary>
    private void SelectEmployee(HostPayDiscrepancyRow row)
    { selectedEmployee=row;detailGeneration++; }
    /// <summary>
    /// Only the host code, escaped for the query string, and the start date are passed. The end of
    /// the period is not passed.
    /// </summary>
    private void OpenHostAllocation()
    { if(selectedHost is not null) Navigation.NavigateTo($"/people/employment?tool=host-allocation&host={Uri.EscapeDataString(selectedHost)}&from={from:yyyy-MM-dd}"); }
    /// <summary>
    /// Moves every raw row for this employee and employer out of records into processingEmployees
    /// and updates the badge. For example, two rows with 3 and 2 issues for home employee 7 at
    /// employer 3 are both stored under (7,3), and the badge drops by one employee. If no raw rows
    /// match, the projected row itself is stored so a failure still has something to restore. Rows
    /// without a home employee are ignored.
    /// </summary>
    private void OnEmployeeSaveStarted(HostPayDiscrepancyRow row)
    { if(row.HomeEmployeeId is not int employeeId)return;var key=(employeeId,row.EmployerId);var selected=records.Where(item=>IsEmployee(item,key)).ToArray();processingEmployees[key]=selected.Length>0?selected:new[]{row};records=records.Where(item=>!IsEmployee(item,key)).ToArray();UpdateSelectedHostCount(); }
    /// <summary>
    /// The key is removed before the rescan so that rows the server still reports for this employee
    /// show again. If the rescan throws, the key is put back with the held rows, or with this row
    /// when none were held, and the exception is rethrown.
    /// </summary>
    private async Task OnEmployeeSavedAsync(HostPayDiscrepancyRow row)
    { if(row.HomeEmployeeId is not int employeeId){await ScanSelectedHostAsync();return;}var key=(employeeId,row.EmployerId);processingEmployees.Remove(key,out var hidden);try{await ScanSelectedHostAsync();}catch{processingEmployees[key]=hidden is {Count:>0}?hidden:new[]{row};throw;} }
    /// <summary>
    /// Puts the held rows back into records and reselects the projected row for the same key,
    /// falling back to the failed row. It then bumps the generation for a fresh detail component,
    /// shows the reason, and recounts. With no home employee there is no key, so nothing changes.
    /// </summary>
    private Task OnEmployeeSaveFailedAsync((HostPayDiscrepancyRow Row,string Message) failure)
    { if(failure.Row.HomeEmployeeId is not int employeeId)return Task.CompletedTask;var key=(employeeId,failure.Row.EmployerId);if(processingEmployees.Remove(key,out var restoredRows))records=records.Concat(restoredRows).ToArray();selectedEmployee=ProjectedRows.FirstOrDefault(item=>IsEmployee(item,key))??failure.Row;detailGeneration++;status=$"{failure.Row.DisplayName} could not be reconciled: {failure.Message}";UpdateSelectedHostCount();return Task.CompletedTask; }
    /// <summary>
    /// Rows without a home employee are always kept, since they can never be on hold.
    /// </summary>
    private IReadOnlyList<HostPayDiscrepancyRow> ExcludeProcessing(IEnumerable<HostPayDiscrepancyRow> source)
        => source.Where(row=>row.HomeEmployeeId is not int id||!processingEmployees.ContainsKey((id,row.EmployerId))).ToArray();
    /// <summary>
    /// A null HomeEmployeeId never equals an int, so rows without a home employee never match a
    /// key.
    /// </summary>
    private static bool IsEmployee(HostPayDiscrepancyRow row,(int HomeEmployeeId,int EmployerId)key)
        => row.HomeEmployeeId==key.HomeEmployeeId&&row.EmployerId==key.EmployerId;
    /// <summary>
    /// Writes the visible employee count with no status message, so HostCountClass drops any error
    /// styling for the selected host.
    /// </summary>
    private void UpdateSelectedHostCount()
    { if(selectedHost is not null) counts[selectedHost]=new HostPayHostCount(selectedHost,EmployeeRows.Count,DateTimeOffset.Now,null); }
    /// <summary>
    /// Accepts only the yyyy-MM-dd form sent by a date input. An empty or unparsable value returns
    /// before anything changes. A new date clears all counts and the current results, then reloads
    /// the host list for the new period.
    /// </summary>
    private async Task ChangeDateAsync(ChangeEventArgs e,bool changeFrom)
    { if(!DateOnly.TryParseExact(e.Value?.ToString(),"yyyy-MM-dd",CultureInfo.InvariantCulture,DateTimeStyles.None,out var date))return;if(changeFrom)from=date;else to=date;counts.Clear();SelectHost(selectedHost);await LoadHostsAsync(); }
    /// <summary>
    /// Invariant culture keeps the digits and separators fixed for the input value, file name and
    /// export.
    /// </summary>
    private static string Iso(DateOnly value)=>value.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
    /// <summary>
    /// Writes an eleven-column header, then one line per condition difference, with rows sorted by
    /// employee name and then organisation code. The host display name is looked up without regard
    /// to case and falls back to the raw code. A row with no differences still yields one line,
    /// built from its own work date, summary and values with no end date. Lines are joined with
    /// CRLF and no trailing line break.
    /// </summary>
    private string BuildExportCsv(IEnumerable<HostPayDiscrepancyRow> source)
    { var rows=new List<string>{Csv(new[]{"Worker","Home Employee ID","Worker ID","Employer","Host","Host Employee ID","Effective From","Effective Through","Condition","Home Value","Host Value"})};foreach(var row in source.OrderBy(item=>item.EmployeeName).ThenBy(item=>item.OrganisationCode)){var host=hosts.FirstOrDefault(item=>string.Equals(item.OrganisationCode,row.OrganisationCode,StringComparison.OrdinalIgnoreCase))?.DisplayName??row.OrganisationCode;var differences=row.Differences is {Count:>0}?row.Differences:new[]{new HostPayConditionDifference(row.WorkDate,null,row.IssueSummary,row.HostValue,row.HomeValue)};foreach(var difference in differences)rows.Add(Csv(new[]{row.EmployeeName,row.HomeEmployeeId?.ToString(CultureInfo.InvariantCulture)??string.Empty,row.WorkerId?.ToString(CultureInfo.InvariantCulture)??string.Empty,row.EmployerName,host,row.EmployeeId.ToString(CultureInfo.InvariantCulture),difference.EffectiveFrom.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),difference.EffectiveThrough?.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)??string.Empty,difference.Condition,difference.HomeValue,difference.HostValue}));}return string.Join("\r\n",rows); }
    /// <summary>
    /// Every field is quoted and embedded quotes are doubled, so commas and line breaks in values
    /// stay inside their field. Null becomes an empty field.
    /// </summary>
    private static string Csv(IEnumerable<string> values)=>string.Join(",",values.Select(value=>"\""+(value??string.Empty).Replace("\"","\"\"")+"\""));
    /// <summary>
    /// An error status takes precedence over a positive worker count.
    /// </summary>
    private static string HostCountClass(HostPayHostCount count) => "host-pay-host-count" + (count.StatusMessage is not null ? " has-error" : count.WorkerCount > 0 ? " has-work" : string.Empty);
}
