// Stands in for the farm REST API's performance paths that 001's queries read for 004's
// Performance pages: a day's tray packers (their hours, warnings and waste, and the trays of each
// punnet type they packed), warnings and pickers' clock times; a stored pick record and the pick
// and time records a worker-day transfer would move; the cages and their scans of a period
// (Tracking); the packed trays and double scans of a period; and the punnet issues of a punnet
// packing session, its packers' previous closings and the punnet packing dashboard rows. Each
// answers from the performance sessions of seed/performance.json (and the packed trays and
// contractors of farmapi-seed.json), filtered by the request, in the shape its 001 query reads.
using System.Text.Json.Nodes;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapPerformanceRoutes(WebApplication app, FarmApiState state)
    {
        // Each tray packer of the day's tray packing sessions, before the trays are counted in.
        app.MapGet("/performance/emptytraypackers/{day:datetime}", (HttpContext context, DateTime day) =>
            Results.Json(SessionsOn(state, context, "packtray", day).SelectMany(s => s["workers"]!.AsArray()).Select(w => new
            {
                workDate = day.Date,
                employeeId = (int)w!["employeeId"]!,
                hoursPacking = w["times"]!.AsArray().Sum(t => ((DateTime)t!["finishedAt"]! - (DateTime)t["startedAt"]!).TotalHours - (double)t["lunchTime"]!),
                warningsReceived = WarningsOn(state, context, day).Count(x => (int)x!["employeeId"]! == (int)w["employeeId"]!),
                warningsIssued = 0,
                experience = (int?)w["experience"],
                contractorName = (string?)w["employerName"],
                employeeName = (string?)w["employeeName"],
                wasteKgs = w["wasteRecords"]!.AsArray().Count == 0 ? (double?)null : w["wasteRecords"]!.AsArray().Sum(r => (double)r!["netWeight"]!)
            }).ToArray()));

        // The trays each packer packed on the day, by punnet type.
        app.MapGet("/performance/traypackers/{day:datetime}", (HttpContext context, DateTime day) =>
            Results.Json(TraysPacked(state, context, day, day)
                .GroupBy(t => ((int)t!["employeeId"]!, (int)t["punnetTypeId"]!))
                .Select(g => new { employeeId = g.Key.Item1, punnetTypeId = g.Key.Item2, trayCount = g.Count() }).ToArray()));

        app.MapGet("/performance/warnings/{day:datetime}", (HttpContext context, DateTime day) => Results.Json(WarningsOn(state, context, day)));

        // The clock-on and clock-off of each picker of the day's pick sessions.
        app.MapGet("/picking/pickertimes/{day:datetime}", (HttpContext context, DateTime day) =>
            Results.Json(SessionsOn(state, context, "pick", day).SelectMany(s => s["workers"]!.AsArray())
                .SelectMany(w => w!["times"]!.AsArray().Select(t => new { employeeId = (int)w["employeeId"]!, startedAt = t!["startedAt"]!.DeepClone(), finishedAt = t["finishedAt"]!.DeepClone() }))
                .ToArray()));

        // A pick record is a weigh-in of a picker in a pick session (its event), as stored.
        app.MapGet("/pickrecords/{id:int}", (HttpContext context, int id) =>
            state.Seed("performanceSessions").Where(s => (string?)s!["kind"] == "pick" && FarmSession(s, context))
                .SelectMany(s => s!["workers"]!.AsArray().SelectMany(w => w!["events"]!.AsArray().Select(e => PickRecord(w, e!))))
                .FirstOrDefault(r => (int)r["pickRecordId"]! == id) is JsonObject record ? Result(record) : Fail("not found"));

        // The picker's weigh-ins and time rows in the session on the day.
        app.MapGet("/pickrecords/transferpreview/{sessionId:int}/{day:datetime}/{employeeId:int}", (HttpContext context, int sessionId, DateTime day, int employeeId) =>
        {
            var worker = SessionsOn(state, context, "pick", day).Where(s => (int?)s["session"]!["sessionId"] == sessionId)
                .SelectMany(s => s["workers"]!.AsArray()).FirstOrDefault(w => (int)w!["employeeId"]! == employeeId);
            return Result(new
            {
                workDate = day.Date, sourceEmployeeId = employeeId, sessionId,
                pickRecords = worker?["events"]!.AsArray().Select(e => PickRecord(worker, e!)).ToArray() ?? [],
                timeRecords = worker?["times"]!.AsArray().Select(t => new
                {
                    timesheetRecordId = (int)t!["timesheetConsolidatedId"]!, employeeId, startTime = t["startedAt"]!.DeepClone(), finishTime = t["finishedAt"]!.DeepClone(),
                    lunchTime = (decimal)t["lunchTime"]!, sessionId = (int?)sessionId
                }).ToArray() ?? []
            });
        });

        app.MapGet("/cage", (HttpContext context) => Result(new JsonObject
        {
            ["cages"] = new JsonArray(Rows(state, context, "cages").Select(c => c.DeepClone()).ToArray()), ["cageTypes"] = new JsonArray(Rows(state, context, "cageTypes").Select(c => c.DeepClone()).ToArray())
        }));

        // The cage scans and weighings made in the period, by the clock time they were made at.
        app.MapGet("/cage/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
        {
            bool Within(JsonNode? scan) => DateTimeOffset.Parse((string)scan!["scannedAt"]!).DateTime is var at && at >= start && at <= end;
            return Result(new { scans = Rows(state, context, "cageScans").Where(Within).ToArray(), weighs = Rows(state, context, "cageWeighs").Where(Within).ToArray() });
        });

        // The trays scanned more than once (the same sequence number) in the period.
        app.MapGet("/packing/trays/doublescans/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(TraysPacked(state, context, start, end).GroupBy(t => (int?)t!["sequenceNumber"]).Where(g => g.Key is not null && g.Count() > 1).SelectMany(g => g).ToArray()));

        app.MapGet("/packing/trays/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) => Results.Json(TraysPacked(state, context, start, end)));

        // The punnet issues of the session's packers on its day at its location.
        app.MapPost("/punnetissue/packingpunnetsession", async (HttpContext context) =>
        {
            var vars = await Body(context.Request);
            var packers = PackersOf(state, context, vars);
            return Result(Rows(state, context, "packingPunnets").Where(p => ((DateTime)p["issuedAt"]!).Date == ((DateTime)vars["workDate"]!).Date
                && (int?)p["locationId"] == (int)vars["locationId"]! && packers.Contains((int)p["employeeId"]!)).ToArray());
        });

        // Each of the session's packers' latest closing balance of each punnet type before its day.
        app.MapPost("/punnetissue/sessionpreviousclosings", async (HttpContext context) =>
        {
            var vars = await Body(context.Request);
            var packers = PackersOf(state, context, vars);
            return Result(Rows(state, context, "packingPunnets")
                .Where(p => (bool)p["isBalance"]! && !(bool)p["isOpen"]! && ((DateTime)p["issuedAt"]!).Date < ((DateTime)vars["workDate"]!).Date && packers.Contains((int)p["employeeId"]!))
                .GroupBy(p => ((int)p!["employeeId"]!, (int)p["punnetTypeId"]!))
                .Select(g => g.MaxBy(p => (DateTime)p!["issuedAt"]!)).ToArray());
        });

        // The punnets each packer packed in the period, per contractor, site and punnet type.
        app.MapPost("/punnetissue/dashboard", async (HttpContext context) =>
        {
            var request = await Body(context.Request);
            if (request["startDate"] is null || request["endDate"] is null) return Results.BadRequest("startDate and endDate are required");
            return Result(PunnetPackingDashboardDays(state, FarmOf(context), request)
                .GroupBy(d => ((int)d["employeeId"]!, (int)d["contractorId"]!, (int)d["locationId"]!, (int)d["punnetTypeId"]!))
                .Select(g => g.First() is var first ? new
                {
                    periodStart = request["startDate"]!.DeepClone(), periodEnd = request["endDate"]!.DeepClone(),
                    employeeId = g.Key.Item1, employeeName = (string?)first["employeeName"], contractorId = g.Key.Item2, contractorName = (string?)first["contractorName"],
                    employerId = (int?)first["employerId"], locationId = g.Key.Item3, locationName = (string?)first["locationName"],
                    punnetTypeId = g.Key.Item4, punnetTypeName = (string?)first["punnetTypeName"],
                    quantity = g.Sum(d => (decimal)d["payQuantity"]!), rawPieceAmount = g.Sum(d => (decimal)d["rawPieceAmount"]!),
                    sessionCount = g.Select(d => (int?)d["sessionId"]).Distinct().Count(), workDayCount = g.Select(d => (DateTime)d["workDate"]!).Distinct().Count()
                } : null).ToArray());
        });

        app.MapPost("/punnetissue/dashboard/detail", async (HttpContext context) =>
        {
            var request = await Body(context.Request);
            if (request["startDate"] is null || request["endDate"] is null) return Results.BadRequest("startDate and endDate are required");
            return Result(PunnetPackingDashboardDays(state, FarmOf(context), request).Select(d => new
            {
                workDate = d["workDate"]!.DeepClone(), employeeId = (int)d["employeeId"]!, employeeName = (string?)d["employeeName"], contractorId = (int)d["contractorId"]!,
                contractorName = (string?)d["contractorName"], employerId = (int?)d["employerId"], locationId = (int)d["locationId"]!, locationName = (string?)d["locationName"],
                activityId = (int)d["activityId"]!, activityName = (string?)d["activityName"], sessionId = (int?)d["sessionId"], sessionTitle = (string?)d["sessionTitle"],
                punnetTypeId = (int)d["punnetTypeId"]!, punnetTypeName = (string?)d["punnetTypeName"], unitMeasure = (string?)d["payUnitMeasure"], quantity = (decimal)d["payQuantity"]!,
                rate = (decimal)d["rate"]!, hoursWorked = (decimal)d["hoursWorked"]!, rawPieceAmount = (decimal)d["rawPieceAmount"]!, payslipId = (int?)null
            }).ToArray());
        });
    }

    /// <summary>The farm's seeded sessions of a kind on a work date.</summary>
    static IEnumerable<JsonNode> SessionsOn(FarmApiState state, HttpContext context, string kind, DateTime day) =>
        state.Seed("performanceSessions").Where(s => (string?)s!["kind"] == kind && FarmSession(s, context) && ((DateTime)s["session"]!["workDate"]!).Date == day.Date).Select(s => s!);

    /// <summary>Whether a seeded session is the farm's; one that names no farm is every farm's, as Rows reads them.</summary>
    static bool FarmSession(JsonNode seeded, HttpContext context) => seeded["session"]!["orgCode"] is not JsonNode org || Same(org, FarmOf(context));

    static JsonNode?[] WarningsOn(FarmApiState state, HttpContext context, DateTime day) =>
        Rows(state, context, "warnings").Where(w => ((DateTime)w["workDate"]!).Date == day.Date).ToArray();

    /// <summary>The farm's trays packed on the days from start to end.</summary>
    static JsonNode?[] TraysPacked(FarmApiState state, HttpContext context, DateTime start, DateTime end) =>
        Rows(state, context, "packedTrays").Where(t => ((DateTime)t["packedAt"]!).Date >= start.Date && ((DateTime)t["packedAt"]!).Date <= end.Date).ToArray();

    /// <summary>A picker's weigh-in (an event of a pick session) as the pick record it was stored as.</summary>
    static JsonObject PickRecord(JsonNode worker, JsonNode pick) => new()
    {
        ["pickRecordId"] = (int)pick["recordId"]!, ["pickRecordGuid"] = new Guid($"00000000-0000-4000-8000-{(int)pick["recordId"]!:D12}"),
        ["employeeId"] = (int)worker["employeeId"]!, ["pickedAt"] = new DateTimeOffset((DateTime)pick["recordedAt"]!, TimeSpan.FromHours(10)),
        ["unitId"] = (int)worker["workUnits"]![0]!["unitId"]!, ["fillFactorNumerator"] = 1, ["fillFactorDenominator"] = 1,
        ["netWeight"] = (float)pick["kgsPicked"]!, ["emptyWeight"] = 0.4f * (float)pick["outerCount"]!, ["containerCount"] = (int)pick["outerCount"]!,
        ["blockId"] = (int)pick["blockId"]!, ["rowId"] = null, ["cellId"] = null, ["stationName"] = (string?)pick["stationName"], ["cage"] = null
    };

    /// <summary>The packers of the punnet packing session that the posted WorkSessionVars name.</summary>
    static HashSet<int> PackersOf(FarmApiState state, HttpContext context, JsonObject vars) =>
        (SessionOf(state, context, "packpunnet", vars)?["workers"]!.AsArray() ?? []).Select(w => (int)w!["employeeId"]!).ToHashSet();

    /// <summary>
    /// Each packer's day in each punnet packing session of the farm, per punnet type: the kilos,
    /// trays and punnets packed, the punnets paid at the session's rate and the hours worked, with
    /// the names of its division, location, activity, contractor and punnet type.
    /// </summary>
    static IEnumerable<JsonObject> PunnetPackingDays(FarmApiState state, string orgCode) =>
        state.Seed("performanceSessions").Where(s => (string?)s!["kind"] == "packpunnet" && Same(s["session"]!["orgCode"], orgCode))
            .SelectMany(s => s!["workers"]!.AsArray().SelectMany(w => w!["workUnits"]!.AsArray().Select(u =>
            {
                var session = s["session"]!;
                var punnetType = state.Seed("punnetTypes").FirstOrDefault(p => (int)p!["punnetTypeId"]! == (int)u!["unitId"]!);
                decimal Variant(int payBy) => u!["payVariants"]!.AsArray().Where(v => (int)v!["payById"]! == payBy).Sum(v => (decimal)v!["quantity"]!);
                var punnets = Variant(2);
                var rate = (decimal)u!["rate"]!;
                return new JsonObject
                {
                    ["workDate"] = session["workDate"]!.DeepClone(), ["orgCode"] = orgCode, ["divisionCode"] = session["divisionCode"]!.DeepClone(), ["divisionName"] = session["divisionName"]!.DeepClone(),
                    ["locationId"] = session["locationId"]!.DeepClone(), ["locationName"] = session["locationName"]!.DeepClone(), ["activityId"] = session["activityId"]!.DeepClone(),
                    ["activityName"] = session["activityName"]!.DeepClone(), ["sessionId"] = session["sessionId"]!.DeepClone(), ["sessionTitle"] = session["sessionTitle"]!.DeepClone(),
                    ["employeeId"] = w["employeeId"]!.DeepClone(), ["employeeName"] = w["employeeName"]!.DeepClone(), ["contractorId"] = w["contractorId"]!.DeepClone(),
                    ["contractorName"] = ContractorOf(state, orgCode, (int)w["contractorId"]!)?["contractorName"]?.DeepClone() ?? w["employerName"]!.DeepClone(),
                    ["employerId"] = (int?)ContractorOf(state, orgCode, (int)w["contractorId"]!)?["employerId"],
                    ["punnetTypeId"] = u["unitId"]!.DeepClone(), ["punnetTypeName"] = u["unitName"]!.DeepClone(), ["punnetTypeDetail"] = punnetType?["payslipDesc"]?.DeepClone(),
                    ["outerContainerName"] = punnetType?["outerContainerName"]?.DeepClone(), ["innerContainerName"] = punnetType?["innerContainerName"]?.DeepClone(),
                    ["kgsPacked"] = Variant(0), ["outerCount"] = Math.Round(punnets / ((int?)punnetType?["defaultTrayCount"] ?? 1), 2), ["innerCount"] = punnets,
                    ["payUnitMeasure"] = punnetType?["innerContainerName"]?.DeepClone(), ["payQuantity"] = punnets, ["rate"] = rate,
                    ["hoursWorked"] = w["times"]!.AsArray().Sum(t => (decimal)((DateTime)t!["finishedAt"]! - (DateTime)t["startedAt"]!).TotalHours - (decimal)t["lunchTime"]!),
                    ["rawPieceAmount"] = punnets * rate, ["payslipId"] = null
                };
            })));

    static JsonNode? ContractorOf(FarmApiState state, string orgCode, int contractorId) =>
        (state.SeedObject("contractors")[orgCode] as JsonArray ?? []).FirstOrDefault(c => (int?)c!["contractorId"] == contractorId);

    /// <summary>The punnet packing days of the dashboard request's period, locations and employers.</summary>
    static IEnumerable<JsonObject> PunnetPackingDashboardDays(FarmApiState state, string orgCode, JsonObject request)
    {
        var (start, end) = ((DateTime)request["startDate"]!, (DateTime)request["endDate"]!);
        var locations = (request["locationIds"] as JsonArray)?.Select(l => (int)l!).ToArray();
        var employers = (request["employerIds"] as JsonArray)?.Select(e => (int)e!).ToArray();
        return PunnetPackingDays(state, orgCode).Where(d => (DateTime)d["workDate"]! >= start.Date && (DateTime)d["workDate"]! <= end.Date
            && (locations is not { Length: > 0 } || locations.Contains((int)d["locationId"]!))
            && (employers is not { Length: > 0 } || (int?)d["employerId"] is int employer && employers.Contains(employer)));
    }
}
