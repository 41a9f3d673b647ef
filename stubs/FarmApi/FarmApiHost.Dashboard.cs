// Stands in for the farm REST API's dashboard paths that 004's Blazor adapters read for the Home
// dashboard: a day's server snapshot (its workforce, picked, activity, session and AWOL tiles),
// the AWOL summary of a day and the farm's AWOL mute rules (a posted rule is kept; unmuting keeps
// it as history); and the work activity snapshot of 008's WorkActivityWebQuery (live and cached),
// each requested organisation's sessions of the dates with their summary and freshness, from the
// same session-worker records that the session-workers path answers. It answers from the
// performance sessions and harvest of seed/performance.json and seed/harvest.json and the
// attendance and mute rules of seed/dashboard.json, working out the AWOL summary with 011's
// AwolAnalyzer, in System.Text.Json web form (as the callers read it).
using System.Text.Json;
using System.Text.Json.Nodes;
using Talredex.Dashboard;
using Talredex.ReadModels;
using Talredex.Work.Activity;
using Yummy.Dashboard;

namespace FarmApi;

public static partial class FarmApiHost
{

    static readonly Lock muteRules = new();

    static void MapDashboardRoutes(WebApplication app, FarmApiState state)
    {
        app.MapGet("/dashboard/snapshot/{day:datetime}", (HttpContext context, DateTime day) =>
            Results.Json(DashboardSnapshot(state, FarmOf(context), DateOnly.FromDateTime(day))));

        app.MapGet("/dashboard/awol/{day:datetime}", (HttpContext context, DateTime day) =>
            Results.Json(AwolSummary(state, FarmOf(context), DateOnly.FromDateTime(day))));

        app.MapGet("/dashboard/awol/mute-rules", (HttpContext context) => Results.Json(MuteRules(state, FarmOf(context))));

        app.MapPost("/dashboard/awol/mute-rules", async (HttpContext context) =>
        {
            var request = (await JsonSerializer.DeserializeAsync<AwolCreateSuppressionRuleRequest>(context.Request.Body, JsonSerializerOptions.Web))!;
            var rule = new AwolSuppressionRule(Guid.NewGuid(), request.Scope, request.ContractorId, request.EmployeeId, request.Reason, request.StartsOn,
                (string)(context.Items["user"] as JsonNode)!["username"]!, DateTimeOffset.Now, null, null)
            {
                SourceOrgCode = request.SourceOrgCode, IsSourceScoped = request.IsSourceScoped, Region = request.Region, IsRegionScoped = request.IsRegionScoped
            };
            lock (muteRules) KeepMuteRules(state, FarmOf(context), MuteRules(state, FarmOf(context)).AddRule(rule));
            return Result(rule.Id);
        });

        app.MapPost("/dashboard/awol/mute-rules/{ruleId:guid}/unmute", (HttpContext context, Guid ruleId) =>
        {
            lock (muteRules) KeepMuteRules(state, FarmOf(context), MuteRules(state, FarmOf(context)).UnmuteRule(ruleId, (string)(context.Items["user"] as JsonNode)!["username"]!, DateTimeOffset.Now));
            return Result(ruleId);
        });
    }

    static AwolSuppressionPreferences MuteRules(FarmApiState state, string orgCode) =>
        state.SeedObject("awolMuteRules")[orgCode].Deserialize<AwolSuppressionPreferences>(JsonSerializerOptions.Web) ?? AwolSuppressionPreferences.Empty;

    static void KeepMuteRules(FarmApiState state, string orgCode, AwolSuppressionPreferences preferences) =>
        state.SeedObject("awolMuteRules")[orgCode] = JsonSerializer.SerializeToNode(preferences, JsonSerializerOptions.Web);

    /// <summary>
    /// The AWOL analysis of the two weeks to the day over the farm's attendance, leaving out the
    /// contractors and workers that the mute rules in force on the day mute, with those rules.
    /// </summary>
    static AwolDashboardSummaryPayload AwolSummary(FarmApiState state, string orgCode, DateOnly workDate)
    {
        var preferences = MuteRules(state, orgCode);
        var resolved = preferences.Resolve(workDate);
        var attendance = state.Seed("awolAttendance").Where(w => Same(w!["orgCode"], orgCode)).ToArray();
        var facts = attendance.SelectMany(w => w!["days"]!.AsArray().Select(day => new AwolDailyWorkerActivityFact(DateOnly.FromDateTime((DateTime)day!),
            (int)w["contractorId"]!, (string)w["contractorName"]!, (int)w["employeeId"]!, (string)w["workerName"]!, (string)w["workerCode"]!, true, true, 1,
            w["activitySystemCodes"]!.AsArray().Select(c => (string)c!).ToArray())
        {
            LocationId = (int?)w["locationId"], LocationName = (string?)w["locationName"]
        }));
        var summary = AwolAnalyzer.Analyze(workDate, workDate.AddDays(-13), workDate, facts, resolved.MutedContractorIds, resolved.SuppressedWorkers, null, resolved.MutedContractors);
        return summary with
        {
            ActiveSuppressionRules = preferences.Rules.Where(r => r.IsActiveOn(workDate)).Select(r => new AwolActiveSuppressionRule(r.Id, r.Scope, r.ContractorId,
                (string?)attendance.FirstOrDefault(w => (int)w!["contractorId"]! == r.ContractorId)?["contractorName"] ?? "",
                r.EmployeeId, (string?)attendance.FirstOrDefault(w => (int)w!["employeeId"]! == r.EmployeeId)?["workerName"], r.Reason, r.StartsOn, r.CreatedBy, r.CreatedAt)
            {
                SourceOrgCode = r.SourceOrgCode, IsSourceScoped = r.IsSourceScoped, Region = r.Region, IsRegionScoped = r.IsRegionScoped
            }).ToArray()
        };
    }

