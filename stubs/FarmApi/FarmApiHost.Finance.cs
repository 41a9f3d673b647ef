// Stands in for the farm REST API's paths that 004's Financial screen reads through 001's queries (besides the
// payroll costs and pay run flags of FarmApiHost.Payroll.cs): a season's cultivar income, its daily picking stats,
// the punnet sales of a period and a season's field production by day. A season is the year
// starting in the farm's seasonStartMonth. Each answers from seed/finance.json, the daily picking stats and the
// field production days of seed/harvest.json, filtered by the request and the farm.
using System.Text.Json.Nodes;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapFinanceRoutes(WebApplication app, FarmApiState state)
    {
        // The season's rows are those whose seasonDay is in it; the stand-in keeps no cache, so a refresh reads the same seed.
        app.MapGet("/finance/cultivarincome/{year:int}/{refresh:bool}", (HttpContext context, int year, bool refresh) =>
        {
            var season = SeasonOf(state, FarmOf(context), year);
            return Results.Json(Rows(state, context, "cultivarIncome").Where(c => (DateTime)c["seasonDay"]! >= season.Start && (DateTime)c["seasonDay"]! <= season.End)
                .Select(c => { var row = c.DeepClone(); row["season"] = year; return row; }).ToArray());
        });

        foreach (var path in new[] { "/pickstats/dailystatsseason/{year:int}", "/pickstats/dailystatsseason/{year:int}/refresh" })
            app.MapGet(path, (HttpContext context, int year) =>
            {
                var season = SeasonOf(state, FarmOf(context), year);
                return Results.Json(Rows(state, context, "dailyPickingStats").Where(d => (DateTime)d["workDate"]! >= season.Start && (DateTime)d["workDate"]! <= season.End).ToArray());
            });

        app.MapGet("/sales/reporting/punnets/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(Rows(state, context, "punnetSales").Where(s => (DateTime)s["saleDate"]! >= start && (DateTime)s["saleDate"]! <= end).ToArray()));

        app.MapGet("/production/{year:int}", (HttpContext context, int year) =>
            Results.Json(SeasonRows(state, FarmOf(context), year, "fieldProductionDays", FieldDay)));
    }
}
