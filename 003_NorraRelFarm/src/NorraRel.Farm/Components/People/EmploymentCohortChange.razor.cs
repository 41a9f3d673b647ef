/*
 * Lets a user find a cohort of workers, pick some of them, preview either a termination or a
 * change of conditions (chosen by Action), queue that preview as a bulk command and then follow
 * its progress. Loading runs contractor options, then scan, then selection, then preview, then
 * queue. Any change to scan inputs or selection discards the current preview, so only a preview
 * that matches the screen can be queued. Queueing or finding an already active command starts a
 * background poll loop that appends progress messages every three seconds and rescans when the
 * command ends. Dispose and each new monitor cancel the previous loop through pollingCancellation.
 */
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Employment;

namespace NorraRel.Farm.Components.People;

public partial class EmploymentCohortChange : ComponentBase, IDisposable
{
    /// <summary>
    /// Table columns the candidate list can be sorted by; Worker has no explicit case in
    /// SortedCandidates and falls to the default branch (display name, then employee id).
    /// </summary>
    private enum EmploymentCandidateSort
    {
        Worker,
        EmployeeId,
        Employment,
        Activity,
        Days,
    }

    [Inject] private IEmploymentWorkspaceCommander Commander { get; set; } = default!;
    [Inject] private IEmploymentWorkspaceSource Source { get; set; } = default!;
    [Parameter, EditorRequired] public EmploymentCohortAction Action { get; set; }
    /// <summary>
    /// Start of the scan window; changing it through ChangeFrom keeps only the date part and
    /// discards the scanned candidates.
    /// </summary>
    private DateTime fromDate = DateTime.Today.AddDays(-41);
    private DateTime actionDate = DateTime.Today;
    private IReadOnlyList<EmploymentBulkContractorOption> contractors = [];
    private IReadOnlyList<EmploymentBulkCandidate> candidates = [];
    /// <summary>
    /// Employee ids chosen for the action; every change goes through ResetPreview so a stale
    /// preview cannot be queued against a different selection.
    /// </summary>
    private readonly HashSet<int> selectedIds = [];
    /// <summary>
    /// Rolling log shown while monitoring, capped at 15 entries by AddProgress.
    /// </summary>
    private readonly List<string> progressMessages = [];
    private static readonly string[] Levels = ["Level 1", "Level 2", "Level 3", "Level 4", "Level 5"];
    /// <summary>
    /// These are sent only with a conditions preview; a termination preview ignores them.
    /// </summary>
    private string taxType = "res", basis = "C", classification = "Level 1";
    /// <summary>
    /// When true, the termination preview is sent null in place of actionDate.
    /// </summary>
    private bool useLastWorked = true;
    private EmploymentBulkCohort cohort = EmploymentBulkCohort.RecentlyActive;
    private EmploymentCandidateSort sort = EmploymentCandidateSort.Worker;
    private bool sortDescending;
    private int? sourceContractorId;
    private decimal? customRate;
    /// <summary>
    /// The queue methods submit these previews; null means there is nothing to queue.
    /// </summary>
    private EmploymentTerminationPreviewPayload? TerminationPreview { get; set; }
    private EmploymentConditionsPreviewPayload? ConditionsPreview { get; set; }
    private string? status;
    private bool hasScanned, isLoading, isScanning, isPreviewing, isQueueing, isMonitoring, showAllSourceContractors;
    private bool isBusy => isLoading || isScanning || isPreviewing || isQueueing || isMonitoring;
    /// <summary>
    /// Contractors offered as the scan source: those with activity inside the window for the
    /// current cohort, or all of them when the user ticks show-all.
    /// </summary>
    private IEnumerable<EmploymentBulkContractorOption> sourceContractors => contractors
        .Where(c => showAllSourceContractors || HasRecentCohortEvidence(c))
        .OrderBy(c => c.ContractorName);
    /// <summary>
    /// Re-sorted on every read, so changing sort or sortDescending takes effect on the next render
    /// without touching candidates.
    /// </summary>
    private IEnumerable<EmploymentBulkCandidate> SortedCandidates => sort switch
    {
        EmploymentCandidateSort.Employment => SortDates(candidate => candidate.CurrentEmploymentStartDate),
        EmploymentCandidateSort.Activity => SortDates(candidate => candidate.FirstWorked),
        EmploymentCandidateSort.EmployeeId => sortDescending
            ? candidates.OrderByDescending(candidate => candidate.EmployeeId)
            : candidates.OrderBy(candidate => candidate.EmployeeId),
        EmploymentCandidateSort.Days => sortDescending
            ? candidates.OrderByDescending(candidate => candidate.WorkDayCount).ThenBy(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase)
            : candidates.OrderBy(candidate => candidate.WorkDayCount).ThenBy(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase),
        _ => sortDescending
            ? candidates.OrderByDescending(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase).ThenByDescending(candidate => candidate.EmployeeId)
            : candidates.OrderBy(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase).ThenBy(candidate => candidate.EmployeeId),
    };

