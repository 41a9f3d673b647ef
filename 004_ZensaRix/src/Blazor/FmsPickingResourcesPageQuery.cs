/*
 * Builds the resources tab as three tables of strings: pay-bys, daily pick rates from the current
 * season's start to today, and today's weigh-ins. The season comes from today's date and the
 * organisation's season start month. The three reads are awaited one after another with no
 * try/catch, so a failing read reaches the caller.
 */
using System.Globalization;
using NorraRel.Farm.Contracts;
using Talredex.Central;
using Yummy.Client.Picking;
using Yummy.Types;

namespace ZensaRix.Blazor;

/// <summary>
/// The Picking resources tab, read through the loaded farm's picking web query: the pay-bys, the
/// daily pick rates of the season so far, and today's weigh-ins.
/// </summary>
public sealed class FmsPickingResourcesPageQuery(FmsBlazorHostState hostState) : IPickingResourcesPageQuery
{
    public async Task<PickingResourcesPageSnapshot> GetAsync(OrgSumm organisation, CancellationToken cancellationToken = default)
    {
        var runtime = hostState.Runtime;
        // Both are needed: the API client for the web query and the farm app for the
        // organisation's season start month.
        if (runtime.ApiClient is null || runtime.FarmApp is null) return PickingResourcesPageSnapshot.Empty("No farm is open.");
        var query = new PickingWebQuery(runtime.ApiClient);
        var today = DateTime.Today;
        var season = YummySeason.FromDate(today, runtime.FarmApp.Org.SeasonStartMonth);

        var payBys = await query.GetPayBysAsync();
        var rates = await query.GetPickRatesForPeriodAsync(season.StartDate, today);
        var weighIns = await query.GetWeighInStatsAsync(today);

        // Each table's column headers must stay in the same order as the values passed to Row for
        // that table.
        return new PickingResourcesPageSnapshot(DateTimeOffset.Now,
        [
            new PickingResourceList("pay-bys", "Pay bys", ["Id", "Description", "Activity Id", "Activity"],
                [.. payBys.Select(p => Row(p.Id, p.Description, p.ActivityId, p.Activity))]),
            new PickingResourceList("pick-rates", "Pick rates this season", ["Date", "Division", "Location Id", "Kgs Picked", "Hours Worked", "Kgs/Hour"],
                [.. rates.OrderBy(r => r.Date).Select(r => Row(r.Date.ToString("yyyy-MM-dd"), r.DivisionCode, r.LocationId, r.KgsPicked, r.HoursWorked, Math.Round(r.KgsPerHour, 2)))]),
            new PickingResourceList("weigh-ins", "Weigh-ins today", ["Employee Id", "Weighed At", "Unit", "Gross Kgs", "Net Kgs", "Containers", "Net Kgs/Container", "Station", "Field"],
                [.. weighIns.OrderBy(w => w.WeighedAt).Select(w => Row(w.EmployeeId, w.WeighedAt.ToString("HH:mm"), w.UnitName, w.GrossWeight, w.NetWeight, w.ContainerCount, Math.Round(w.TrayNetWeightAvg, 2), w.StationName, w.FieldNumber))])
        ]);
    }

    /// <summary>
    /// Invariant culture keeps numbers and dates formatted the same whatever the user's locale, so
    /// 12.5m becomes "12.5"; a null value becomes an empty string.
    /// </summary>
    private static IReadOnlyList<string> Row(params object?[] values) =>
        [.. values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture) ?? string.Empty)];
}
