using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Services;

namespace NorraRel.Farm.Pages;

/// <summary>
/// The Overview tab of the FMS dashboard: today's sessions, workers, kilos and sync state of the
/// selected farm, its alerts, links to the Activity and AWOL tabs, and the footer tiles of the
/// page the host names.
/// </summary>
public partial class HomeOverview : ComponentBase, IDisposable
{
    [Parameter] public bool Embedded { get; set; }
    [Parameter] public EventCallback OnOpenActivity { get; set; }
    [Parameter] public EventCallback OnOpenAwol { get; set; }
    [Parameter] public string? FooterTilePageId { get; set; }

    [Inject] private IFarmOperationsDashboardQuery DashboardQuery { get; set; } = default!;
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    private FarmOperationsDashboardSnapshot? snapshot;
    private string? status;
    private readonly CancellationTokenSource disposed = new();
    private bool reloadPending;

    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleOrganisationChanged;
        await WorkspaceSession.EnsureStartedAsync();
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        var organisation = OrganisationSelection.Current;
        if (organisation is null)
        {
            snapshot = null;
            status = "Choose a Farm organisation to see today's operations.";
            return;
        }

        try
        {
            snapshot = await DashboardQuery.GetTodayAsync(organisation);
            status = null;
            // While the host is still assembling the snapshot, load again after the delay it
            // suggests (as the Production page polls), one pending reload at a time.
            if (snapshot.RefreshInProgress && !reloadPending)
            {
                reloadPending = true;
                _ = ReloadAfterAsync(snapshot.SuggestedRetryDelay ?? TimeSpan.FromSeconds(3));
            }
        }
        catch (Exception ex)
        {
            snapshot = null;
            status = "Today's farm operations could not be loaded: " + ex.Message;
        }
    }

    private void HandleOrganisationChanged() => _ = InvokeAsync(async () =>
    {
        await LoadAsync();
        StateHasChanged();
    });

    private async Task ReloadAfterAsync(TimeSpan delay)
    {
        try
        {
            await Task.Delay(delay, disposed.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }
        await InvokeAsync(async () =>
        {
            reloadPending = false;
            await LoadAsync();
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleOrganisationChanged;
        disposed.Cancel();
    }
}