    /// <summary>
    /// The farm's dashboard of a day: its sessions of every kind (workers, estimated hours, by
    /// activity and location), the kilos, outers and rubbish picked that day, and the AWOL tile.
    /// </summary>
    static FarmDashboardSnapshot DashboardSnapshot(FarmApiState state, string orgCode, DateOnly workDate)
    {
        var now = DateTimeOffset.Now;
        var sessions = state.Seed("performanceSessions").Select(s => s!["session"]!)
            .Where(s => ((DateTime)s["workDate"]!).Date == workDate.ToDateTime(TimeOnly.MinValue) && ((string?)s["orgCode"] is null || Same(s["orgCode"], orgCode)))
            .Select(s => (Title: $"{s["sessionTitle"]} {s["activityName"]}", Table: ((Yummy.Performance.WorkSourceTable)(int)s["table"]!).ToString(), Activity: (string)s["activityName"]!,
                Location: (string)s["locationName"]!, Division: (string)s["divisionName"]!, Workers: (int)s["workerCount"]!, Start: (DateTimeOffset)s["startTime"]!,
                Finish: (DateTimeOffset?)s["finishTime"], IsOngoing: (bool)s["isOngoing"]!))
            .OrderByDescending(s => s.IsOngoing).ThenByDescending(s => s.Start).ToArray();
        decimal Hours(int workers, DateTimeOffset start, DateTimeOffset? finish) => workers * (decimal)Math.Max(0, ((finish ?? now) - start).TotalHours);
        var picked = state.Seed("blockUnitProductionDays").Where(r => Same(r!["orgCode"], orgCode) && DateOnly.FromDateTime((DateTime)r["workDate"]!) == workDate).ToArray();
        var (fruit, rubbish) = (picked.Where(r => !(bool)r!["isRubbish"]!).ToArray(), picked.Where(r => (bool)r!["isRubbish"]!).Sum(r => (decimal)r!["kgs"]!));
        var kilos = fruit.Sum(r => (decimal)r!["kgs"]!);
        var organisationName = (string?)state.Seed("organisations").FirstOrDefault(o => Same(o!["code"], orgCode))?["name"];
        DashboardTile Tile<T>(string id, string type, string title, DashboardTileImportance importance, T payload) =>
            DashboardTile.Create(id, type, "1", title, DashboardTileStability.Stable, importance, DashboardFreshnessState.Fresh, now, null, payload);
        DashboardTile[] tiles =
        [
            Tile("today-workforce", "metric-summary", "Today's Workers", DashboardTileImportance.Normal, new DashboardMetricSummaryPayload(
                [
                    new DashboardMetric("active-sessions", "Active sessions", sessions.Count(s => s.IsOngoing)),
                    new DashboardMetric("recent-sessions", "Recent sessions", sessions.Length),
                    new DashboardMetric("active-workers", "Active participants", sessions.Where(s => s.IsOngoing).Sum(s => s.Workers)),
                    new DashboardMetric("total-workers", "Participants", sessions.Sum(s => s.Workers)),
                    new DashboardMetric("estimated-worker-hours", "Estimated hours", Math.Round(sessions.Sum(s => Hours(s.Workers, s.Start, s.Finish)), 1), null, "h")
                ],
                [.. sessions.GroupBy(s => s.Location).Select(g => new DashboardMetricBreakdown(g.Key,
                [
                    new DashboardMetric("workers", "Participants", g.Sum(s => s.Workers)),
                    new DashboardMetric("estimated-worker-hours", "Estimated hours", Math.Round(g.Sum(s => Hours(s.Workers, s.Start, s.Finish)), 1), null, "h")
                ]))])),
            Tile("today-picked", "metric-summary", "Picked today", DashboardTileImportance.Normal, new DashboardMetricSummaryPayload(
                [
                    new DashboardMetric("kilos-picked", "Kilos", kilos, null, "kg"),
                    new DashboardMetric("outers-picked", "Buckets", fruit.Sum(r => (decimal)r!["fullTrayCount"]!)),
                    new DashboardMetric("rubbish-percent", "Rubbish", kilos + rubbish == 0 ? null : Math.Round(rubbish / (kilos + rubbish) * 100m, 1), null, "%")
                ], [])),
            Tile("activity-breakdown", "activity-breakdown", "Activity Breakdown", DashboardTileImportance.Important, new FarmDashboardActivityBreakdownPayload(
                [.. sessions.GroupBy(s => s.Activity).Select(g => new FarmOperationsActivitySummary(g.Key, g.Sum(s => s.Workers), g.Count())).OrderByDescending(a => a.WorkerCount)])),
            Tile("sessions", "session-list", "Active And Recent Sessions", DashboardTileImportance.Important, new FarmDashboardSessionListPayload(
                [.. sessions.Select(s => new FarmOperationsSessionSummary(s.Title, s.Table, s.Location, s.Division, s.Workers, s.Start, s.Finish, s.IsOngoing)
                    { OrganisationCode = orgCode, OrganisationName = organisationName })])),
            Tile("awol", "awol-summary", "AWOL", DashboardTileImportance.Important, AwolTileSummaryPayload.FromSummary(AwolSummary(state, orgCode, workDate)))
        ];
        return new FarmDashboardSnapshot(FarmDashboardSnapshot.CurrentSchemaVersion, $"{orgCode}:{workDate:yyyy-MM-dd}:{now:yyyyMMddHHmmssfff}", workDate, now, now,
            organisationName, orgCode, DashboardFreshnessState.Fresh, false, null, [], tiles);
    }

