using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NorraRel.Farm.Contracts;
using NorraRel.Services;
using Yummy.Dashboard;

namespace NorraRel.Farm.Pages;

/// <summary>
/// The AWOL tab of the FMS dashboard: the day's absent seasonal workers by contractor, muting of a
/// contractor or worker, unmuting, and a CSV of the rows.
/// </summary>
public partial class AwolDrillIn : ComponentBase, IDisposable
{
    [Parameter] public bool Embedded { get; set; }

    [Inject] private IFarmAwolDashboardQuery AwolQuery { get; set; } = default!;
    [Inject] private IAwolSuppressionManagementService Suppressions { get; set; } = default!;
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;

    private DateOnly workDate = DateOnly.FromDateTime(DateTime.Today);
    private AwolDashboardSummaryPayload? summary;
    private AwolSuppressionPreferences preferences = AwolSuppressionPreferences.Empty;
    private string? status;
    private bool isLoading;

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
            summary = null;
            status = "Choose a Farm organisation to see AWOL workers.";
            return;
        }

        isLoading = true;
        try
        {
            summary = await AwolQuery.GetSummaryAsync(organisation, workDate);
            preferences = await Suppressions.GetPreferencesAsync(organisation);
            status = null;
        }
        catch (Exception ex)
        {
            status = "AWOL workers could not be loaded: " + ex.Message;
        }
        finally
        {
            isLoading = false;
        }
    }

    private async Task ChangeDateAsync(ChangeEventArgs args)
    {
        if (DateOnly.TryParseExact(args.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
        {
            workDate = value;
            await LoadAsync();
        }
    }

    /// <summary>A worker mute names the employee; a contractor mute leaves it out.</summary>
    private async Task MuteAsync(int contractorId, int? employeeId)
    {
        var organisation = OrganisationSelection.Current;
        if (organisation is null)
        {
            return;
        }

        var scope = employeeId is null ? AwolSuppressionRuleScope.Contractor : AwolSuppressionRuleScope.Employee;
        var result = await Suppressions.CreateRuleAsync(organisation, new AwolCreateSuppressionRuleRequest(scope, contractorId, employeeId, null, workDate));
        status = result.Message;
        if (result.Success)
        {
            await LoadAsync();
            status = result.Message;
        }
    }

    private async Task UnmuteAsync(Guid ruleId)
    {
        var organisation = OrganisationSelection.Current;
        if (organisation is null)
        {
            return;
        }

        var result = await Suppressions.UnmuteRuleAsync(organisation, ruleId);
        status = result.Message;
        if (result.Success)
        {
            await LoadAsync();
            status = result.Message;
        }
    }

    private async Task ExportAsync()
    {
        if (summary is null)
        {
            return;
        }

        var csv = new StringBuilder("Contractor,Worker,Code,Missed,Seen,LastSeen\r\n");
        foreach (var row in summary.Rows)
        {
            csv.Append(Csv(row.ContractorName)).Append(',')
                .Append(Csv(row.WorkerName)).Append(',')
                .Append(Csv(row.WorkerCode)).Append(',')
                .Append(row.MissedOnDaysInWindow.ToString(CultureInfo.InvariantCulture)).Append(',')
                .Append(row.SeenOnDaysInWindow.ToString(CultureInfo.InvariantCulture)).Append(',')
                .Append(row.LastSeenDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append("\r\n");
        }

        var code = OrganisationSelection.Current?.Code ?? "farm";
        await JS.InvokeVoidAsync("NorraRelFarmAwol.downloadText", $"awol-{code}-{workDate:yyyy-MM-dd}.csv", csv.ToString(), "text/csv;charset=utf-8");
    }

    private static string Csv(string? value)
    {
        var text = value ?? string.Empty;
        return text.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
    }

    private void HandleOrganisationChanged() => _ = InvokeAsync(async () =>
    {
        await LoadAsync();
        StateHasChanged();
    });

    public void Dispose() => OrganisationSelection.Changed -= HandleOrganisationChanged;
}