    /// <summary>
    /// Loads the contractor list, then resumes monitoring if a bulk command is already running,
    /// watching only the first one returned.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        try
        {
            var options = await Source.GetBulkOptionsAsync();
            contractors = options.Contractors ?? [];
            status = options.StatusMessage;
            var active = await Commander.FindActiveBulkTransitionsAsync();
            if (active.Count > 0) StartMonitoring(active[0], "Resuming the active employment command...");
        }
        finally
        {
            // The flag is cleared in finally so a failed load does not leave the component busy;
            // the exception itself still propagates.
            isLoading = false;
        }
    }

    /// <summary>
    /// Old selection and preview are cleared before fetching because their ids may not be in the
    /// new result.
    /// </summary>
    private async Task ScanAsync()
    {
        isScanning = true;
        ResetPreview();
        selectedIds.Clear();
        status = null;
        try
        {
            var payload = await Source.GetBulkCandidatesAsync(cohort, fromDate, sourceContractorId);
            candidates = payload.Employees ?? [];
            status = payload.StatusMessage;
            hasScanned = true;
        }
        finally
        {
            isScanning = false;
        }
    }

    /// <summary>
    /// Builds the preview for the configured Action; selected ids are sent sorted, e.g. a selection
    /// {42, 7, 19} goes as [7, 19, 42].
    /// </summary>
    private async Task PreviewAsync()
    {
        isPreviewing = true;
        ResetPreview();
        status = null;
        try
        {
        if (Action == EmploymentCohortAction.Terminate)
        {
            TerminationPreview = await Source.PreviewTerminationAsync(new(
                cohort,
                fromDate,
                sourceContractorId,
                useLastWorked ? null : actionDate,
                [.. selectedIds.OrderBy(id => id)]));
            status = TerminationPreview.StatusMessage;
            // Returning here still runs the finally that clears isPreviewing.
            return;
        }

        ConditionsPreview = await Source.PreviewConditionsAsync(new(
            cohort,
            fromDate,
            sourceContractorId,
            actionDate,
            taxType,
            basis,
            classification,
            customRate,
            [.. selectedIds.OrderBy(id => id)]));
        status = ConditionsPreview.StatusMessage;
        }
        finally { isPreviewing = false; }
    }

    /// <summary>
    /// Submits the current termination preview. Only when the command is accepted are the preview
    /// and selection cleared and monitoring started; on failure the preview stays so the user can
    /// retry, and the message is shown either way.
    /// </summary>
    private async Task QueueTerminationAsync()
    {
        if (TerminationPreview is null) return;
        isQueueing = true;
        try
        {
            var result = await Commander.QueueTerminationsAsync(TerminationPreview);
            status = result.Message;
            if (result.Success && result.Command is not null)
            {
                ResetPreview();
                selectedIds.Clear();
                StartMonitoring(result.Command, result.Message);
            }
        }
        finally
        {
            isQueueing = false;
        }
    }

    /// <summary>
    /// Same flow as QueueTerminationAsync, but for a conditions preview.
    /// </summary>
    private async Task QueueConditionsAsync()
    {
        if (ConditionsPreview is null) return;
        isQueueing = true;
        try
        {
            var result = await Commander.QueueConditionsAsync(ConditionsPreview);
            status = result.Message;
            if (result.Success && result.Command is not null)
            {
                ResetPreview();
                selectedIds.Clear();
                StartMonitoring(result.Command, result.Message);
            }
        }
        finally
        {
            isQueueing = false;
        }
    }

    /// <summary>
    /// Cancels and disposes any earlier token source before creating a new one, so an older poll
    /// loop stops and cannot overwrite state from this command.
    /// </summary>
    private void StartMonitoring(EmploymentBulkQueuedCommand command, string message)
    {
        pollingCancellation?.Cancel();
        pollingCancellation?.Dispose();
        pollingCancellation = new();
        progressMessages.Clear();
        AddProgress(message);
        isMonitoring = true;
        // Not awaited, so the caller returns while polling continues in the background.
        _ = MonitorAsync(command, pollingCancellation.Token);
    }

    private async Task MonitorAsync(EmploymentBulkQueuedCommand command, CancellationToken cancellationToken)
    {
        // A null cursor fetches from the start; afterwards LastLogId is passed back so each poll
        // returns only newer log messages.
        long? cursor = null;
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var progress = await Commander.GetBulkProgressAsync(command, cursor, cancellationToken);
                cursor = progress.LastLogId;
                foreach (var message in progress.NewLogMessages) AddProgress(message);
                status = progress.Message;
                // The loop resumes after awaits outside a render, so the refresh is marshalled
                // through InvokeAsync and skipped once disposed.
                if (!disposed) await InvokeAsync(StateHasChanged);
                // When the command stops, a final outcome line is added and the candidates are
                // rescanned so they reflect the applied changes.
                if (!progress.IsRunning)
                {
                    isMonitoring = false;
                    AddProgress(progress.Failed
                        ? "Employment command finished with failures."
                        : "Employment command completed successfully.");
                    await ScanAsync();
                    break;
                }
                // The delay observes the token, so cancelling ends the wait with
                // OperationCanceledException, which the filtered catch below swallows.
                await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken);
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
        }
        finally
        {
            // A cancelled loop leaves isMonitoring alone because cancellation comes either from
            // Dispose or from a newer loop that now owns the flag.
            if (!disposed && !cancellationToken.IsCancellationRequested)
            {
                isMonitoring = false;
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    private void AddProgress(string message)
    {
        // Blank messages and exact repeats of the last entry are dropped; adding a 16th entry
        // removes the oldest.
        if (string.IsNullOrWhiteSpace(message) || progressMessages.LastOrDefault() == message) return;
        progressMessages.Add(message);
        if (progressMessages.Count > 15) progressMessages.RemoveAt(0);
    }

    /// <summary>
    /// Remove returns false when the id was absent, in which case it is added, so one call flips
    /// membership.
    /// </summary>
    private void Toggle(int id) { ResetPreview(); if (!selectedIds.Remove(id)) selectedIds.Add(id); }
    private void SelectAll() { ResetPreview(); foreach (var candidate in candidates) selectedIds.Add(candidate.EmployeeId); }
    private void ClearSelection() { selectedIds.Clear(); ResetPreview(); }
    private void ResetPreview() { TerminationPreview = null; ConditionsPreview = null; }
    /// <summary>
    /// Used when an input that shapes the scan changes, forcing a new scan before anything can be
    /// previewed.
    /// </summary>
    private void ResetScan()
    {
        hasScanned = false;
        candidates = [];
        selectedIds.Clear();
        ResetPreview();
        status = null;
    }
    private void ChangeFrom(ChangeEventArgs e) { if (DateTime.TryParse(e.Value?.ToString(), out var value)) { fromDate = value.Date; ResetScan(); } }
    private void ChangeActionDate(ChangeEventArgs e) { if (DateTime.TryParse(e.Value?.ToString(), out var value)) { actionDate = value.Date; ResetPreview(); } }
    private void ChangeUseLastWorked(ChangeEventArgs e) { useLastWorked = Bool(e); ResetPreview(); }
    private void ChangeSourceContractor(ChangeEventArgs e)
    {
        sourceContractorId = int.TryParse(e.Value?.ToString(), out var value) ? value : null;
        ResetScan();
    }
    /// <summary>
    /// The filter changes which contractors are listed, so a selected contractor that is no longer
    /// listed is cleared.
    /// </summary>
    private void ChangeShowAllContractors(ChangeEventArgs e)
    {
        showAllSourceContractors = Bool(e);
        if (sourceContractorId.HasValue &&
            !sourceContractors.Any(c => c.ContractorId == sourceContractorId.Value))
            sourceContractorId = null;
        ResetScan();
    }
    /// <summary>
    /// The cohort decides which date HasRecentCohortEvidence checks, so the selected contractor is
    /// rechecked against the new list.
    /// </summary>
    private void ChangeCohort(EmploymentBulkCohort value)
    {
        if (cohort == value) return;
        cohort = value;
        if (sourceContractorId.HasValue &&
            !sourceContractors.Any(c => c.ContractorId == sourceContractorId.Value))
            sourceContractorId = null;
        ResetScan();
    }
    /// <summary>
    /// Rows without a date always come last: false sorts before true, so only the dated rows flip
    /// direction. Ties go to case-insensitive name order.
    /// </summary>
    private IEnumerable<EmploymentBulkCandidate> SortDates(Func<EmploymentBulkCandidate, DateTime?> selector)
        => sortDescending
            ? candidates.OrderBy(candidate => !selector(candidate).HasValue)
                .ThenByDescending(candidate => selector(candidate))
                .ThenBy(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase)
            : candidates.OrderBy(candidate => !selector(candidate).HasValue)
                .ThenBy(candidate => selector(candidate))
                .ThenBy(candidate => candidate.DisplayName, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Clicking the active column flips direction; clicking another column switches to it
    /// ascending.
    /// </summary>
    private void SortBy(EmploymentCandidateSort value)
    {
        if (sort == value) sortDescending = !sortDescending;
        else { sort = value; sortDescending = false; }
    }

    private string AriaSort(EmploymentCandidateSort value) => sort != value ? "none" : sortDescending ? "descending" : "ascending";
    private string SortIndicator(EmploymentCandidateSort value) => sort != value ? "↕" : sortDescending ? "↓" : "↑";

    /// <summary>
    /// Uses the last-created date for the RecentlyCreated cohort and the last-active date
    /// otherwise, comparing only the date part. With fromDate 1 March, a contractor last active 3
    /// March passes and one with no date fails.
    /// </summary>
    private bool HasRecentCohortEvidence(EmploymentBulkContractorOption contractor)
    {
        var latest = cohort == EmploymentBulkCohort.RecentlyCreated
            ? contractor.LastEmployeeCreated?.Date
            : contractor.LastActive?.Date;
        return latest is not null && latest >= fromDate;
    }

    private string FromLabel => cohort == EmploymentBulkCohort.RecentlyCreated
        ? "Created from"
        : "Active from";

    /// <summary>
    /// Accepts a bool value or its string form; anything unparsable counts as false.
    /// </summary>
    private static bool Bool(ChangeEventArgs e) => e.Value is bool value ? value : bool.TryParse(e.Value?.ToString(), out var parsed) && parsed;
    /// <summary>
    /// Invariant yyyy-MM-dd, the form an HTML date input expects, independent of the server
    /// culture.
    /// </summary>
    private static string Iso(DateTime value) => value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// Uses the current culture for the month name; a missing date shows as a dash.
    /// </summary>
    private static string Date(DateTime? value) => value?.ToString("d MMM yyyy") ?? "—";

    private static string EmploymentDisplay(EmploymentBulkCandidate worker)
        => worker.MissingEmploymentRecord
            ? worker.CurrentContractorName + " missing employment record"
            : $"{worker.CurrentContractorName} from {worker.CurrentEmploymentStartDate:yyyy-MM-dd}";
    private bool disposed;
    private CancellationTokenSource? pollingCancellation;

    /// <summary>
    /// disposed is set before cancelling so the poll loop skips further renders on a torn-down
    /// component.
    /// </summary>
    public void Dispose()
    {
        disposed = true;
        pollingCancellation?.Cancel();
        pollingCancellation?.Dispose();
    }
}
