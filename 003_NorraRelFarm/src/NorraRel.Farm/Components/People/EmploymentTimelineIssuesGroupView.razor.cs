using System.Globalization;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

/// <summary>
/// Check and repair of employment timelines: count the issues of each organisation in scope,
/// list one organisation's workers with missing, overlapping or invalid employment periods, and
/// queue repairs of the selected rows.
/// </summary>
public partial class EmploymentTimelineIssuesGroupView : ComponentBase
{
    [Inject] private IEmploymentAlignmentSource Source { get; set; } = default!;
    [Inject] private IEmploymentAlignmentRepairer Repairer { get; set; } = default!;

    private DateOnly from = DateOnly.FromDateTime(DateTime.Today.AddDays(-27));
    private DateOnly to = DateOnly.FromDateTime(DateTime.Today);
    private IReadOnlyList<EmploymentAlignmentScopeOption> scopes = [];
    private readonly Dictionary<string, EmploymentAlignmentScopeCount> counts = new(StringComparer.OrdinalIgnoreCase);
    private IReadOnlyList<EmploymentTimelineIssueRow> rows = [];
    private readonly HashSet<EmploymentTimelineIssueRow> selected = [];
    private string? selectedScope;
    private string? status;
    private bool isBusy;

    protected override async Task OnInitializedAsync()
    {
        await RunAsync(async () =>
        {
            var payload = await Source.ListScopesAsync(from, to);
            scopes = payload.Scopes;
            status = payload.StatusMessage;
        });
    }

    private async Task ScanCountsAsync()
    {
        await RunAsync(async () =>
        {
            var payload = await Source.ScanScopeCountsAsync(from, to);
            counts.Clear();
            foreach (var count in payload.Counts)
            {
                counts[count.OrganisationCode] = count;
            }

            status = payload.StatusMessage;
        });
    }

    private async Task ScanScopeAsync(string organisationCode)
    {
        selectedScope = organisationCode;
        await RunAsync(async () =>
        {
            var payload = await Source.ScanScopeAsync(organisationCode, from, to);
            rows = payload.Rows;
            selected.Clear();
            status = payload.StatusMessage ?? $"{rows.Count} employees with employment issues.";
        });
    }

    private void Toggle(EmploymentTimelineIssueRow row)
    {
        if (!selected.Remove(row))
        {
            selected.Add(row);
        }
    }

    private async Task RepairAsync()
    {
        await RunAsync(async () =>
        {
            var result = await Repairer.RepairAsync(selected.ToArray());
            status = result.Message ?? $"{result.EmployeesQueued} employees queued for repair.";
            if (result.Success && selectedScope is not null)
            {
                var payload = await Source.ScanScopeAsync(selectedScope, from, to);
                rows = payload.Rows;
                selected.Clear();
            }
        });
    }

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

    private static string Iso(DateOnly value) => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    private static DateOnly? ParseDate(ChangeEventArgs args) =>
        DateOnly.TryParseExact(args.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : null;
}
