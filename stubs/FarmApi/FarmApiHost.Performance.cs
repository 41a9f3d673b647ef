// Stands in for the farm REST API's performance paths that 001's queries read for 004's
// Performance pages: a day's tray packers (their hours, warnings and waste, and the trays of each
// punnet type they packed), warnings and pickers' clock times; a stored pick record and the pick
// and time records a worker-day transfer would move; the cages and their scans of a period
// (Tracking); the packed trays and double scans of a period; and the punnet issues of a punnet
// packing session, its packers' previous closings and the punnet packing dashboard rows. Each
// answers from the performance sessions of seed/performance.json (and the packed trays and
// contractors of farmapi-seed.json; the dashboard's punnets packed from the punnet movements),
// filtered by the request, in the shape its 001 query reads.
// It applies the Performance pages' commands to them: snaps, session times, lunches, piecework
// flags, rates and piece-session locations; pick record edits, deletes and day transfers; punnet
// balance roll-overs, bulk absences and packer removals; packed tray swaps and deletes; and the
// weigh-in and cage weighing events that arrive over the Service Bus.
using System.Text.Json.Nodes;
using Newtonsoft.Json;
using Yummy.Packing.PunnetIssue;
using Yummy.Packing.TrayPacking;
using Yummy.Payroll;
using Yummy.Payroll.Sessions;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Serialisation;
using Yummy.Work;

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

        // The punnet issues of the session's packers on its day at its location, and those naming no location (the punnet sheet's).
        app.MapPost("/punnetissue/packingpunnetsession", async (HttpContext context) =>
        {
            var vars = await Body(context.Request);
            var packers = PackersOf(state, context, vars);
            return Result(Rows(state, context, "packingPunnets").Where(p => ((DateTime)p["issuedAt"]!).Date == ((DateTime)vars["workDate"]!).Date
                && AtOrNowhere(p, (int)vars["locationId"]!) && packers.Contains((int)p["employeeId"]!)).ToArray());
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

        MapPerformanceAppliers(state);
        MapPerformanceEventAppliers(state);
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
        ["pickRecordId"] = (int)pick["recordId"]!, ["pickRecordGuid"] = PickGuid(pick),
        ["employeeId"] = (int)worker["employeeId"]!, ["pickedAt"] = new DateTimeOffset((DateTime)pick["recordedAt"]!, TimeSpan.FromHours(10)),
        ["unitId"] = (int?)pick["unitId"] ?? (int)worker["workUnits"]![0]!["unitId"]!, ["fillFactorNumerator"] = 1, ["fillFactorDenominator"] = 1,
        ["netWeight"] = (float)pick["kgsPicked"]!, ["emptyWeight"] = (float?)pick["emptyWeight"] ?? 0.4f * (float)pick["outerCount"]!, ["containerCount"] = (int)pick["outerCount"]!,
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

    /// <summary>
    /// The punnet packing days of the dashboard request's period, locations and employers, each
    /// packer's punnets of a type counted from the farm's punnet movements of the day (those at the
    /// session's location or naming none) as Packed counts them.
    /// </summary>
    static IEnumerable<JsonObject> PunnetPackingDashboardDays(FarmApiState state, string orgCode, JsonObject request)
    {
        var (start, end) = ((DateTime)request["startDate"]!, (DateTime)request["endDate"]!);
        var locations = (request["locationIds"] as JsonArray)?.Select(l => (int)l!).ToArray();
        var employers = (request["employerIds"] as JsonArray)?.Select(e => (int)e!).ToArray();
        var punnets = FarmRows(state, orgCode, "packingPunnets").ToArray();
        return PunnetPackingDays(state, orgCode).Where(d => (DateTime)d["workDate"]! >= start.Date && (DateTime)d["workDate"]! <= end.Date
            && (locations is not { Length: > 0 } || locations.Contains((int)d["locationId"]!))
            && (employers is not { Length: > 0 } || (int?)d["employerId"] is int employer && employers.Contains(employer))).Select(d =>
        {
            var packed = Packed(punnets.Where(p => ((DateTime)p["issuedAt"]!).Date == ((DateTime)d["workDate"]!).Date && (int)p["employeeId"]! == (int)d["employeeId"]!
                && (int)p["punnetTypeId"]! == (int)d["punnetTypeId"]! && AtOrNowhere(p, (int)d["locationId"]!))).Sum(p => p.Count);
            (d["payQuantity"], d["rawPieceAmount"]) = ((decimal)packed, packed * (decimal)d["rate"]!);
            return d;
        });
    }

    /// <summary>Whether a punnet movement was at the location, or names none.</summary>
    static bool AtOrNowhere(JsonObject punnet, int locationId) => (int?)punnet["locationId"] is not int at || at == locationId;

    /// <summary>
    /// The Performance pages' changes, applied to what their reads return: a worker's time rows as
    /// 011's PerfWorker.Apply changes them and a session's times as LightSession.Apply does; a
    /// session's rates and location; the weigh-ins (pick records) of a pick session; the punnet
    /// balances of a packing day; and the packed trays scanned at a moment.
    /// </summary>
    static void MapPerformanceAppliers(FarmApiState state)
    {
        state.Appliers["SnapOnCommand"] = (c, org) => FromJson<SnapOnCommand>(c).Accept() is var e ? ApplyToTimes(state, org, null, w => w.Apply(e)) : null;
        state.Appliers["SnapOffCommand"] = (c, org) => FromJson<SnapOffCommand>(c).Accept() is var e ? ApplyToTimes(state, org, null, w => w.Apply(e)) : null;
        state.Appliers["FlipTimesheetPieceworkFlagCommand"] = (c, org) => FromJson<FlipTimesheetPieceworkFlagCommand>(c).Accept() is var e ? ApplyToTimes(state, org, null, w => w.Apply(e)) : null;

        // A whole session's start, finish or lunch, as the page applies it to the session it shows.
        state.Appliers["SnapSessionOnCommand"] = (c, org) => FromJson<SnapSessionOnCommand>(c) is var s ? SetSessionTime(state, org, new SetSessionTimeCommand(s.Id, s.SessionId, s.StartTime).Accept()) : null;
        state.Appliers["SnapSessionOffCommand"] = (c, org) => FromJson<SnapSessionOffCommand>(c) is var s ? SetSessionTime(state, org, new SetSessionTimeCommand(s.Id, s.SessionId, FinishTime: s.FinishTime).Accept()) : null;
        state.Appliers["SetSessionLunchCommand"] = (c, org) => FromJson<SetSessionLunchCommand>(c) is var s ? SetSessionTime(state, org, new SetSessionTimeCommand(s.Id, s.SessionId, LunchTime: s.LunchTime).Accept()) : null;
        state.Appliers["SetSessionTimeCommand"] = (c, org) => SetSessionTime(state, org, FromJson<SetSessionTimeCommand>(c).Accept());

        // The approved rates replace the session's rates of their units; a unit keeps its base rate.
        state.Appliers["SetSessionRatesCommand"] = (c, org) =>
        {
            var set = FromJson<SetSessionRatesCommand>(c).Accept();
            var rates = SessionById(state, org, set.SessionId)["rates"]!.AsArray();
            foreach (var approved in set.ApprovedRates)
            {
                var old = rates.FirstOrDefault(r => (string?)r!["unitName"] == approved.UnitName);
                rates.Remove(old);
                rates.Add(ToJson(new SessionRate(set.SessionId, approved.UnitName, approved.Rate, (decimal?)old?["baseRate"] ?? approved.Rate, approved.PayBy, set.ApprovedBy, set.ApprovedAt, set.Notes)));
            }
            return null;
        };

        state.Appliers["FixPieceSessionLocationCommand"] = (c, org) =>
        {
            var fix = FromJson<FixPieceSessionLocationCommand>(c).Accept();
            var location = state.Seed("locations").FirstOrDefault(l => (int)l!["id"]! == fix.LocationId) ?? throw new InvalidOperationException($"Location {fix.LocationId} was not found.");
            var session = SessionById(state, org, fix.SessionId)["session"]!;
            session["locationId"] = fix.LocationId;
            session["locationName"] = location["name"]!.DeepClone();
            return null;
        };

        // A picker's day in a pick session (weigh-ins and time rows) moves to another employee.
        state.Appliers["TransferPickingWorkerDayCommand"] = (c, org) =>
        {
            var transfer = FromJson<TransferPickingWorkerDayCommand>(c);
            var entry = SessionById(state, org, transfer.SessionId);
            var source = entry["workers"]!.AsArray().FirstOrDefault(w => (int)w!["employeeId"]! == transfer.SourceEmployeeId && ((DateTime)entry["session"]!["workDate"]!).Date == transfer.WorkDate)
                ?? throw new InvalidOperationException($"Employee {transfer.SourceEmployeeId} has no records in session {transfer.SessionId} on {transfer.WorkDate:d}.");
            var destination = Picker(state, org, entry, transfer.DestinationEmployeeId, source);
            foreach (var list in new[] { "events", "times" })
                foreach (var item in source[list]!.AsArray().ToArray())
                {
                    source[list]!.AsArray().Remove(item);
                    destination[list]!.AsArray().Add(item);
                }
            entry["workers"]!.AsArray().Remove(source);
            return Recount(entry);
        };

        state.Appliers["ClientDeletePickRecordCommand"] = (c, org) =>
        {
            var (entry, worker, pick) = PickOf(state, org, FromJson<ClientDeletePickRecordCommand>(c).PickRecordGuid);
            worker["events"]!.AsArray().Remove(pick);
            return Recount(entry);
        };

        state.Appliers["UpdatePickRecordEmployeeCommand"] = (c, org) =>
        {
            var update = FromJson<UpdatePickRecordEmployeeCommand>(c);
            var (entry, worker, pick) = PickOf(state, org, update.PickRecordGuid);
            worker["events"]!.AsArray().Remove(pick);
            Picker(state, org, entry, update.EmployeeId, worker)["events"]!.AsArray().Add(pick);
            return Recount(entry);
        };

        state.Appliers["UpdatePickRecordWeightCommand"] = (c, org) =>
        {
            var update = FromJson<UpdatePickRecordWeightCommand>(c);
            var (entry, _, pick) = PickOf(state, org, update.PickRecordGuid);
            pick["kgsPicked"] = ToJson(update.NetWeight);
            pick["emptyWeight"] = ToJson(update.EmptyWeight);
            return Recount(entry);
        };

        // The container is the tray definition whose range starts at the unit id.
        state.Appliers["UpdatePickRecordContainerTypeCommand"] = (c, org) =>
        {
            var update = FromJson<UpdatePickRecordContainerTypeCommand>(c);
            var (entry, _, pick) = PickOf(state, org, update.PickRecordGuid);
            pick["unitId"] = update.UnitId;
            if (state.Seed("trayDefinitions").FirstOrDefault(t => (int)t!["rangeStart"]! == update.UnitId) is JsonNode container)
                pick["unitName"] = container["description"]!.DeepClone();
            return Recount(entry);
        };

        // Each packer of the day at the location opens each punnet type at their last closing
        // before it; without Hard, a packer already opened that day is left as they are.
        state.Appliers["RollOverBalancesCommand"] = (c, org) =>
        {
            var roll = FromJson<RollOverBalancesCommand>(c);
            foreach (var packer in PackersAt(state, org, roll.WorkDate, roll.LocationId))
            {
                var openings = DayPunnets(state, org, roll.WorkDate, roll.LocationId).Where(p => (int)p["employeeId"]! == packer && IsBalance(p, open: true)).ToArray();
                if (openings.Length > 0 && !roll.Hard) continue;
                RemovePunnets(state, org, openings);
                foreach (var closing in ClosingsBefore(state, org, roll.WorkDate, packer))
                    AddPunnet(state, org, new PackingPunnet(Guid.NewGuid(), packer, roll.WorkDate.Date.AddHours(1), (string)closing["username"]!, (int)closing["punnetTypeId"]!, (int)closing["quantity"]!, true, true, roll.LocationId));
            }
            return null;
        };

        // A packer of the day at the location whose session shows no punnets packed closes each
        // punnet type at what they hold (the opening, or else the last closing, plus the issues).
        state.Appliers["SetBulkAbsentCommand"] = (c, org) =>
        {
            var absent = FromJson<SetBulkAbsentCommand>(c);
            var day = absent.WorkDate.Date;
            var workers = DaySessions(state, org, day, absent.LocationId).SelectMany(s => s["workers"]!.AsArray()).ToArray();
            foreach (var packer in PackersAt(state, org, day, absent.LocationId))
            {
                if (workers.Where(w => (int)w!["employeeId"]! == packer).SelectMany(w => w!["workUnits"]!.AsArray()).SelectMany(u => u!["payVariants"]!.AsArray())
                        .Where(v => (int)v!["payById"]! == 2).Sum(v => (decimal)v!["quantity"]!) > 0) continue;
                var mine = DayPunnets(state, org, day, absent.LocationId).Where(p => (int)p["employeeId"]! == packer).ToArray();
                var carried = ClosingsBefore(state, org, day, packer).ToArray();
                RemovePunnets(state, org, mine.Where(p => IsBalance(p, open: false)));
                foreach (var type in mine.Concat(carried).Select(p => (int)p["punnetTypeId"]!).Distinct())
                {
                    var ofType = mine.Where(p => (int)p["punnetTypeId"]! == type).ToArray();
                    var opening = ofType.Where(p => IsBalance(p, open: true)).MaxBy(p => (DateTime)p["issuedAt"]!) ?? carried.FirstOrDefault(p => (int)p["punnetTypeId"]! == type);
                    var held = ((int?)opening?["quantity"] ?? 0) + ofType.Where(p => !(bool)p["isBalance"]!).Sum(p => (int)p["quantity"]!);
                    AddPunnet(state, org, new PackingPunnet(Guid.NewGuid(), packer, day.AddHours(23), "", type, held, true, false, absent.LocationId));
                }
            }
            return null;
        };

        // The packer's punnet movements of the day at the location go, and so do they from its sessions.
        state.Appliers["RemovePackerCommand"] = (c, org) =>
        {
            var removed = FromJson<RemovePackerCommand>(c).Accept();
            RemovePunnets(state, org, DayPunnets(state, org, removed.WorkDate, removed.LocationId).Where(p => (int)p["employeeId"]! == removed.EmployeeId).ToArray());
            foreach (var session in DaySessions(state, org, removed.WorkDate, removed.LocationId))
            {
                session["workers"]!.AsArray().Where(w => (int)w!["employeeId"]! == removed.EmployeeId).ToList().ForEach(w => session["workers"]!.AsArray().Remove(w));
                session["session"]!["workerCount"] = session["workers"]!.AsArray().Count;
            }
            return null;
        };

        state.Appliers["SwapPackedTrayTypeCommand"] = (c, org) =>
        {
            var swap = FromJson<SwapPackedTrayTypeCommand>(c);
            foreach (var tray in TraysScanned(state, org, swap.PackedAt, swap.FromPunnetTypeId)) tray["punnetTypeId"] = swap.ToPunnetTypeId;
            return null;
        };

        state.Appliers["DeletePackedTraysCommand"] = (c, org) =>
        {
            var delete = FromJson<DeletePackedTraysCommand>(c);
            foreach (var tray in TraysScanned(state, org, delete.PackedAt, delete.PunnetTypeId)) state.Seed("packedTrays").Remove(tray);
            return null;
        };
    }

    /// <summary>
    /// The weigh-ins and cage weighings that the stations send as events: a picker's weigh-in
    /// joins the pick session of its block's location on its day (one made like the location's
    /// last when there is none) and the day's weigh-ins; a cage weighing joins Tracking's.
    /// </summary>
    static void MapPerformanceEventAppliers(FarmApiState state)
    {
        state.Appliers["PickerWeighInEvent"] = (e, org) =>
        {
            var weighIn = FromJson<PickerWeighInEvent>(e);
            var day = weighIn.WeighedAt.DateTime;
            var block = FarmRows(state, org, "blocks").FirstOrDefault(b => (int)b["fieldNumber"]! == weighIn.FieldNumber && (DateTime)b["effectiveDate"]! <= day.Date && ((DateTime?)b["expiryDate"] ?? DateTime.MaxValue) > day.Date)
                ?? throw new InvalidOperationException($"No block of field {weighIn.FieldNumber} on {day:d}.");
            var container = state.Seed("trayDefinitions").FirstOrDefault(t => weighIn.TrayNumbers.Any(n => n >= (int)t!["rangeStart"]! && n <= (int)t["rangeEnd"]!))
                ?? throw new InvalidOperationException($"No container has tray number {string.Join(", ", weighIn.TrayNumbers)}.");
            var (locationId, trays) = ((int)block["locationId"]!, weighIn.TrayNumbers.Length);
            var net = (decimal)(weighIn.GrossWeight ?? 0) - trays * (decimal)container["emptyWeight"]!;
            var sessions = FarmRows(state, org, "performanceSessions").Where(s => (string?)s["kind"] == "pick" && Same(s["session"]!["orgCode"], org) && (int)s["session"]!["locationId"]! == locationId).ToArray();
            var entry = sessions.FirstOrDefault(s => ((DateTime)s["session"]!["workDate"]!).Date == day.Date);
            var last = sessions.MaxBy(s => (DateTime)s["session"]!["workDate"]!) ?? throw new InvalidOperationException($"No pick session at location {locationId}.");
            if (entry is null)
            {
                entry = last.DeepClone().AsObject();
                var session = entry["session"]!;
                session["sessionId"] = FarmRows(state, org, "performanceSessions").Max(s => (int)s["session"]!["sessionId"]!) + 1;
                (session["workDate"], session["startTime"], session["finishTime"], session["isOngoing"]) = (ToJson(day.Date), ToJson(weighIn.WeighedAt), null, day.Date == DateTime.Today);
                (entry["workers"], entry["rates"]) = (new JsonArray(), new JsonArray());
                state.Seed("performanceSessions").Add(entry);
            }
            var picker = Picker(state, org, entry, weighIn.EmployeeId, last["workers"]!.AsArray().First()!);
            var nextId = FarmRows(state, org, "performanceSessions").SelectMany(s => s["workers"]!.AsArray()).SelectMany(w => w!["events"]!.AsArray()).Max(p => (int?)p!["recordId"]) ?? 0;
            picker["events"]!.AsArray().Add(ToJson(new
            {
                recordId = nextId + 1, recordedAt = day, blockId = (int)block["blockId"]!, stationName = weighIn.StationName, unitId = (int)container["rangeStart"]!, unitName = (string)container["description"]!,
                unitDetail = "", kgsPicked = net, outerCount = trays, innerCount = 0, isRubbish = (bool)container["isRubbish"]!
            }));
            state.Seed("weighIns").Add(ToJson(new
            {
                orgCode = org, employeeId = weighIn.EmployeeId, weighedAt = day, unitName = (string)container["description"]!, grossWeight = weighIn.GrossWeight, netWeight = net, containerCount = trays,
                stationName = weighIn.StationName, fieldNumber = weighIn.FieldNumber, divisionCode = (string?)entry["session"]!["divisionCode"], locationId, trays = (object?)null, isRubbish = (bool)container["isRubbish"]!
            }));
            return Recount(entry);
        };

        state.Appliers["CageWeighedEvent"] = (e, org) =>
        {
            var weighed = ToJson(FromJson<CageWeighedEvent>(e));
            weighed["orgCode"] = org;
            state.Seed("cageWeighs").Add(weighed);
            return null;
        };
    }

    static T FromJson<T>(JsonNode node) => JsonConvert.DeserializeObject<T>(node.ToJsonString(), Utils.JsonSettings)!;

    static JsonNode ToJson(object value) => JsonNode.Parse(JsonConvert.SerializeObject(value, Utils.JsonSettings))!;

    static JsonObject SessionById(FarmApiState state, string orgCode, int sessionId) =>
        FarmRows(state, orgCode, "performanceSessions").FirstOrDefault(s => Same(s["session"]!["orgCode"], orgCode) && (int?)s["session"]!["sessionId"] == sessionId)
            ?? throw new InvalidOperationException($"Session {sessionId} was not found.");

    /// <summary>
    /// Applies a time event to each worker of the farm's sessions (or of one session) through
    /// 011's PerfWorker.Apply: the time rows the event names change.
    /// </summary>
    static CommandOutcome? ApplyToTimes(FarmApiState state, string orgCode, int? sessionId, Action<PerfWorker> apply)
    {
        foreach (var worker in FarmRows(state, orgCode, "performanceSessions").Where(s => Same(s["session"]!["orgCode"], orgCode) && (sessionId is null || (int?)s["session"]!["sessionId"] == sessionId))
                     .SelectMany(s => s["workers"]!.AsArray()))
        {
            var perf = new PerfWorker(0, "", 0, null, "", [], [], FromJson<List<WorkerTime>>(worker!["times"]!), 0, "", null, null, false, true);
            apply(perf);
            worker["times"] = ToJson(perf.Times);
        }
        return null;
    }

    /// <summary>
    /// A session's times set as LightSession.Apply sets them; its workers' first time rows start,
    /// last rows finish and longest rows take the lunch.
    /// </summary>
    static CommandOutcome? SetSessionTime(FarmApiState state, string orgCode, SessionTimeSetEvent set)
    {
        var session = SessionById(state, orgCode, set.SessionId)["session"]!;
        var light = FromJson<LightSession>(session);
        light.Apply(set);
        var applied = ToJson(light);
        foreach (var name in new[] { "startTime", "finishTime", "declaredStartTime", "declaredFinishTime" }) session[name] = applied[name]?.DeepClone();
        return ApplyToTimes(state, orgCode, set.SessionId, worker =>
        {
            int[] Row(Func<IEnumerable<WorkerTime>, WorkerTime?> pick) => pick(worker.Times.Where(t => t.TimesheetConsolidatedId != null)) is { } time ? [time.TimesheetConsolidatedId!.Value] : [];
            if (set.StartTime is DateTime start) worker.Apply(new SnappedOnEvent(set.Id, start, Row(times => times.MinBy(t => t.StartedAt))));
            if (set.FinishTime is DateTime finish) worker.Apply(new SnappedOffEvent(set.Id, finish, Row(times => times.MaxBy(t => t.FinishedAt))));
            if (set.LunchTime is double lunch) worker.Apply(new LunchSetEvent(set.Id, (float)lunch, Row(times => times.MaxBy(t => t.GetHoursWorked()))));
        });
    }

    static Guid PickGuid(JsonNode pick) => new($"00000000-0000-4000-8000-{(int)pick["recordId"]!:D12}");

    /// <summary>The farm's pick session, picker and weigh-in of a stored pick record.</summary>
    static (JsonObject Session, JsonNode Worker, JsonNode Pick) PickOf(FarmApiState state, string orgCode, Guid guid) =>
        FarmRows(state, orgCode, "performanceSessions").Where(s => (string?)s["kind"] == "pick" && Same(s["session"]!["orgCode"], orgCode))
            .SelectMany(s => s["workers"]!.AsArray().SelectMany(w => w!["events"]!.AsArray().Select(e => (Session: s, Worker: w!, Pick: e!))))
            .FirstOrDefault(p => PickGuid(p.Pick) == guid) is { Session: not null } found ? found : throw new InvalidOperationException($"Pick record {guid} was not found.");

    /// <summary>
    /// The session's worker of an employee; one not yet in it joins it as the template worker
    /// would, under the employee's name and contractor, with no weigh-ins or time rows.
    /// </summary>
    static JsonNode Picker(FarmApiState state, string orgCode, JsonObject entry, int employeeId, JsonNode template)
    {
        var workers = entry["workers"]!.AsArray();
        if (workers.FirstOrDefault(w => (int)w!["employeeId"]! == employeeId) is JsonNode found) return found;
        var employee = state.Seed("employeeSummaries").FirstOrDefault(e => (int)e!["employeeId"]! == employeeId) ?? throw new InvalidOperationException($"Employee {employeeId} was not found.");
        var picker = template.DeepClone();
        picker["employeeId"] = employeeId;
        picker["employeeName"] = $"{employee["firstName"]} {employee["lastName"]}";
        picker["contractorId"] = employee["contractorId"]!.DeepClone();
        if (ContractorOf(state, orgCode, (int)employee["contractorId"]!)?["contractorName"] is JsonNode employer) picker["employerName"] = employer.DeepClone();
        picker["events"] = new JsonArray();
        picker["times"] = new JsonArray();
        workers.Add(picker);
        return picker;
    }

    static readonly string[] PickQuantities = ["kgsPicked", "outerCount", "innerCount"];

    /// <summary>
    /// A pick session counted again from its weigh-ins: each picker's units (the kilos, outer and
    /// inner containers of each unit), the session's units and its worker count.
    /// </summary>
    static CommandOutcome? Recount(JsonObject entry)
    {
        var workers = entry["workers"]!.AsArray();
        var template = workers.SelectMany(w => w!["workUnits"]!.AsArray()).First()!.DeepClone();
        foreach (var worker in workers)
        {
            var units = worker!["workUnits"]!.AsArray();
            foreach (var pick in worker["events"]!.AsArray()) pick!["unitId"] ??= (units.FirstOrDefault() ?? template)["unitId"]!.DeepClone();
            worker["workUnits"] = new JsonArray(worker["events"]!.AsArray().GroupBy(e => (int)e!["unitId"]!).Select(picks =>
            {
                var unit = (units.FirstOrDefault(u => (int)u!["unitId"]! == picks.Key) ?? template)!.DeepClone();
                unit["unitId"] = picks.Key;
                unit["unitName"] = picks.First()!["unitName"]!.DeepClone();
                foreach (var variant in unit["payVariants"]!.AsArray())
                    variant!["quantity"] = picks.Sum(e => (decimal)e![PickQuantities[(int)variant["payById"]!]]!);
                return unit;
            }).ToArray());
        }
        var session = entry["session"]!;
        session["workerCount"] = workers.Count;
        foreach (var stat in session["unitStats"]!.AsArray())
            foreach (var variant in stat!["payVariants"]!.AsArray())
                variant!["quantity"] = workers.SelectMany(w => w!["workUnits"]!.AsArray()).Where(u => (int)u!["unitId"]! == (int)stat["unitId"]!)
                    .SelectMany(u => u!["payVariants"]!.AsArray()).Where(v => (int)v!["payById"]! == (int)variant["payById"]!).Sum(v => (decimal)v!["quantity"]!);
        return null;
    }

    /// <summary>The farm's punnet packing sessions of a day at a location.</summary>
    static IEnumerable<JsonObject> DaySessions(FarmApiState state, string orgCode, DateTime day, int locationId) =>
        FarmRows(state, orgCode, "performanceSessions").Where(s => (string?)s["kind"] == "packpunnet" && Same(s["session"]!["orgCode"], orgCode)
            && ((DateTime)s["session"]!["workDate"]!).Date == day.Date && (int)s["session"]!["locationId"]! == locationId);

    static IEnumerable<JsonObject> DayPunnets(FarmApiState state, string orgCode, DateTime day, int locationId) =>
        FarmRows(state, orgCode, "packingPunnets").Where(p => ((DateTime)p["issuedAt"]!).Date == day.Date && (int?)p["locationId"] == locationId);

    /// <summary>The packers of a day at a location: its sessions' workers and those with punnet movements there.</summary>
    static HashSet<int> PackersAt(FarmApiState state, string orgCode, DateTime day, int locationId) =>
        DaySessions(state, orgCode, day, locationId).SelectMany(s => s["workers"]!.AsArray()).Select(w => (int)w!["employeeId"]!)
            .Concat(DayPunnets(state, orgCode, day, locationId).Select(p => (int)p["employeeId"]!)).ToHashSet();

    static bool IsBalance(JsonObject punnet, bool open) => (bool)punnet["isBalance"]! && (bool)punnet["isOpen"]! == open;

    /// <summary>A packer's last closing of each punnet type before a day.</summary>
    static IEnumerable<JsonObject> ClosingsBefore(FarmApiState state, string orgCode, DateTime day, int employeeId) =>
        FarmRows(state, orgCode, "packingPunnets").Where(p => (int)p["employeeId"]! == employeeId && IsBalance(p, open: false) && ((DateTime)p["issuedAt"]!).Date < day.Date)
            .GroupBy(p => (int)p["punnetTypeId"]!).Select(g => g.MaxBy(p => (DateTime)p["issuedAt"]!)!);

    /// <summary>A punnet movement the farm now has, changed now for the punnet sync.</summary>
    static void AddPunnet(FarmApiState state, string orgCode, PackingPunnet punnet)
    {
        var row = ToJson(punnet);
        row["orgCode"] = orgCode;
        row["modifiedAt"] = ToJson(DateTimeOffset.Now);
        state.Seed("packingPunnets").Add(row);
    }

    /// <summary>Punnet movements removed, each a deletion the punnet sync reads.</summary>
    static void RemovePunnets(FarmApiState state, string orgCode, IEnumerable<JsonObject> punnets)
    {
        foreach (var punnet in punnets.ToArray())
        {
            state.Seed("packingPunnets").Remove(punnet);
            state.Seed("packingPunnetDeletions").Add(new JsonObject { ["orgCode"] = orgCode, ["packingPunnetId"] = punnet["packingPunnetId"]!.DeepClone(), ["deletedAt"] = ToJson(DateTimeOffset.Now) });
        }
    }

    /// <summary>The farm's trays of a punnet type scanned at a moment.</summary>
    static JsonObject[] TraysScanned(FarmApiState state, string orgCode, DateTime packedAt, int punnetTypeId) =>
        FarmRows(state, orgCode, "packedTrays").Where(t => (DateTime)t["packedAt"]! == packedAt && (int)t["punnetTypeId"]! == punnetTypeId).ToArray();
}
