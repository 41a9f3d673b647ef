// Stands in for the farm REST API's paths that 001's queries read for 004's screens: the live wage
// costs by pay period or by day, the performance sessions of each kind of work with their workers
// and rates and the light sessions of a period, the recorded-work labour report downloads (CSV),
// and the latest app release the update check may take. Each
// answers from farmapi-seed.json, filtered by the request, in the shape its 001 query reads.
using System.Text;
using System.Text.Json.Nodes;
using Talredex;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapQueryRoutes(WebApplication app, FarmApiState state)
    {
        // The costs of the pay periods or days ("periods" or "daily") that overlap the range.
        app.MapGet("/payrollcost/live/{kind}/{start:datetime}/{end:datetime}", (HttpContext context, string kind, DateTime start, DateTime end) =>
            state.SeedObject("livePayrollCosts")[kind] is JsonArray costs
                ? Results.Json(costs.Where(c => Same(c!["orgCode"], FarmOf(context)) && (DateTime)c["firstDay"]! <= end && (DateTime)c["lastDay"]! >= start).ToArray())
                : Results.NotFound());

        // The sessions of a kind of work ("pick", "packpunnet", "packtray", "piece", "hourly") on
        // a work date, plain JSON; a session's workers and rates, named by its WorkSessionVars,
        // as JSON ResultMessages.
        app.MapGet("/performance/{kind}/sessions/{workDate:datetime}", (HttpContext context, string kind, DateTime workDate) =>
            Results.Json(SessionsOn(state, context, kind, workDate).Select(s => s["session"]).ToArray()));

        app.MapPost("/performance/{kind}/session/workers", async (HttpContext context, string kind, bool? trimEvents) =>
        {
            if (SessionOf(state, context, kind, await Body(context.Request)) is not JsonNode seeded) return Fail("not found");
            var workers = seeded["workers"]!.DeepClone().AsArray();
            if (trimEvents == true)
                foreach (var worker in workers) worker!["events"] = new JsonArray();
            return Result(workers);
        });

        app.MapPost("/performance/{kind}/session/rates", async (HttpContext context, string kind) =>
            SessionOf(state, context, kind, await Body(context.Request)) is JsonNode seeded ? Result(seeded["rates"]) : Fail("not found"));

        // Every kind's sessions of the period, read as light sessions.
        app.MapGet("/performance/sessions/light/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(state.Seed("performanceSessions").Where(s => FarmSession(s!, context)).Select(s => s!["session"]!)
                .Where(s => (DateTime)s["workDate"]! >= start && (DateTime)s["workDate"]! <= end).ToArray()));

        // A recorded-work report of the host organisation: the seeded rows (WorkDate, ContractorId
        // first) of the period and contractors asked for, under the artifact's header, version and
        // file name.
        app.MapGet("/work/reports/{org}/recorded/{artifactId:int}/{start:datetime}/{end:datetime}", (HttpContext context, string org, int artifactId, DateTime start, DateTime end, string host, string? contractorIds) =>
        {
            if (state.SeedObject("recordedWorkReports")[host]?[artifactId.ToString()] is not JsonObject report) return Results.NotFound();
            var contractors = (contractorIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet();
            var rows = report["rows"]!.AsArray().Select(r => (string)r!).Where(r =>
            {
                var cells = r.Split(',');
                return DateTime.Parse(cells[0]) >= start && DateTime.Parse(cells[0]) <= end && contractors.Contains(int.Parse(cells[1]));
            }).ToArray();
            context.Response.Headers["X-Artifact-Version"] = (string)report["version"]!;
            context.Response.Headers["X-Row-Count"] = rows.Length.ToString();
            var csv = Encoding.UTF8.GetBytes(string.Join("\n", rows.Prepend((string)report["header"]!)) + "\n");
            return Results.File(csv, "text/csv; charset=utf-8", $"{report["slug"]}-{start:yyyy-MM-dd}.csv");
        });

        // The newest release of the app on the channel that is newer than the caller's version and
        // meant for every organisation or for the caller's.
        app.MapGet("/agrapi/central/app-releases/latest", (string appCode, string? channel, string currentVersion, string? organisationCode) =>
        {
            var current = SemVersion.Parse(currentVersion);
            return Found(state.Seed("appReleases")
                .Where(r => Same(r!["appCode"], appCode) && Same(r["channel"], channel)
                    && ((string?)r["targetOrganisationCode"] is null || Same(r["targetOrganisationCode"], organisationCode)))
                .Select(r => (Release: r, Version: SemVersion.Parse((string)r!["version"]!)))
                .Where(r => (r.Version.Major, r.Version.Minor, r.Version.Patch).CompareTo((current.Major, current.Minor, current.Patch)) > 0)
                .OrderByDescending(r => (r.Version.Major, r.Version.Minor, r.Version.Patch)).FirstOrDefault().Release);
        });
    }

    /// <summary>
    /// The farm's seeded session of the kind that the posted WorkSessionVars name: by id when both have
    /// one, otherwise by title, work date, division, location, activity and table.
    /// </summary>
    static JsonNode? SessionOf(FarmApiState state, HttpContext context, string kind, JsonObject vars) =>
        state.Seed("performanceSessions").FirstOrDefault(s =>
        {
            var session = s!["session"]!;
            if ((string?)s["kind"] != kind || !FarmSession(s, context)) return false;
            if ((int?)vars["sessionId"] is int id && (int?)session["sessionId"] is int seededId) return id == seededId;
            return (string?)session["sessionTitle"] == (string?)vars["sessionTitle"] && (DateTime)session["workDate"]! == (DateTime)vars["workDate"]!
                && (string?)session["divisionCode"] == (string?)vars["divisionCode"] && (int)session["locationId"]! == (int)vars["locationId"]!
                && (int)session["activityId"]! == (int)vars["activityId"]! && (int)session["table"]! == (int)vars["table"]!;
        });
}
