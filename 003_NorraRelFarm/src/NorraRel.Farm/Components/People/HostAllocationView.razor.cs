/*
 * Drives a two-mode page for moving employees between host organisations: Allocate mode scans a
 * cohort from chosen source hosts toward a target host, lets the user select rows and per-row
 * overrides, previews and queues the move, while HomeGaps mode counts and scans gaps for one host
 * and queues a reverse allocation, identity link or identity correction for a chosen gap. Reads go
 * through Source and writes through Commander. Each queued command is followed by a poll every
 * three seconds that appends log lines and rescans the active mode once the command stops running.
 * Choices are kept in dictionaries keyed by employee id and are cleared whenever the inputs that
 * defined a scan or preview change.
 */
using System.Globalization;
using Talredex.Worker;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Employment;

namespace NorraRel.Farm.Components.People;

public partial class HostAllocationView : IDisposable
{
    /// <summary>
    /// Both services are dereferenced with the null-forgiving operator throughout, so the component
    /// depends on both being registered.
    /// </summary>
    [Inject] private IEmploymentWorkspaceCommander? Commander { get; set; }
    [Inject] private IEmploymentWorkspaceSource? Source { get; set; }

    /// <summary>
    /// Only applied when it matches a loaded host's OrganisationCode ignoring case; the page then
    /// opens in HomeGaps mode for that host.
    /// </summary>
    [Parameter]
    public string? InitialHomeGapHost { get; set; }

    /// <summary>
    /// When set, replaces the default 28-day lookback, truncated to its date part.
    /// </summary>
    [Parameter]
    public DateTime? InitialFrom { get; set; }
    private IReadOnlyList<HostAllocationHostOption> hosts = [];
    private IReadOnlyList<HostAllocationCandidate> candidates = [];
    private IReadOnlyList<EmploymentBulkContractorOption> contractors = [];
    /// <summary>
    /// Case-insensitive, so toggling the same code in different casing removes it rather than
    /// adding a duplicate.
    /// </summary>
    private readonly HashSet<string> sourceHosts = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds HomeEmployeeId values of the Allocate-mode candidates the user has ticked.
    /// </summary>
    private readonly HashSet<int> selectedIds = [];
    /// <summary>
    /// Per-candidate overrides keyed by HomeEmployeeId; an id with no entry is sent as null here
    /// and as the enum default in resolutionChoices.
    /// </summary>
    private readonly Dictionary<int, int?> contractorChoices = [];
    private readonly Dictionary<int, HostAllocationResolution> resolutionChoices = [];
    /// <summary>
    /// The reverse-allocation choices below are keyed by the gap's HostEmployeeId and are always
    /// cleared together by ResetHomeGapResults.
    /// </summary>
    private readonly Dictionary<int, int?> reverseContractors = [];
    private readonly Dictionary<int, HostAllocationReverseResolution> reverseResolutions = [];
    private readonly Dictionary<int, long?> reverseWorkerChoices = [];
    private readonly Dictionary<int, int?> reverseHomeEmployeeChoices = [];
    /// <summary>
    /// Capped at 15 entries by AddProgress.
    /// </summary>
    private readonly List<string> progressMessages = [];
    private DateTime fromDate = DateTime.Today.AddDays(-28);
    /// <summary>
    /// Monday of the current week.
    /// </summary>
    private DateTime startDate = BeginningOfWeek(DateTime.Today);
    private string targetHost = string.Empty;
    private string homeGapHost = string.Empty;
    private string status = string.Empty;
    private string identityFirstName = string.Empty;
    private string identityLastName = string.Empty;
    private string identityKnownAs = string.Empty;
    private string identityEmail = string.Empty;
    private string identityPassport = string.Empty;
    private string homeOrganisationCode = string.Empty;
    private IReadOnlyList<HostAllocationHomeGapCount> homeGapCounts = [];
    private IReadOnlyList<HostAllocationHomeGap> homeGaps = [];
    private HostAllocationPreviewPayload? preview;
    private HostAllocationHomeGap? selectedGap;
    private DateTime? identityDateOfBirth;
    private bool requireRecent = true;
    private HostAllocationMode mode;
    private bool includeCreated;
    private bool includeHomeActive;
    private bool hasScanned;
    private bool isLoading;
    private bool isScanning;
    private bool isPreviewing;
    private bool isQueueing;
    private bool isMonitoring;
    private bool disposed;
    /// <summary>
    /// Only one poller runs at a time; each new monitor cancels and replaces this source.
    /// </summary>
    private CancellationTokenSource? pollingCancellation;

