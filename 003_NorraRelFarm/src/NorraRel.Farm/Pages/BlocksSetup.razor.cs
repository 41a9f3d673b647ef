/*
 * Backs the blocks setup page with shared state that each step fills and clears. LoadAsync reads
 * the index of period groups for the selected organisation. SelectGroupAsync loads one group with
 * its history, suggests the next date range and previews plan candidates. PlanAsync sends the
 * selectable candidates to the planner. Boundary moves are previewed first and only a previewed
 * request is applied. Organisation changes and refresh requests drop the query cache and reload,
 * and Dispose detaches both handlers.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;

namespace NorraRel.Farm.Pages;

/// <summary>
/// The blocks setup screen: period groups of the selected farm, a plan of the next period copied
/// from the selected group, and moving the boundary between two periods of one block.
/// </summary>
public partial class BlocksSetup
{
    [Inject] private IBlocksSetupPageQuery PageQuery { get; set; } = default!;
    [Inject] private IBlocksSetupPeriodPlanner PeriodPlanner { get; set; } = default!;
    [Inject] private IBlocksSetupBoundaryAdjuster BoundaryAdjuster { get; set; } = default!;
    [Inject] private IBlocksSetupPageRefresh PageRefresh { get; set; } = default!;
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    /// <summary>
    /// Stays null only until the first load, after which LoadAsync always sets a snapshot, using an
    /// Empty one with a message when there is no organisation or the query returns null.
    /// </summary>
    private BlocksSetupIndexSnapshot? index;
    private BlocksSetupGroupSnapshot? selectedGroup;
    /// <summary>
    /// Rebuilt by RefreshCandidates from selectedGroup and the target dates, and emptied whenever
    /// the group changes or the page reloads.
    /// </summary>
    private IReadOnlyList<BlocksSetupPlanCandidate> candidates = [];
    private DateOnly targetEffective;
    private DateOnly? targetExpiry;
    /// <summary>
    /// When null, PreviewBoundaryAsync proposes the current period's own effective date, so the
    /// request's old and new dates are equal.
    /// </summary>
    private DateOnly? proposedBoundary;
    private BlocksSetupBoundaryPreview? boundaryPreview;
    private string? status;
    private bool isBusy;

    /// <summary>
    /// The local calendar date, passed to the queries as the as-at date.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    protected override async Task OnInitializedAsync()
    {
        // Both handlers are attached before the first await, so a change during startup still
        // triggers a reload.
        OrganisationSelection.Changed += HandleChanged;
        PageRefresh.RefreshRequested += HandleChanged;
        await WorkspaceSession.EnsureStartedAsync();
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Reset so that no group, candidates or preview from the previous index outlive a reload.
        selectedGroup = null;
        candidates = [];
        boundaryPreview = null;
        var organisation = OrganisationSelection.Current;
        index = organisation is null
            ? BlocksSetupIndexSnapshot.Empty("Choose a Farm organisation to load Blocks.")
            : await PageQuery.GetIndexAsync(organisation, Today) ?? BlocksSetupIndexSnapshot.Empty("No blocks were loaded.");
    }

    private async Task SelectGroupAsync(string groupKey)
    {
        var organisation = OrganisationSelection.Current;
        if (organisation is null)
        {
            return;
        }

        // A preview belongs to the periods of the previously shown group.
        boundaryPreview = null;
        selectedGroup = await PageQuery.GetGroupAsync(organisation, groupKey, Today, includeHistory: true);
        if (selectedGroup is null)
        {
            candidates = [];
            status = "That block group is no longer available.";
            return;
        }

        (targetEffective, targetExpiry) = BlocksSetupPeriodPlanning.SuggestNextRange(selectedGroup.Group);
        RefreshCandidates();
    }

    private void RefreshCandidates()
    {
        if (selectedGroup is null)
        {
            return;
        }

        // Uses the index's locations, or none if the index is null, together with the selected
        // group's blocks and issues.
        var snapshot = new BlocksSetupSnapshot(DateTimeOffset.Now, index?.Locations ?? [], selectedGroup.Blocks, selectedGroup.Issues);
        candidates = BlocksSetupPeriodPlanning.Preview(snapshot, selectedGroup.Group, targetEffective, targetExpiry);
    }

    /// <summary>
    /// Sends every Ready candidate to the planner, each carrying its source period's values.
    /// </summary>
    private async Task PlanAsync()
    {
        if (selectedGroup is null)
        {
            return;
        }

        // Recomputes the candidates so the plan matches the current target dates rather than an
        // earlier preview.
        RefreshCandidates();
        // Each item pairs the block's field number, name (empty when null) and location with the
        // source period's cultivar, plant count, planting date, grower and area.
        var items = candidates
            .Where(candidate => candidate.CanSelect)
            .Select(candidate => new BlocksSetupPlanItem(
                candidate.Source.BlockId,
                candidate.Block.FieldNumber,
                new BlocksSetupPlannedValues(
                    candidate.Block.Name ?? string.Empty,
                    candidate.Block.LocationId,
                    candidate.Source.CultivarId,
                    candidate.Source.PlantCount,
                    candidate.Source.PlantedAt,
                    candidate.Source.GrowerId,
                    candidate.Source.AreaHa)))
            .ToArray();
        await RunAsync(async () =>
        {
            var result = await PeriodPlanner.ApplyAsync(new BlocksSetupPlanRequest(
                selectedGroup.Group.EffectiveDate,
                selectedGroup.Group.ExpiryDate,
                targetEffective,
                targetExpiry,
                items));
            status = result.Message;
            // After a failure the selection and candidates stay, so the user can change the dates
            // and try again; after success the reload clears them.
            if (result.Success)
            {
                PageQuery.Invalidate();
                await LoadAsync();
            }
        });
    }

    private async Task PreviewBoundaryAsync(BlocksSetupPeriod previous, BlocksSetupPeriod current)
    {
        var request = new BlocksSetupBoundaryRequest(previous.BlockId, current.BlockId, current.EffectiveDate, proposedBoundary ?? current.EffectiveDate);
        await RunAsync(async () =>
        {
            boundaryPreview = await BoundaryAdjuster.PreviewAsync(request);
            // A null preview means the adjuster rejected the proposed date; otherwise any earlier
            // message is cleared.
            status = boundaryPreview is null ? "The boundary cannot be moved there." : null;
        });
    }

    private async Task ApplyBoundaryAsync()
    {
        // Applies only a preview the adjuster marked applicable, and sends that preview's own
        // request.
        if (boundaryPreview is not { CanApply: true } preview)
        {
            return;
        }

        await RunAsync(async () =>
        {
            // The page reloads whatever the result, and the result's message is shown either way.
            var result = await BoundaryAdjuster.ApplyAsync(preview.Request);
            status = result.Message;
            boundaryPreview = null;
            PageQuery.Invalidate();
            await LoadAsync();
        });
    }

    /// <summary>
    /// Any exception ends up as the status text, and isBusy is cleared in every case.
    /// </summary>
    private async Task RunAsync(Func<Task> action)
    {
        isBusy = true;
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            status = ex.Message;
        }
        finally
        {
            isBusy = false;
        }
    }

    /// <summary>
    /// The events can fire outside the renderer's context, so the reload is marshalled through
    /// InvokeAsync and the task is discarded because the handler returns void.
    /// </summary>
    private void HandleChanged() => _ = InvokeAsync(async () =>
    {
        PageQuery.Invalidate();
        await LoadAsync();
        StateHasChanged();
    });

    private static string Iso(DateOnly value) => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns null for a blank value or for any text not in the exact four-digit year, two-digit
    /// month and two-digit day form that Iso writes.
    /// </summary>
    private static DateOnly? ParseDate(ChangeEventArgs args) =>
        DateOnly.TryParseExact(args.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : null;

    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleChanged;
        PageRefresh.RefreshRequested -= HandleChanged;
    }
}