    /// <summary>
    /// The work activity of the requested organisations over the request's dates: each host's
    /// sessions (from the session-worker records), their summary and the whole snapshot's, fresh
    /// as of now, delivered live or from the cache.
    /// </summary>
    static WorkActivitySnapshot ActivitySnapshot(FarmApiState state, JsonObject request, ReadModelDeliveryMode delivery)
    {
        var (start, end) = (DateOnly.FromDateTime((DateTime)request["startDate"]!), DateOnly.FromDateTime((DateTime)request["endDate"]!));
        var now = DateTimeOffset.Now;
        var freshness = new ReadModelFreshness { DeliveryMode = delivery, State = ReadModelFreshnessState.Fresh, DataAsOf = now };
        var hosts = state.Organisations(request).Select(o =>
        {
            var sessions = state.Seed("sessionWorkers").Where(w => Same(w!["sessionKey"]!["organisationCode"], (string)o["code"]!)
                    && w["session"] is not null && DateOnly.FromDateTime((DateTime)w["sessionKey"]!["workDate"]!) is var day && day >= start && day <= end)
                .Select(w => ActivitySession(w!, now)).ToArray();
            return new OrganisationWorkActivityResult
            {
                Organisation = new OrganisationDisplay { Code = (string)o["code"]!, Name = (string)o["name"]! }, Freshness = freshness,
                Status = sessions.Length > 0 ? WorkActivityHostStatus.Loaded : WorkActivityHostStatus.NoActivity,
                Summary = new OrganisationWorkActivitySummary
                {
                    SessionCount = sessions.Length, ActiveSessionCount = sessions.Count(s => s.IsActive), WorkerCount = sessions.Sum(s => s.WorkerCount),
                    ActiveWorkerCount = sessions.Where(s => s.IsActive).Sum(s => s.WorkerCount), TotalHours = sessions.Sum(s => s.Time.TotalHours), GeneratedAt = now
                },
                Sessions = sessions
            };
        }).ToArray();
        var all = hosts.SelectMany(h => h.Sessions).ToArray();
        return new WorkActivitySnapshot
        {
            StartDate = start, EndDate = end, GeneratedAt = now, Freshness = freshness, Organisations = [.. hosts.Select(h => h.Organisation)], Hosts = hosts, Sessions = all,
            Summary = new WorkActivitySummary
            {
                HostCount = hosts.Count(h => h.Sessions.Length > 0), SessionCount = all.Length, ActiveSessionCount = all.Count(s => s.IsActive),
                WorkerCount = all.Sum(s => s.WorkerCount), ActiveWorkerCount = all.Where(s => s.IsActive).Sum(s => s.WorkerCount), TotalHours = all.Sum(s => s.Time.TotalHours)
            }
        };
    }

    /// <summary>A session-worker record as the session of an activity snapshot, its hours worked to now while active.</summary>
    static WorkSessionSummary ActivitySession(JsonNode record, DateTimeOffset now)
    {
        var key = record["sessionKey"].Deserialize<WorkSessionKey>(JsonSerializerOptions.Web)!;
        var session = record["session"]!;
        var (startedAt, finishedAt) = ((DateTime)session["startedAt"]!, (DateTime?)session["finishedAt"]);
        var workers = record["workers"]!.AsArray().Count;
        return new WorkSessionSummary
        {
            Key = key, Title = (string)record["title"]!, DivisionCode = key.DivisionCode, DivisionName = (string)session["divisionName"]!, LocationId = key.LocationId,
            ActivityId = key.ActivityId, StartedAt = startedAt, FinishedAt = finishedAt, IsActive = (bool)session["isActive"]!, WorkerCount = workers,
            Time = new WorkSessionTimeSummary { TotalHours = Math.Round(workers * (decimal)((finishedAt ?? now.DateTime) - startedAt).TotalHours, 2), HourlyWorkerCount = workers, IsEstimated = finishedAt is null }
        };
    }
}