    private bool isBusy => isLoading || isScanning || isPreviewing || isQueueing || isMonitoring;
    /// <summary>
    /// A scan needs a target host plus at least one cohort source: a source host or either include
    /// flag.
    /// </summary>
    private bool CanScan => !string.IsNullOrWhiteSpace(targetHost) && (sourceHosts.Count > 0 || includeCreated || includeHomeActive);

    /// <summary>
    /// Loads host options and contractors, applies the initial parameters, then resumes polling
    /// only the first active bulk transition, if any. isLoading is not reset if a call throws.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        fromDate = InitialFrom?.Date ?? fromDate;
        var options = await Source!.GetHostAllocationOptionsAsync();
        hosts = options.Hosts ?? [];
        homeOrganisationCode = options.HomeOrganisationCode ?? string.Empty;
        status = options.StatusMessage ?? string.Empty;
        var bulk = await Source.GetBulkOptionsAsync();
        contractors = bulk.Contractors ?? [];
        if (!string.IsNullOrWhiteSpace(InitialHomeGapHost)
                && hosts.Any(row => string.Equals(row.OrganisationCode, InitialHomeGapHost, StringComparison.OrdinalIgnoreCase)))
        {
            mode = HostAllocationMode.HomeGaps;
            homeGapHost = InitialHomeGapHost;
        }

        var active = await Commander!.FindActiveBulkTransitionsAsync();
        if (active.Count > 0)
        {
            StartMonitoring(active[0], "Resuming the active employment command...");
        }

