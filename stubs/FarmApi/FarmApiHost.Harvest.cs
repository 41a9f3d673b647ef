// Stands in for the farm REST API's harvest and production paths that 001's queries read for
// 004's Harvest, Setup>Fields, Barcodes and Production pages and the Home dashboard: a season's
// fields, its block-unit production days, the harvest season windows (field and block-unit) and
// their bands, and the punnet packing season window. A season (YummyYear) starts on the first of
// the farm's seeded start month; its window is split on the day asked into the history up to a
// week ago (ColdHistory), the week to yesterday (WarmRecent) and today (HotToday). Each answers
// from seed/harvest.json and the punnet packing sessions of seed/performance.json, for the farm
// the path names, in the plain JSON its 001 query reads.
using System.Text.Json.Nodes;
using Yummy.Agronomy;
using Talredex.ReadModels;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapHarvestRoutes(WebApplication app, FarmApiState state)
    {
        // The fields of the seasons that start within the period.
        app.MapGet("/field/season/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(state.Seed("fields").Where(f => Same(f!["orgCode"], FarmOf(context))
                && SeasonOf(state, FarmOf(context), (int)f["fieldYear"]!).Start is var seasonStart && seasonStart >= start.Date && seasonStart <= end.Date).ToArray()));

        app.MapGet("/production/blockunit/{year:int}", (HttpContext context, int year) =>
            Results.Json(SeasonRows(state, FarmOf(context), year, "blockUnitProductionDays", BlockUnitDay)));

        app.MapGet("/production/harvest/window/{year:int}", (HttpContext context, int year) =>
            Results.Json(SeasonWindow(state, FarmOf(context), year, SeasonRows(state, FarmOf(context), year, "fieldProductionDays", FieldDay), "metadata")));

        app.MapGet("/production/harvest/blockunit/window/{year:int}", (HttpContext context, int year) =>
            Results.Json(SeasonWindow(state, FarmOf(context), year, SeasonRows(state, FarmOf(context), year, "blockUnitProductionDays", BlockUnitDay), "metadata")));

        // One band of a window; the stand-in keeps no cache, so a refresh reads the same rows.
        app.MapGet("/production/harvest/window/{year:int}/band/{kind}", (HttpContext context, int year, SeasonWindowBandKind kind) =>
            Results.Json(SeasonWindow(state, FarmOf(context), year, SeasonRows(state, FarmOf(context), year, "fieldProductionDays", FieldDay), "metadata")[kind switch
            {
                SeasonWindowBandKind.ColdHistory => "coldHistory", SeasonWindowBandKind.WarmRecent => "warmRecent", _ => "hotToday"
            }]));

        app.MapGet("/production/harvest/blockunit/window/{year:int}/band/{kind}", (HttpContext context, int year, SeasonWindowBandKind kind) =>
            Results.Json(SeasonWindow(state, FarmOf(context), year, SeasonRows(state, FarmOf(context), year, "blockUnitProductionDays", BlockUnitDay), "metadata")[kind switch
            {
                SeasonWindowBandKind.ColdHistory => "coldHistory", SeasonWindowBandKind.WarmRecent => "warmRecent", _ => "hotToday"
            }]));

        // Each packer's punnet packing days of the season.
        app.MapGet("/punnetissue/performance/season/window/{year:int}", (HttpContext context, int year) =>
        {
            var season = SeasonOf(state, FarmOf(context), year);
            var rows = PunnetPackingDays(state, FarmOf(context))
                .Where(d => (DateTime)d["workDate"]! >= season.Start && (DateTime)d["workDate"]! <= season.End)
                .Select(d => { d["day"] = ((DateTime)d["workDate"]! - season.Start).Days; return (JsonNode)d; }).ToArray();
            return Results.Json(SeasonWindow(state, FarmOf(context), year, rows, "freshness"));
        });
    }

    /// <summary>The first and last day of the farm's season of a year.</summary>
    static (DateTime Start, DateTime End) SeasonOf(FarmApiState state, string orgCode, int year)
    {
        var start = new DateTime(year, (int)OrganisationOf(state, orgCode)!["seasonStartMonth"]!, 1);
        return (start, start.AddYears(1).AddDays(-1));
    }

    /// <summary>The farm's seeded production rows of the season, each as the day row the caller reads.</summary>
    static JsonNode[] SeasonRows(FarmApiState state, string orgCode, int year, string seedName, Func<JsonNode, int, JsonNode> row)
    {
        var season = SeasonOf(state, orgCode, year);
        return state.Seed(seedName).Where(r => Same(r!["orgCode"], orgCode) && (DateTime)r["workDate"]! >= season.Start && (DateTime)r["workDate"]! <= season.End)
            .Select(r => row(r!, ((DateTime)r!["workDate"]! - season.Start).Days)).ToArray();
    }

    static JsonNode FieldDay(JsonNode seeded, int day) =>
        new JsonObject { ["day"] = day, ["fieldNumber"] = seeded["fieldNumber"]!.DeepClone(), ["weight"] = seeded["weight"]!.DeepClone(), ["rubbishWeight"] = seeded["rubbishWeight"]!.DeepClone() };

    static JsonNode BlockUnitDay(JsonNode seeded, int day)
    {
        var row = seeded.DeepClone().AsObject();
        row["day"] = day;
        return row;
    }

    /// <summary>
    /// A season window of the rows (each with its season "day"): the bands of the day asked,
    /// each with its rows, a band wholly outside the season left empty (its start after its end),
    /// and the read's metadata or freshness (named by statusName) as of now.
    /// </summary>
    static JsonObject SeasonWindow(FarmApiState state, string orgCode, int year, JsonNode[] rows, string statusName)
    {
        var season = SeasonOf(state, orgCode, year);
        var today = DateTime.Today;
        var now = DateTimeOffset.Now;
        JsonObject Band(SeasonWindowBandKind kind, DateTime start, DateTime end)
        {
            (start, end) = (start < season.Start ? season.Start : start, end > season.End ? season.End : end);
            if (start > end) (start, end) = (DateTime.MaxValue, DateTime.MinValue);
            return new JsonObject
            {
                ["kind"] = (int)kind, ["startDate"] = start, ["endDate"] = end, ["loadedAt"] = now,
                ["rows"] = new JsonArray(rows.Where(r => season.Start.AddDays((int)r["day"]!) is var date && date >= start && date <= end).Select(r => r.DeepClone()).ToArray())
            };
        }
        var cold = Band(SeasonWindowBandKind.ColdHistory, season.Start, today.AddDays(-8));
        var warm = Band(SeasonWindowBandKind.WarmRecent, today.AddDays(-7), today.AddDays(-1));
        var hot = Band(SeasonWindowBandKind.HotToday, today, today);
        return new JsonObject
        {
            ["seasonStartDate"] = season.Start, ["seasonEndDate"] = season.End, ["assembledAt"] = now, ["coldHistory"] = cold, ["warmRecent"] = warm, ["hotToday"] = hot,
            ["warnings"] = new JsonArray(),
            [statusName] = statusName == "metadata"
                ? new JsonObject
                {
                    ["status"] = (int)HarvestSeasonWindowReadStatus.Fresh, ["generatedAt"] = now, ["coldCompleteThroughDate"] = Ended(cold), ["warmWindowStartDate"] = Started(warm),
                    ["warmWindowEndDate"] = Ended(warm), ["hotDate"] = Started(hot), ["refreshInProgress"] = false, ["statusMessage"] = ""
                }
                : new JsonObject { ["deliveryMode"] = (int)ReadModelDeliveryMode.Live, ["state"] = (int)ReadModelFreshnessState.Fresh, ["dataAsOf"] = now, ["refreshInProgress"] = false }
        };
    }

    static DateTime? Started(JsonObject band) => (DateTime)band["startDate"]! is var start && start == DateTime.MaxValue ? null : start;

    static DateTime? Ended(JsonObject band) => (DateTime)band["endDate"]! is var end && end == DateTime.MinValue ? null : end;
}