        isLoading = false;
    }

    /// <summary>
    /// Shared by ScanAsync and PreviewAsync so a preview is computed against the same cohort
    /// definition. Source hosts are sorted so the request does not depend on the order they were
    /// toggled.
    /// </summary>
    private HostAllocationCohortRequest Request() => new(
        fromDate,
        sourceHosts.OrderBy(x => x).ToArray(),
        requireRecent,
        includeCreated,
        includeHomeActive,
        targetHost);

    /// <summary>
    /// Clears selections and any preview before the call, so stale choices never pair with fresh
    /// candidates; the finally block clears the busy flag even when the call throws.
    /// </summary>
    private async Task ScanAsync()
    {
        isScanning = true;
        try
        {
            ResetResults();
            var response = await Source!.GetHostAllocationCohortAsync(Request());
            candidates = response.Employees ?? [];
            status = response.StatusMessage ?? string.Empty;
            hasScanned = true;
        }
        finally
        {
            isScanning = false;
        }
    }

    /// <summary>
    /// Pairs each selected id with its contractor and resolution choice; ids with no choice send
    /// null and the enum default.
    /// </summary>
    private async Task PreviewAsync()
    {
        isPreviewing = true;
        var selection = selectedIds.Select(id => new HostAllocationPreviewSelection(
            id,
            contractorChoices.GetValueOrDefault(id),
            resolutionChoices.GetValueOrDefault(id))).ToArray();
        preview = await Source!.PreviewHostAllocationAsync(new HostAllocationPreviewRequest(
            Request(),
            startDate,
            selection));
        status = preview.StatusMessage ?? string.Empty;
        isPreviewing = false;
    }

    /// <summary>
    /// The preview is cleared only when a command comes back, so after a refused queue the same
    /// preview can be resubmitted.
    /// </summary>
    private async Task QueueAsync()
    {
        if (preview is null)
        {
            return;
        }

        isQueueing = true;
        var result = await Commander!.QueueHostAllocationAsync(preview);
        status = result.Message;
        if (result.Command is not null)
        {
            preview = null;
            StartMonitoring(result.Command, result.Message);
        }

        isQueueing = false;
    }

    /// <summary>
    /// Cancelling the previous token stops the older poller, so only the latest command updates
    /// status. MonitorAsync is started without awaiting so the caller can return and render.
    /// </summary>
    private void StartMonitoring(EmploymentBulkQueuedCommand command, string message)
    {
        pollingCancellation?.Cancel();
        pollingCancellation?.Dispose();
        pollingCancellation = new CancellationTokenSource();
        progressMessages.Clear();
        AddProgress(message);
        isMonitoring = true;
        _ = MonitorAsync(command, pollingCancellation.Token);
    }

    /// <summary>
    /// Polls progress, passing the previous LastLogId as the cursor, and renders after each poll.
    /// When the command stops running it rescans the current mode and exits; cancellation exits
    /// quietly without touching isMonitoring, leaving it to whichever monitor replaced this one.
    /// </summary>
    private async Task MonitorAsync(EmploymentBulkQueuedCommand command, CancellationToken token)
    {
        long? cursor = null;
        try
        {
            while (!token.IsCancellationRequested)
            {
                var progress = await Commander!.GetBulkProgressAsync(command, cursor, token);
                cursor = progress.LastLogId;
                foreach (var message in progress.NewLogMessages)
                {
                    AddProgress(message);
                }

                status = progress.Message;
                // Skips rendering after Dispose has run.
                if (!disposed)
                {
                    await InvokeAsync(StateHasChanged);
                }

                if (!progress.IsRunning)
                {
                    AddProgress(progress.Failed
                        ? "Host allocation finished with blocked or failed workers."
                        : "Host allocation completed.");
                    // HomeGaps mode rescans the selected host, which reselects the same gap;
                    // otherwise the Allocate cohort is rescanned if its inputs still allow it,
                    // which also clears selections and the preview.
                    if (mode == HostAllocationMode.HomeGaps && !string.IsNullOrWhiteSpace(homeGapHost))
                    {
                        await ScanSelectedHostGapsAsync();
                    }
                    else if (CanScan)
                    {
                        await ScanAsync();
                    }

                    isMonitoring = false;
                    if (disposed)
                    {
                        break;
                    }
                    await InvokeAsync(StateHasChanged);
                    break;
                }

                // Passing the token lets cancellation interrupt the wait by throwing, which the
                // filter below swallows.
                await Task.Delay(TimeSpan.FromSeconds(3), token);
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            return;
        }
        finally
        {
            // Runs on normal exit or an unexpected exception, but not after cancellation, so a
            // replacement monitor's isMonitoring=true is not overwritten.
            if (!token.IsCancellationRequested)
            {
                isMonitoring = false;
                if (!disposed)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
    }

    /// <summary>
    /// Scan results of both modes are kept; only status and progress lines are cleared, and a
    /// running monitor keeps adding to the emptied list.
    /// </summary>
    private void ChangeMode(HostAllocationMode value)
    {
        mode = value;
        status = string.Empty;
        progressMessages.Clear();
    }

    /// <summary>
    /// Refreshes per-host gap counts for the current from date; isScanning is not reset if the call
    /// throws.
    /// </summary>
    private async Task ScanHostCountsAsync()
    {
        isScanning = true;
        status = string.Empty;
        var response = await Source!.GetHomeGapCountsAsync(fromDate);
        homeGapCounts = response.Hosts ?? [];
        status = response.StatusMessage ?? string.Empty;
        isScanning = false;
    }

    /// <summary>
    /// Switching host discards the previous host's gaps and every reverse choice made for them.
    /// </summary>
    private void SelectHomeGapHost(string code)
    {
        homeGapHost = code;
        ResetHomeGapResults();
        status = string.Empty;
    }

    /// <summary>
    /// Remembers the selected gap's HostEmployeeId, replaces all gaps and reverse choices with
    /// fresh results, then reselects the row with the same id. SelectGap then reloads the identity
    /// fields from the fresh row, so unsaved edits are replaced.
    /// </summary>
    private async Task ScanSelectedHostGapsAsync()
    {
        if (string.IsNullOrWhiteSpace(homeGapHost))
        {
            return;
        }

        var selectedHostEmployeeId = selectedGap?.HostEmployeeId;
        isScanning = true;
        try
        {
            var response = await Source!.ScanHomeGapsAsync(homeGapHost, fromDate);
            ResetHomeGapResults();
            homeGaps = response.Employees ?? [];
            status = response.StatusMessage ?? string.Empty;
            if (selectedHostEmployeeId.HasValue)
            {
                var retained = homeGaps.FirstOrDefault(row => row.HostEmployeeId == selectedHostEmployeeId.Value);
                if (retained is not null)
                {
                    SelectGap(retained);
                }
            }
        }
        finally
        {
            isScanning = false;
        }
    }

    /// <summary>
    /// Copies the gap's identity into the editable fields and proposes a Home contractor: the gap's
    /// existing one, else that of a candidate with a Home employee whose WorkerId equals the gap's
    /// (two nulls count as equal), else the single non-archived contractor of the same employer.
    /// With zero or several matching contractors no entry is written and the user must choose.
    /// </summary>
    private void SelectGap(HostAllocationHomeGap gap)
    {
        selectedGap = gap;
        identityFirstName = gap.FirstName;
        identityLastName = gap.LastName;
        identityKnownAs = gap.KnownAs;
        identityDateOfBirth = gap.DateOfBirth;
        identityEmail = gap.Email ?? string.Empty;
        identityPassport = gap.PassportNumber ?? string.Empty;
        var linkedCandidate = gap.Candidates.FirstOrDefault(row =>
            row.HomeEmployeeId.HasValue && row.WorkerId == gap.WorkerId);
        if ((gap.ExistingHomeContractorId ?? linkedCandidate?.HomeContractorId) is { } homeContractorId)
        {
            reverseContractors[gap.HostEmployeeId] = homeContractorId;
        }
        else
        {
            var matching = contractors.Where(row =>
                    !row.Archived && row.EmployerId == gap.EmployerId)
                .ToArray();
            if (matching.Length == 1)
            {
                reverseContractors[gap.HostEmployeeId] = matching[0].ContractorId;
            }
        }
    }

    /// <summary>
    /// Also clears the selection, so the identity editor closes with the gap list.
    /// </summary>
    private void ResetHomeGapResults()
    {
        homeGaps = [];
        selectedGap = null;
        reverseContractors.Clear();
        reverseResolutions.Clear();
        reverseWorkerChoices.Clear();
        reverseHomeEmployeeChoices.Clear();
    }

    /// <summary>
    /// An unparseable value, such as an empty option, stores null, which NeedsHomeContractorChoice
    /// treats as no contractor chosen.
    /// </summary>
    private void SetReverseContractor(HostAllocationHomeGap gap, ChangeEventArgs e)
        => reverseContractors[gap.HostEmployeeId] = int.TryParse(e.Value?.ToString(), out var id) ? id : null;

    /// <summary>
    /// The candidate's Home contractor replaces the current choice only when it has one; otherwise
    /// the existing choice stays.
    /// </summary>
    private void SetIdentityChoice(int employeeId, HostAllocationIdentityCandidate candidate)
    {
        reverseResolutions[employeeId] = HostAllocationReverseResolution.LinkByIdentity;
        reverseHomeEmployeeChoices[employeeId] = candidate.HomeEmployeeId;
        reverseWorkerChoices[employeeId] = candidate.WorkerId;
        if (candidate.HomeContractorId is not null)
        {
            reverseContractors[employeeId] = candidate.HomeContractorId;
        }
    }

    /// <summary>
    /// A candidate with a Home employee is linked straight away with a new Guid per click, falling
    /// back to the gap's WorkerId when the candidate has none. Otherwise the choice is recorded and
    /// a reverse allocation is queued, unless a required Home contractor has not been chosen yet.
    /// </summary>
    private async Task LinkIdentityCandidateAsync(
        HostAllocationHomeGap gap,
        HostAllocationIdentityCandidate candidate)
    {
        SetIdentityChoice(gap.HostEmployeeId, candidate);
        if (candidate.HomeEmployeeId is not null)
        {
            isQueueing = true;
            var result = await Commander!.QueueHostEmployeeIdentityLinkAsync(new(
                Guid.NewGuid(),
                gap.HostOrganisationCode,
                gap.HostEmployeeId,
                candidate.HomeEmployeeId.Value,
                gap.EmployerId,
                candidate.WorkerId ?? gap.WorkerId));
            status = result.Message;
            if (result.Command is not null)
            {
                StartMonitoring(result.Command, result.Message);
            }

            isQueueing = false;
            return;
        }

        if (NeedsHomeContractorChoice(gap) && !reverseContractors.GetValueOrDefault(gap.HostEmployeeId).HasValue)
        {
            status = "Choose the Home Contractor to create a Home employee for this Worker.";
            return;
        }

        await ExecuteSelectedHomeAllocationAsync(gap);
    }

    /// <summary>
    /// Only records the choice and prompts; nothing is queued until the action runs, and the
    /// cleared worker and Home employee ids are sent as null.
    /// </summary>
    private void BeginNewIdentity(HostAllocationHomeGap gap)
    {
        reverseResolutions[gap.HostEmployeeId] = HostAllocationReverseResolution.CreateIdentityAndLink;
        reverseWorkerChoices[gap.HostEmployeeId] = null;
        reverseHomeEmployeeChoices[gap.HostEmployeeId] = null;
        status = "Choose the Home Contractor, then create and link this Worker.";
    }

    /// <summary>
    /// Keeps the gap's own Worker so the new Home employee is created for it.
    /// </summary>
    private void BeginNewHomeEmployee(HostAllocationHomeGap gap)
    {
        reverseResolutions[gap.HostEmployeeId] = HostAllocationReverseResolution.CreateHomeEmployeeForExistingWorker;
        reverseWorkerChoices[gap.HostEmployeeId] = gap.WorkerId;
        reverseHomeEmployeeChoices[gap.HostEmployeeId] = null;
        status = "Choose the Home Contractor for the new Home employee.";
    }

    /// <summary>
    /// All three stored values must match the candidate, and nullable equality treats two nulls as
    /// equal.
    /// </summary>
    private bool IsIdentityChoice(int employeeId, HostAllocationIdentityCandidate candidate)
        => reverseResolutions.GetValueOrDefault(employeeId) == HostAllocationReverseResolution.LinkByIdentity
            && reverseHomeEmployeeChoices.GetValueOrDefault(employeeId) == candidate.HomeEmployeeId
            && reverseWorkerChoices.GetValueOrDefault(employeeId) == candidate.WorkerId;

    private bool IsCreateIdentityChoice(int employeeId) =>
        reverseResolutions.GetValueOrDefault(employeeId) == HostAllocationReverseResolution.CreateIdentityAndLink;

    /// <summary>
    /// Needs a date of birth and an email accepted by the first element of ValidateEmail's result.
    /// </summary>
    private bool CanCreateNewIdentity => identityDateOfBirth.HasValue && Talredex.Employee.ValidateEmail(identityEmail).Item1;

    private string HomeOrganisationLabel => string.IsNullOrWhiteSpace(homeOrganisationCode)
        ? "the Home database"
        : homeOrganisationCode;

    /// <summary>
    /// Creating an identity or a Home employee always needs a contractor. Linking by identity needs
    /// one when no Home employee was chosen. With no stored resolution, a gap with a Worker of kind
    /// HomeEmployeeRequired needs one unless a linkable, unlinked Home candidate exists. For
    /// example, WorkerId 7 with only worker-linked candidates returns true.
    /// </summary>
    private bool NeedsHomeContractorChoice(HostAllocationHomeGap gap)
    {
        var resolution = reverseResolutions.GetValueOrDefault(gap.HostEmployeeId);
        if (resolution == HostAllocationReverseResolution.CreateIdentityAndLink || resolution == HostAllocationReverseResolution.CreateHomeEmployeeForExistingWorker)
        {
            return true;
        }

        // && binds tighter than ?:, so this reads as (link-by-identity with no Home employee) ?
        // true : the known-worker rule.
        return resolution == HostAllocationReverseResolution.LinkByIdentity
            && !reverseHomeEmployeeChoices.GetValueOrDefault(gap.HostEmployeeId).HasValue
            ? true
            : gap.WorkerId is not null
                && gap.Kinds.Contains(HostAllocationHomeGapKind.HomeEmployeeRequired)
                && !HasLinkableHomeCandidateForKnownWorker(gap);
    }

    /// <summary>
    /// Looks for a candidate that has a Home employee not yet linked to any Worker and that is
    /// marked linkable.
    /// </summary>
    private static bool HasLinkableHomeCandidateForKnownWorker(HostAllocationHomeGap gap)
    {
        return gap.WorkerId is not null
            && gap.Candidates.Any(row => row.HomeEmployeeId is not null && row.WorkerId is null && row.CanLink);
    }

    private static string IdentitySource(HostAllocationIdentityCandidate candidate) => candidate.Source switch
    {
        HostAllocationIdentityCandidateSource.HomeAndWorker => $"Home employee #{candidate.HomeEmployeeId} · Worker {candidate.WorkerId}",
        HostAllocationIdentityCandidateSource.HomeEmployee => $"Home employee #{candidate.HomeEmployeeId} · not linked to a Worker",
        _ => $"Worker {candidate.WorkerId} · no matching Home employee for this Employer"
    };

    private static string WorkerLabel(long? workerId) => workerId is null ? "no Worker link" : $"Worker {workerId.Value}";

    /// <summary>
    /// Refuses gaps with a conflicting Worker link. Ambiguous matches are replaced only for
    /// create-and-link. The allocation date falls back from the source employment start to the
    /// first attributable work date to startDate, truncated to a date.
    /// </summary>
    private async Task ExecuteSelectedHomeAllocationAsync(HostAllocationHomeGap gap)
    {
        if (string.IsNullOrWhiteSpace(homeGapHost)) return;
        if (gap.Kinds.Contains(HostAllocationHomeGapKind.WorkerLinkConflict))
        {
            status = "The conflicting central Worker link requires deliberate resolution before Home allocation can continue.";
            return;
        }

        var resolution = reverseResolutions.GetValueOrDefault(gap.HostEmployeeId);
        var replaceAmbiguous = resolution == HostAllocationReverseResolution.CreateIdentityAndLink;
        var selection = new HostAllocationReverseSelection(
            gap.HostEmployeeId,
            reverseContractors.GetValueOrDefault(gap.HostEmployeeId),
            resolution,
            reverseWorkerChoices.GetValueOrDefault(gap.HostEmployeeId),
            reverseHomeEmployeeChoices.GetValueOrDefault(gap.HostEmployeeId),
            replaceAmbiguous,
            default);
        var defaultAllocationDate = gap.SourceEmploymentStartDate ?? gap.FirstAttributableWorkDate ?? startDate;
        var allocationDate = defaultAllocationDate.Date;
        isQueueing = true;
        var result = await Commander!.QueueReverseHostAllocationAsync(gap, selection, allocationDate);
        status = result.Message;
        if (result.Command is not null)
        {
            StartMonitoring(result.Command, result.Message);
        }

        isQueueing = false;
    }

    /// <summary>
    /// The label follows the stored resolution, with a generic label for any other value.
    /// </summary>
    private string SelectedHomeAllocationAction(HostAllocationHomeGap gap)
    {
        return reverseResolutions.GetValueOrDefault(gap.HostEmployeeId) switch
        {
            HostAllocationReverseResolution.CreateIdentityAndLink => "Create and link",
            HostAllocationReverseResolution.CreateHomeEmployeeForExistingWorker => "Create Home employee",
            HostAllocationReverseResolution.LinkByIdentity => "Link Worker",
            _ => "Complete Home allocation"
        };
    }

    /// <summary>
    /// Unparseable input clears the date, which also disables CanCreateNewIdentity.
    /// </summary>
    private void ChangeIdentityDob(ChangeEventArgs e)
        => identityDateOfBirth = DateTime.TryParse(e.Value?.ToString(), out var date) ? date.Date : null;

    /// <summary>
    /// Sends the gap's original identity values beside the edited ones; originals keep nulls while
    /// edited email and passport are empty strings. Unlike other commands, it awaits MonitorAsync
    /// directly, so it returns only once the correction finishes or is cancelled; isQueueing is
    /// cleared before that wait.
    /// </summary>
    private async Task QueueIdentityCorrectionAsync()
    {
        if (selectedGap is null)
        {
            return;
        }

        isQueueing = true;
        var command = new CorrectHostAllocationIdentityCommand(
            Guid.NewGuid(),
            selectedGap.HostOrganisationCode,
            selectedGap.HostEmployeeId,
            selectedGap.FirstName,
            selectedGap.LastName,
            selectedGap.KnownAs,
            selectedGap.DateOfBirth,
            selectedGap.Email,
            selectedGap.PassportNumber,
            identityFirstName,
            identityLastName,
            identityKnownAs,
            identityDateOfBirth,
            identityEmail,
            identityPassport
        );
        var result = await Commander!.QueueHostIdentityCorrectionAsync(command);
        status = result.Message;
        if (result.Command is not null)
        {
            pollingCancellation?.Cancel();
            pollingCancellation?.Dispose();
            pollingCancellation = new CancellationTokenSource();
            progressMessages.Clear();
            AddProgress(result.Message);
            isMonitoring = true;
            isQueueing = false;
            await MonitorAsync(result.Command, pollingCancellation.Token);
        }
        else
        {
            isQueueing = false;
        }
    }

    /// <summary>
    /// Toggles the code in or out of the sources, then clears the target if it became a source, so
    /// one host is never both. Any toggle invalidates the scan.
    /// </summary>
    private void ToggleSource(string code)
    {
        if (!sourceHosts.Remove(code))
        {
            sourceHosts.Add(code);
        }

        if (sourceHosts.Contains(targetHost))
        {
            targetHost = string.Empty;
        }

        ResetScan();
    }

    /// <summary>
    /// Changing the selection makes the current preview stale.
    /// </summary>
    private void Toggle(int id)
    {
        preview = null;
        if (!selectedIds.Remove(id))
        {
            selectedIds.Add(id);
        }
    }

    /// <summary>
    /// Adds every candidate not already on the target without removing earlier selections.
    /// </summary>
    private void SelectReady()
    {
        preview = null;
        foreach (var row in candidates.Where(row => !row.AlreadyOnTarget))
        {
            selectedIds.Add(row.HomeEmployeeId);
        }
    }

    private void ClearSelection()
    {
        selectedIds.Clear();
        preview = null;
    }

    /// <summary>
    /// Unlike ResetResults, also marks the cohort as never scanned.
    /// </summary>
    private void ResetScan()
    {
        hasScanned = false;
        ResetResults();
    }

    private void ResetResults()
    {
        candidates = [];
        selectedIds.Clear();
        preview = null;
        contractorChoices.Clear();
        resolutionChoices.Clear();
        status = string.Empty;
    }

    /// <summary>
    /// Invalid input is ignored and the previous date kept; a valid date changes the cohort, so the
    /// scan is reset.
    /// </summary>
    private void ChangeFrom(ChangeEventArgs e)
    {
        if (DateTime.TryParse(e.Value?.ToString(), out var date))
        {
            fromDate = date.Date;
            ResetScan();
        }
    }

    /// <summary>
    /// The start date affects only the preview, so the scan and selections stay.
    /// </summary>
    private void ChangeStart(ChangeEventArgs e)
    {
        if (DateTime.TryParse(e.Value?.ToString(), out var date))
        {
            startDate = date.Date;
            preview = null;
        }
    }

    private void ChangeTarget(ChangeEventArgs e)
    {
        targetHost = e.Value?.ToString() ?? string.Empty;
        ResetScan();
    }

    private void SetContractor(int id, ChangeEventArgs e)
        => contractorChoices[id] = int.TryParse(e.Value?.ToString(), out var value) ? value : null;

    /// <summary>
    /// Unparseable input stores the enum default.
    /// </summary>
    private void SetResolution(int id, ChangeEventArgs e)
        => resolutionChoices[id] = Enum.TryParse<HostAllocationResolution>(e.Value?.ToString(), out var value) ? value : default;

    /// <summary>
    /// A user choice overrides the contractor suggested on the preview item.
    /// </summary>
    private int? SelectedContractor(HostAllocationPreviewItem item)
        => contractorChoices.GetValueOrDefault(item.HomeEmployeeId) ?? item.HostContractorId;

    private HostAllocationResolution SelectedResolution(HostAllocationPreviewItem item)
        => resolutionChoices.GetValueOrDefault(item.HomeEmployeeId);

    private static bool ActionNeedsChoice(WorkerIntakeNextActionCode action) => action is
        WorkerIntakeNextActionCode.BeginEmploymentUnderSelectedContractor or
        WorkerIntakeNextActionCode.LinkToSelectedEmployeeAndBeginEmployment or
        WorkerIntakeNextActionCode.AddAsNewHostEmployee;

    /// <summary>
    /// Accepts a boxed true or a string parsing as true, which bool.TryParse matches ignoring case.
    /// </summary>
    private static bool Bool(ChangeEventArgs e)
        => e.Value is true || bool.TryParse(e.Value?.ToString(), out var value) && value;

    /// <summary>
    /// Returns the Monday on or before the date: Sunday gives (0+6)%7=6 days back, Wednesday gives
    /// (3+6)%7=2.
    /// </summary>
    private static DateTime BeginningOfWeek(DateTime date)
        => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));

    /// <summary>
    /// Invariant culture keeps the yyyy-MM-dd form regardless of the user's locale.
    /// </summary>
    private static string Iso(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Uses the current culture for month names; null shows a dash.
    /// </summary>
    private static string Date(DateTime? date) => date?.ToString("d MMM yyyy") ?? "—";

    private static string Value(string? value) => string.IsNullOrWhiteSpace(value) ? "—" : value;

    /// <summary>
    /// Skips blank lines and an immediate repeat of the last line; the 16th line drops the oldest,
    /// keeping 15.
    /// </summary>
    private void AddProgress(string message)
    {
        if (string.IsNullOrWhiteSpace(message) || progressMessages.LastOrDefault() == message)
        {
            return;
        }

        progressMessages.Add(message);
        if (progressMessages.Count > 15)
        {
            progressMessages.RemoveAt(0);
        }
    }

    /// <summary>
    /// Setting disposed stops MonitorAsync from rendering; cancelling ends its polling loop.
    /// </summary>
    public void Dispose()
    {
        disposed = true;
        pollingCancellation?.Cancel();
        pollingCancellation?.Dispose();
    }

    /// <summary>
    /// Allocate is the default value, so the page starts in it unless OnInitializedAsync switches
    /// to HomeGaps.
    /// </summary>
    private enum HostAllocationMode
    {
        Allocate,
        HomeGaps
    }
}
