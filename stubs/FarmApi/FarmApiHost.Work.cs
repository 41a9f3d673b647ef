// Stands in for the farm REST API's work paths that 004's Work, Setup and Barcodes screens read through 001's
// queries and 008's work queries: a farm's consolidated timesheets (listed and filtered, deleted, possible
// midnight clock-offs, and the lunch a SetLunchTimeCommand sets) and the locations worked in a period; custom
// piece-work batches by week or id (and the batch an AddPiecemealBatchCommand adds); work details by kind; live
// pay items (protobuf); the packing punnet movements by week, period, change time and deletion, packed against
// sold and packer totals; the punnet-type base rates, runner growers, warning types and block boundary
// previews (and the Blocks setup page's planned periods and boundary moves, applied to the blocks and their
// records); 008's timesheet snapshot and report bundle of the organisations asked for; and the hosted-work
// scan, validation and import commands queued from the Host farms screen, their results in the command log.
// It applies what those screens change, as app commands or as events arriving over the bus: timesheet rows
// edited, deleted, restored, matched across midnight and submitted in a batch; piece-work batches added,
// approved, edited and deleted and their records deleted; the Setup lists (fields, cultivars, activities,
// warning types, locations, custom deductions and accounts, punnet types and their base rates, tray
// definitions); saved settings; the punnet issue openings, issues and closings; and imported work deleted.
// Each answers from the seed (seed/work.json and the lists of farmapi-seed.json), filtered by the request and
// the farm (FarmOf) where rows carry an orgCode.
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using TalredexJsonSerializer = Talredex.TalredexJsonSerializer;
using Talredex.Work;
using Talredex.Work.Activity;
using Talredex.Work.Reports;
using Talredex.Work.Time;
using Talredex.Work.Timesheets;
using Yummy.Serialisation;
using Yummy.Work.Reporting;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapWorkRoutes(WebApplication app, FarmApiState state)
    {
        // 001's timesheet reads: the farm's records whose work date is in [start, end) as the
        // client's clock reads the bounds, by employee, activity and station when asked.
        app.MapGet("/work/timesheet/{start}/{end}", (HttpContext context, DateTimeOffset start, DateTimeOffset end, int? employeeId, int? activityId, string? station) =>
            Results.Json(Timesheets(state, context, start, end, deleted: false)
                .Where(t => (employeeId is null || (int)t["employeeId"]! == employeeId) && (activityId is null || (int)t["activityId"]! == activityId)
                    && (station is null || Same(t["stationName"], station)))
                .ToArray()));

        app.MapGet("/work/timesheet/deleted/{start}/{end}", (HttpContext context, DateTimeOffset start, DateTimeOffset end) =>
            Results.Json(Timesheets(state, context, start, end, deleted: true).ToArray()));

        // The records left open on the work date, each with the open records of the same employee
        // that start after it, up to maxHours later: clock-offs made after midnight.
        app.MapGet("/work/timesheet/midnightmatches/{workDate}/{maxHours:int}", (HttpContext context, DateTime workDate, int maxHours) =>
            Results.Json(MidnightMatches(Rows(state, context, "timesheets"), workDate, maxHours).SelectMany(m => m.Matches.Prepend(m.Record)).Distinct().ToArray()));

        // The locations the farm's timesheets were worked at from start to end.
        app.MapGet("/location/active/{start}/{end}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(Rows(state, context, "timesheets")
                .Where(t => !(bool)t["deleted"]! && (DateTime)t["workDate"]! >= start.Date && (DateTime)t["workDate"]! <= end.Date && t["locationId"] is not null)
                .Select(t => (int)t["locationId"]!).Distinct().Order().ToArray()));

        app.MapGet("/work/piecework/batches/week/{weekStart}", (HttpContext context, DateTime weekStart) =>
            Results.Json(Rows(state, context, "pieceworkBatches").Where(b => (DateTime)b["workDate"]! >= weekStart.Date && (DateTime)b["workDate"]! < weekStart.Date.AddDays(7)).ToArray()));

        app.MapGet("/work/piecework/batch/{batchId:guid}", (HttpContext context, Guid batchId) =>
            Rows(state, context, "pieceworkBatches").FirstOrDefault(b => (Guid)b["batchId"]! == batchId) is JsonNode batch ? Results.Json(batch) : Results.NotFound());

        // The work reporter's rows of a kind (pickpay, hourly, piece) from start to end; a
        // collapsed period, employee or rate adds up the rows (and unit quantities) that then match.
        app.MapGet("/work/detail/{kind}/{start}/{end}", (HttpContext context, string kind, DateTime start, DateTime end, bool collapsePeriod, bool collapseEmployeeId, bool collapseRate) =>
        {
            if (state.SeedObject("workDetails")[kind] is not JsonArray details) return Results.NotFound();
            var rows = details.Where(d => Same(d!["orgCode"], FarmOf(context)) && (DateTime)d["workDate"]! >= start.Date && (DateTime)d["workDate"]! <= end.Date);
            return Results.Json(rows.GroupBy(d => (Date: collapsePeriod ? start.Date : (DateTime)d!["workDate"]!, Division: (string?)d!["divisionCode"], Location: (int?)d["locationId"], Activity: (int)d["activityId"]!, Employee: collapseEmployeeId ? 0 : (int)d["employeeId"]!))
                .Select(g => new JsonObject
                {
                    ["workDate"] = g.Key.Date, ["divisionCode"] = g.Key.Division, ["locationId"] = g.Key.Location, ["activityId"] = g.Key.Activity, ["employeeId"] = g.Key.Employee,
                    ["hours"] = g.Sum(d => (decimal)d!["hours"]!),
                    ["units"] = new JsonArray(g.SelectMany(d => d!["units"]!.AsArray())
                        .GroupBy(u => ((string)u!["item1"]!, (string)u["item2"]!, collapseRate ? null : (decimal?)u["item4"]))
                        .Select(u => (JsonNode)new JsonObject { ["item1"] = u.Key.Item1, ["item2"] = u.Key.Item2, ["item3"] = u.Sum(x => (decimal)x!["item3"]!), ["item4"] = u.Key.Item3 })
                        .ToArray())
                }).ToArray());
        });

        // Live pay items of the period (and contractor) as protobuf bytes of 011's PayItem.
        app.MapGet("/payroll/payitemslive/{start}/{end}/{contractorId:int?}", (HttpContext context, DateTime start, DateTime end, int? contractorId) =>
            Result(Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(Rows(state, context, "livePayItems")
                .Where(p => (DateTime)p["workDate"]! >= start.Date && (DateTime)p["workDate"]! <= end.Date && (contractorId is null || (int)p["contractorId"]! == contractorId))
                .Select(p => new Yummy.Payroll.PayItem((int)p["contractorId"]!, (int)p["employeeId"]!, (int?)p["sessionId"], (DateTime?)p["workDate"], (int)p["payItemTypeId"]!,
                    (int?)p["activityId"], (int?)p["locationId"], (string)p["description"]!, (string)p["unitName"]!, (string)p["unitMeasure"]!, (decimal?)p["quantity"], (decimal?)p["rate"],
                    (decimal)p["amount"]!, (decimal?)p["hoursWorked"]))
                .ToList())));

        // Packing punnet movements: a week's and a period's (issued in [start, end)), those
        // changed (or, with no change time, issued) since a time and issued since the window
        // start, and those deleted since a time (protobuf bytes of their guids, as the sync reads
        // them).
        app.MapGet("/punnetissue/packingpunnetweek/{weekStart}", (HttpContext context, DateTime weekStart) =>
            Result(Punnets(state, context, weekStart.Date, weekStart.Date.AddDays(7)).ToArray()));

        app.MapGet("/punnetissue/packingpunnetperiod/{start}/{end}", (HttpContext context, DateTime start, DateTime end) =>
            Result(Punnets(state, context, start.Date, end.Date).ToArray()));

        app.MapGet("/punnetissue/pullchanges/{since}/{offset:double}/{windowStart}", (HttpContext context, DateTime since, double offset, DateTime windowStart) =>
            Result(Punnets(state, context, windowStart, DateTime.MaxValue)
                .Where(p => (p["modifiedAt"] is JsonNode modified ? DateTimeOffset.Parse((string)modified!) : (DateTime)p["issuedAt"]!) >= new DateTimeOffset(since, TimeSpan.FromHours(offset))).ToArray()));

        app.MapGet("/punnetissue/deletions/{since}/{offset:double}", (HttpContext context, DateTime since, double offset) =>
            Results.Json(Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(Rows(state, context, "packingPunnetDeletions")
                .Where(d => DateTimeOffset.Parse((string)d["deletedAt"]!) >= new DateTimeOffset(since, TimeSpan.FromHours(offset)))
                .Select(d => (Guid)d["packingPunnetId"]!).ToList())));

        // Per punnet type, the punnets packed in the week (each packer's opening and issues less
        // closing) against those sold in it.
        app.MapGet("/punnetissue/comparetosold/{weekStart}", (HttpContext context, DateTime weekStart) =>
        {
            var packed = Packed(Punnets(state, context, weekStart.Date, weekStart.Date.AddDays(7)));
            var sold = Rows(state, context, "punnetsSold").Where(s => (DateTime)s["saleDate"]! >= weekStart.Date && (DateTime)s["saleDate"]! < weekStart.Date.AddDays(7)).ToArray();
            return Results.Json(packed.Select(p => p.PunnetTypeId).Concat(sold.Select(s => (int)s["punnetTypeId"]!)).Distinct().Order().Select(type =>
            {
                var (packedCount, soldCount) = (packed.Where(p => p.PunnetTypeId == type).Sum(p => p.Count), sold.Where(s => (int)s["punnetTypeId"]! == type).Sum(s => (int)s["quantity"]!));
                return new
                {
                    punnetTypeId = type, punnetType = (string?)state.Seed("punnetTypes").FirstOrDefault(t => (int)t!["punnetTypeId"]! == type)?["description"] ?? type.ToString(),
                    packed = packedCount, sold = soldCount, difference = packedCount - soldCount
                };
            }).ToArray());
        });

        // Each packer's punnets packed per type over the period, and the last day worked.
        app.MapGet("/punnetissue/totals/{start}/{end}", (HttpContext context, DateTime start, DateTime end) =>
        {
            var punnets = Punnets(state, context, start.Date, end.Date.AddDays(1)).ToArray();
            return Result(Packed(punnets).GroupBy(p => p.EmployeeId).Select(g => new JsonObject
            {
                ["employeeId"] = g.Key,
                ["punnetPackTotals"] = new JsonArray(g.GroupBy(p => p.PunnetTypeId).Select(t => (JsonNode)new JsonObject { ["item1"] = t.Key, ["item2"] = t.Sum(p => p.Count) }).ToArray()),
                ["lastWorkPeriod"] = punnets.Where(p => (int)p["employeeId"]! == g.Key).Max(p => ((DateTime)p["issuedAt"]!).Date)
            }).ToArray());
        });

        // Each punnet type's base rate in effect today.
        app.MapGet("/punnettype/baserates", (HttpContext context) =>
            Result(Rows(state, context, "punnetTypeBaseRates").Where(r => (DateTime)r["effectiveDate"]! <= DateTime.Today)
                .GroupBy(r => (int)r["punnetTypeId"]!).Select(g => g.MaxBy(r => (DateTime)r["effectiveDate"]!)).ToArray()));

        app.MapGet("/runnergrower/all", (HttpContext context) => Results.Json(Rows(state, context, "runnerGrowers").ToArray()));

        app.MapGet("/performance/warningtypes", (HttpContext context) => Results.Json(Rows(state, context, "warningTypes").ToArray()));

        app.MapGet("/block/boundary-preview/{previousBlockId:int}/{targetBlockId:int}/{proposed}", (HttpContext context, int previousBlockId, int targetBlockId, DateTime proposed) =>
            BoundaryPreview(state, FarmOf(context), previousBlockId, targetBlockId, proposed.Date) is { } preview
                ? Result(preview)
                : Results.Json(new { success = false, message = $"Block {previousBlockId} or {targetBlockId} was not found.", result = (object?)null }));

        // 008's timesheets of the organisations asked for (the home one included), as each
        // organisation's records of the dates (deleted ones when asked) with their summaries.
        app.MapPost("/work/timesheets/snapshot", (WorkTimesheetRequest request) =>
        {
            var hosts = state.Organisations(JsonSerializer.SerializeToNode(request, TalredexJsonSerializer.Options)!.AsObject())
                .Select(o => (Organisation: new OrganisationDisplay { Code = (string)o["code"]!, Name = (string)o["name"]! }, Records: TimesheetRecords(state, (string)o["code"]!, request).ToArray()))
                .ToArray();
            var records = hosts.SelectMany(h => h.Records).ToArray();
            return Ok(new WorkTimesheetSnapshot
            {
                StartDate = request.StartDate, EndDate = request.EndDate, Records = records, Summary = WorkTimesheetSummaryAssembler.FromRecords(records),
                Hosts = hosts.Select(h => new WorkTimesheetHostSnapshot
                {
                    Organisation = h.Organisation, Status = h.Records.Length == 0 ? WorkTimesheetHostStatus.NoRecords : WorkTimesheetHostStatus.Loaded,
                    Summary = WorkTimesheetSummaryAssembler.FromRecords(h.Records)
                }).ToArray()
            });
        });

        app.MapPost("/work/reports/artifacts/bundle", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Results.File(ReportBundle(state, body), "application/zip", $"work-report-{body["startDate"]}.zip");
        });

        // Lunch set on the Timesheet screen's rows, which its next load reads, and on the
        // Performance sessions' workers' time rows.
        state.Appliers["SetLunchTimeCommand"] = (command, orgCode) =>
        {
            var ids = command["recordIds"]!.AsArray().Select(id => (int)id!).ToHashSet();
            foreach (var timesheet in state.Seed("timesheets").Where(t => Same(t!["orgCode"], orgCode) && ids.Contains((int)t["timesheetRecordId"]!)))
                timesheet!["lunchTime"] = (float)command["lunchTime"]!;
            var lunch = FromJson<Yummy.Work.SetLunchTimeCommand>(command).Accept();
            return ApplyToTimes(state, orgCode, null, worker => worker.Apply(lunch));
        };

        // A piece-work batch added from the Piece work screen, which reads it back by id.
        state.Appliers["AddPiecemealBatchCommand"] = (command, orgCode) =>
        {
            PutBatch(state, command["batch"]!.AsObject(), orgCode);
            return null;
        };

        // The Blocks setup page's next periods: each source block ends where its field's new block
        // starts, unless the field already has a block from that date; values left empty are the
        // source block's.
        state.Appliers["PlanNextBlockPeriodsCommand"] = (command, orgCode) =>
        {
            var plan = FromJson<Yummy.Agronomy.PlanNextBlockPeriodsCommand>(command);
            var blocks = state.Seed("blocks");
            foreach (var item in plan.Items)
            {
                var source = FarmRows(state, orgCode, "blocks").FirstOrDefault(b => (int)b["blockId"]! == item.SourceBlockId) ?? throw new InvalidOperationException($"Block {item.SourceBlockId} was not found.");
                if (FarmRows(state, orgCode, "blocks").Any(b => (int)b["fieldNumber"]! == item.FieldNumber && (DateTime)b["effectiveDate"]! == plan.TargetEffectiveDate.Date)) continue;
                (source["expiryDate"], source["modifiedAt"]) = (ToJson(plan.TargetEffectiveDate.Date), ToJson(DateTimeOffset.Now));
                var values = item.Values;
                blocks.Add(ToJson(new
                {
                    orgCode, blockId = blocks.Max(b => (int)b!["blockId"]!) + 1, fieldNumber = item.FieldNumber, name = values.Name,
                    effectiveDate = plan.TargetEffectiveDate.Date, expiryDate = plan.TargetExpiryDate?.Date, locationId = values.LocationId, cultivarGuid = values.CultivarGuid,
                    plantCount = values.PlantCount > 0 ? values.PlantCount : (int?)source["plantCount"], plantedAt = values.PlantedAt ?? (DateTime?)source["plantedAt"],
                    growerId = values.GrowerId ?? (Guid?)source["growerId"], area = values.Area > 0 ? values.Area : (float?)source["area"],
                    locationName = (string?)state.Seed("locations").FirstOrDefault(l => (int)l!["id"]! == values.LocationId)?["name"], modifiedAt = DateTimeOffset.Now
                }));
            }
            return null;
        };

        // A boundary moved as its preview shows, refused while the preview has blockers: the
        // previous block ends and the target starts on the new date, and the records between the
        // two dates change block.
        state.Appliers["AdjustBlockBoundaryCommand"] = (command, orgCode) =>
        {
            var adjust = FromJson<Yummy.Agronomy.AdjustBlockBoundaryCommand>(command);
            var preview = BoundaryPreview(state, orgCode, adjust.PreviousBlockId, adjust.TargetBlockId, adjust.ProposedBoundary.Date) ?? throw new InvalidOperationException($"Block {adjust.PreviousBlockId} or {adjust.TargetBlockId} was not found.");
            if (preview.CurrentBoundary != adjust.ExpectedBoundary.Date) throw new InvalidOperationException($"The boundary is {preview.CurrentBoundary:d}, not {adjust.ExpectedBoundary:d}.");
            if (preview.Blockers.Count > 0) throw new InvalidOperationException(string.Join(" ", preview.Blockers));
            foreach (var block in state.Seed("blocks").Where(b => (int)b!["blockId"]! == adjust.PreviousBlockId || (int)b!["blockId"]! == adjust.TargetBlockId))
            {
                block![(int)block["blockId"]! == adjust.PreviousBlockId ? "expiryDate" : "effectiveDate"] = ToJson(preview.ProposedBoundary);
                block["modifiedAt"] = ToJson(DateTimeOffset.Now);
            }
            foreach (var record in FarmRows(state, orgCode, "blockRecords").Where(r => (int)r["blockId"]! == preview.SourceBlockId && (DateTime)r["workDate"]! >= preview.TransferFrom && (DateTime)r["workDate"]! <= preview.TransferTo))
                record["blockId"] = preview.DestinationBlockId;
            return null;
        };

        // The Host farms screen's queued commands, worked out from the host's candidate sessions
        // and their rows: a scan and a validation log their results; an import marks the
        // importable sessions imported, as the import candidates then read.
        state.Appliers["ScanHostedWorkImportCommand"] = (command, _) =>
        {
            var scan = command.Deserialize<ScanHostedWorkImportCommand>(TalredexJsonSerializer.Options)!;
            var result = HostedScan(state, scan.MessageGuid, scan.HomeDb, scan.HostDb, scan.EmployerId, scan.StartDate, scan.EndDate, scan.SourceSessionId, scan.SourceTable, scan.SourceEmployeeId, scan.StrictPerfectImport);
            return new CommandOutcome(JsonSerializer.SerializeToNode(result, TalredexJsonSerializer.Options), nameof(HostedWorkImportScanResult), "ScanResult");
        };

        state.Appliers["ValidateHostedWorkCommand"] = (command, _) =>
        {
            var validate = command.Deserialize<ValidateHostedWorkCommand>(TalredexJsonSerializer.Options)!;
            var issues = HostedSessions(state, validate.HomeDb, validate.HostDb, validate.EmployerId, validate.StartDate, validate.EndDate, null, null)
                .SelectMany(c => HostedRows(state, c, null).Select(r => (Candidate: c, Row: r)))
                .GroupBy(w => (int)w.Row["employeeId"]!)
                .SelectMany(g =>
                {
                    var (row, session) = (g.First().Row, g.First().Candidate["session"]!);
                    var (workerId, homeEmployeeId, name) = ((long?)row["workerId"], (int?)row["homeEmployeeId"], (string)row["employeeName"]!);
                    return new[]
                    {
                        workerId is null ? new HostedWorkValidationIssue(HostedWorkValidationIssueKind.MissingHostWorkerId, $"{name} has no worker id at {validate.HostDb}.", g.Key, null, (int?)session["sessionId"], null, (DateTime)session["workDate"]!, EmployeeName: name) : null,
                        homeEmployeeId is null ? new HostedWorkValidationIssue(HostedWorkValidationIssueKind.MissingHomeEmployee, $"{name} has no employee at {validate.HomeDb}.", g.Key, workerId, (int?)session["sessionId"], null, (DateTime)session["workDate"]!, EmployeeName: name) : null
                    }.OfType<HostedWorkValidationIssue>();
                }).ToArray();
            var result = new HostedWorkValidationResult(validate.HomeDb, validate.HostDb, validate.EmployerId, validate.StartDate, validate.EndDate, DateTime.Today, issues, []);
            return new CommandOutcome(JsonSerializer.SerializeToNode(result, TalredexJsonSerializer.Options), nameof(HostedWorkValidationResult));
        };

        state.Appliers["ImportWorkFromHostCommand"] = (command, _) =>
        {
            var import = command.Deserialize<ImportWorkFromHostCommand>(TalredexJsonSerializer.Options)!;
            var scan = HostedScan(state, import.MessageGuid, import.HomeDb, import.HostDb, import.EmployerId, import.StartDate, import.EndDate, import.SourceSessionId, import.SourceTable, null, strict: false);
            var importable = scan.Sessions.Where(s => !s.AlreadyImported && s.Readiness != HostedWorkScanReadiness.Blocked).Select(s => s.SourceSessionId).ToHashSet();
            if (importable.Count == 0) throw new InvalidOperationException($"No importable sessions from {import.HostDb} from {import.StartDate:d} to {import.EndDate:d}.");
            var nextId = state.Seed("hostedWorkCandidates").Max(c => (int?)c!["importedSessionId"]) ?? 7000;
            foreach (var candidate in HostedSessions(state, import.HomeDb, import.HostDb, import.EmployerId, import.StartDate, import.EndDate, import.SourceSessionId, import.SourceTable)
                         .Where(c => importable.Contains((int?)c["session"]!["sessionId"])))
            {
                candidate["status"] = (int)HostedWorkImportStatus.Imported;
                candidate["importedSessionId"] = ++nextId;
                candidate["importedSessionCount"] = 1;
            }
            return new CommandOutcome(JsonSerializer.SerializeToNode(import.Accept(), TalredexJsonSerializer.Options), nameof(HostWorkImportedEvent));
        };

        // A delete of imported work (a week's, or one session's) puts the host's sessions back to not imported.
        state.Appliers["DeleteImportedWorkCommand"] = (command, _) =>
        {
            var delete = command.Deserialize<DeleteImportedWorkCommand>(TalredexJsonSerializer.Options)!;
            foreach (var candidate in HostedSessions(state, delete.HomeDb, delete.HostDb, delete.EmployerId, delete.StartDate, delete.EndDate, delete.SourceSessionId, delete.SourceTable))
            {
                candidate["status"] = (int)HostedWorkImportStatus.NotImported;
                candidate["importedSessionId"] = null;
                candidate["importedSessionCount"] = 0;
            }
            return new CommandOutcome(JsonSerializer.SerializeToNode(delete.Accept(), TalredexJsonSerializer.Options), nameof(ImportedWorkDeletedEvent));
        };

        MapWorkAppliers(state);
    }

    /// <summary>
    /// The Timesheet, Piece work, Setup and Punnet issue screens' changes (app commands, and events over the bus),
    /// each kept in the seed list whose read shows it. Where a screen sends a command and then the event of the same
    /// change, the command makes the change and the event is only kept.
    /// </summary>
    static void MapWorkAppliers(FarmApiState state)
    {
        void Apply(string type, Action<JsonObject, string> apply) => state.Appliers[type] = (data, orgCode) => { apply(data, orgCode); return null; };

        // Timesheet rows: an edit or delete (events), a restore, midnight clock-offs matched (the open record
        // finishes when the next one starts, which was the clock-off) and a submitted batch (a row each).
        Apply("WorkRecordChangedEvent", (changed, orgCode) =>
        {
            foreach (var t in Timesheet(state, orgCode, changed))
                foreach (var name in new[] { "startTime", "finishTime", "lunchTime", "activityId", "locationId" })
                    t[name] = changed[name]?.DeepClone();
        });
        Apply("WorkRecordDeletedEvent", (deleted, orgCode) => { foreach (var t in Timesheet(state, orgCode, deleted)) t["deleted"] = true; });
        Apply("RestoreWorkRecordCommand", (restore, orgCode) => { foreach (var t in Timesheet(state, orgCode, restore)) t["deleted"] = false; });
        Apply("MatchMidnightClockOffsCommand", (match, orgCode) =>
        {
            foreach (var (record, matches) in MidnightMatches(FarmRows(state, orgCode, "timesheets"), (DateTime)match["workDate"]!, (double)match["maximumWorkHours"]!).ToArray())
            {
                record["finishTime"] = matches[0]["startTime"]!.DeepClone();
                matches[0]["deleted"] = true;
            }
        });
        Apply("SubmitTimesheetRecordsCommand", (submit, orgCode) =>
        {
            var (start, activity) = (DateTimeOffset.Parse((string)submit["startedAt"]!), state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == (int)submit["activityId"]!));
            foreach (var employeeId in submit["employeeIds"]!.AsArray().Select(e => (int)e!))
            {
                var employee = state.Seed("employeeSummaries").FirstOrDefault(e => (int)e!["employeeId"]! == employeeId);
                Put(state, "timesheets", orgCode, _ => false, new JsonObject
                {
                    ["timesheetRecordId"] = NextId(state, "timesheets", "timesheetRecordId"), ["employeeId"] = employeeId,
                    ["employeeName"] = $"{employee?["firstName"]} {employee?["lastName"]}".Trim(), ["workDate"] = start.Date.ToString("s"),
                    ["startTime"] = submit["startedAt"]!.DeepClone(), ["finishTime"] = submit["finishedAt"]!.DeepClone(), ["lunchTime"] = submit["lunchTime"]!.DeepClone(),
                    ["activityId"] = submit["activityId"]!.DeepClone(), ["locationId"] = submit["locationId"]?.DeepClone(), ["stationName"] = null,
                    ["isPiecemeal"] = (bool?)activity?["isPiecemeal"] ?? false, ["deleted"] = false
                });
            }
        });

        // Piece-work batches: approved, edited (its new records get ids), deleted, and a record deleted.
        bool SameBatch(JsonObject b, JsonNode? batchId) => (Guid)b["batchId"]! == (Guid)batchId!;
        Apply("ApprovePiecemealBatchCommand", (approve, orgCode) => { foreach (var b in FarmRows(state, orgCode, "pieceworkBatches").Where(b => SameBatch(b, approve["batch"]!["batchId"]))) b["isApproved"] = true; });
        Apply("EditPiecemealBatchCommand", (edit, orgCode) => PutBatch(state, edit["batch"]!.AsObject(), orgCode));
        Apply("DeletePiecemealBatchCommand", (delete, orgCode) => Put(state, "pieceworkBatches", orgCode, b => SameBatch(b, delete["batch"]!["batchId"]), null));
        Apply("DeletePiecemealRecordCommand", (delete, orgCode) =>
        {
            foreach (var records in FarmRows(state, orgCode, "pieceworkBatches").Where(b => SameBatch(b, delete["batchId"])).Select(b => b["records"]!.AsArray()))
                foreach (var record in records.Where(r => (int)r!["id"]! == (int)delete["record"]!["id"]!).ToArray()) records.Remove(record);
        });

        // Setup lists. Fields are a season's (the current summaries follow the years they hold); a migration copies
        // the chosen fields to the next season.
        bool SameField(JsonObject f, JsonNode field) => (int)f["fieldYear"]! == (int)field["fieldYear"]! && (int)f["fieldNumber"]! == (int)field["fieldNumber"]!;
        void PutField(string orgCode, JsonNode key, JsonNode? field)
        {
            Put(state, "fields", orgCode, f => SameField(f, key), field);
            if (field is null || FarmRows(state, orgCode, "fieldSummaries").Any(f => (int)f["fieldYear"]! == (int)field["fieldYear"]!))
                Put(state, "fieldSummaries", orgCode, f => SameField(f, key), field);
        }
        Apply("AddFieldCommand", (add, orgCode) => PutField(orgCode, add["field"]!, add["field"]));
        Apply("EditFieldCommand", (edit, orgCode) => PutField(orgCode, edit["oldFieldData"]!, edit["newFieldData"]));
        Apply("DeleteFieldCommand", (delete, orgCode) => PutField(orgCode, delete["field"]!, null));
        Apply("MigrateFieldsCommand", (migrate, orgCode) =>
        {
            var (year, numbers) = ((int)migrate["year"]!, migrate["fields"]!.AsArray().Select(n => (int)n!).ToHashSet());
            foreach (var field in FarmRows(state, orgCode, "fields").Where(f => (int)f["fieldYear"]! == year && numbers.Contains((int)f["fieldNumber"]!)).ToArray())
            {
                var next = field.DeepClone().AsObject();
                next["fieldYear"] = year + 1;
                if (!FarmRows(state, orgCode, "fields").Any(f => SameField(f, next))) PutField(orgCode, next, next);
            }
        });

        // Cultivars and activities: an added one gets the next id; the rest are kept by guid or id.
        Apply("AddCultivarCommand", (add, orgCode) => Put(state, "cultivars", orgCode, _ => false, With(add["cultivar"]!, "cultivarId", NextId(state, "cultivars", "cultivarId"))));
        Apply("EditCultivarCommand", (edit, orgCode) => Put(state, "cultivars", orgCode, c => Same(c["cultivarGuid"], (string?)edit["oldCultivar"]!["cultivarGuid"]), edit["newCultivar"]));
        Apply("DeleteCultivarCommand", (delete, orgCode) => Put(state, "cultivars", orgCode, c => Same(c["cultivarGuid"], (string?)delete["cultivar"]!["cultivarGuid"]), null));
        Apply("AddActivityCommand", (add, orgCode) => Put(state, "activities", orgCode, _ => false, With(add["activity"]!, "id", NextId(state, "activities", "id"))));
        Apply("EditActivityCommand", (edit, orgCode) => Put(state, "activities", orgCode, a => (int)a["id"]! == (int)edit["oldActivity"]!["id"]!, edit["newActivity"]));
        Apply("DeleteActivityCommand", (delete, orgCode) => Put(state, "activities", orgCode, a => (int)a["id"]! == (int)delete["activity"]!["id"]!, null));

        // Warning types, locations (archived and brought back, never deleted) and the custom deductions and
        // accounts of the pay item types.
        Apply("AddWarningTypeCommand", (add, orgCode) => Put(state, "warningTypes", orgCode, _ => false, With(add["warningType"]!, "id", NextId(state, "warningTypes", "id"))));
        Apply("EditWarningTypeCommand", (edit, orgCode) => Put(state, "warningTypes", orgCode, w => (int)w["id"]! == (int)edit["oldWarningType"]!["id"]!, edit["newWarningType"]));
        Apply("DeleteWarningTypeCommand", (delete, orgCode) => Put(state, "warningTypes", orgCode, w => (int)w["id"]! == (int)delete["warningType"]!["id"]!, null));
        Apply("CreateLocationCommand", (create, orgCode) => Put(state, "locations", orgCode, _ => false, new JsonObject
        {
            ["id"] = NextId(state, "locations", "id"), ["name"] = create["locationName"]!.DeepClone(), ["timezone"] = create["timezone"]?.DeepClone(), ["region"] = create["region"]?.DeepClone(),
            ["state"] = create["state"]?.DeepClone(), ["costCentreCode"] = create["costCentreCode"]?.DeepClone(), ["archived"] = false
        }));
        Apply("UpdateLocationCommand", (update, orgCode) =>
        {
            foreach (var location in FarmRows(state, orgCode, "locations").Where(l => (int)l["id"]! == (int)update["locationId"]!))
                foreach (var (name, from) in new[] { ("name", "locationName"), ("timezone", "timezone"), ("region", "region"), ("state", "state"), ("costCentreCode", "costCentreCode") })
                    location[name] = update[from]?.DeepClone();
        });
        void Archive(string list, string orgCode, JsonNode id, bool archived) { foreach (var row in FarmRows(state, orgCode, list).Where(r => (int)r["id"]! == (int)id)) row["archived"] = archived; }
        Apply("ArchiveLocationCommand", (archive, orgCode) => Archive("locations", orgCode, archive["locationId"]!, true));
        Apply("ExhumeLocationCommand", (exhume, orgCode) => Archive("locations", orgCode, exhume["locationId"]!, false));
        Apply("AddCustomDeductionCommand", (add, orgCode) => Put(state, "payslipItemTypes", orgCode, _ => false, new JsonObject
        {
            ["id"] = NextId(state, "payslipItemTypes", "id"), ["description"] = add["description"]!.DeepClone(), ["archived"] = false, ["isCustom"] = true
        }));
        Apply("RenameAccountCommand", (rename, orgCode) =>
        {
            foreach (var type in FarmRows(state, orgCode, "payslipItemTypes").Where(t => (int)t["id"]! == (int)rename["accountId"]!)) type["description"] = rename["newName"]!.DeepClone();
        });
        Apply("ArchiveAccountCommand", (archive, orgCode) => Archive("payslipItemTypes", orgCode, archive["accountId"]!, (bool)archive["archive"]!));

        // Punnet types and their base rates (a rate set again for the same day replaces that day's), and tray definitions.
        Apply("CreatePunnetTypeCommand", (create, orgCode) => Put(state, "punnetTypes", orgCode, _ => false, With(create["punnetType"]!, "punnetTypeId", NextId(state, "punnetTypes", "punnetTypeId"))));
        Apply("UpdatePunnetTypeInfoCommand", (update, orgCode) => Put(state, "punnetTypes", orgCode, p => (int)p["punnetTypeId"]! == (int)update["oldPunnetType"]!["punnetTypeId"]!, update["newPunnetType"]));
        Apply("DeletePunnetTypeCommand", (delete, orgCode) => Put(state, "punnetTypes", orgCode, p => (int)p["punnetTypeId"]! == (int)delete["punnetType"]!["punnetTypeId"]!, null));
        Apply("SetPunnetTypeBaseRateCommand", (rate, orgCode) =>
        {
            var (type, day) = ((int)rate["punnetTypeId"]!, ((DateTime)rate["effectiveDate"]!).Date);
            var rates = FarmRows(state, orgCode, "punnetTypeBaseRates").Where(r => (int)r["punnetTypeId"]! == type).ToArray();
            Put(state, "punnetTypeBaseRates", orgCode, r => (int)r["punnetTypeId"]! == type && (DateTime)r["effectiveDate"]! == day, new JsonObject
            {
                ["punnetTypeId"] = type, ["rate"] = rate["rate"]!.DeepClone(), ["effectiveDate"] = day.ToString("s"),
                ["payBy"] = (int?)rates.MaxBy(r => (DateTime)r["effectiveDate"]!)?["payBy"] ?? 1
            });
        });
        Apply("UpdateTrayDefinitionCommand", (update, orgCode) => Put(state, "trayDefinitions", orgCode, t => (int)t["id"]! == (int)update["trayDefinition"]!["id"]!, update["trayDefinition"]));

        // Settings saved (Myob mappings, performance screens) in force from their date; a second save of a key on
        // the same date replaces the first.
        Apply("SettingsSavedEvent", (saved, orgCode) =>
        {
            var date = ((DateTime)saved["effectiveDate"]!).Date;
            foreach (var (key, value) in saved["settings"]!.AsArray().Select(s => ((string)s!["item1"]!, s["item2"]!.DeepClone())))
            {
                var domain = Yummy.App.GlobalAppSettings.GetAllKnownSettings().FirstOrDefault(i => i.Key == key)?.Domain == Yummy.App.ApplicationDomain.Global ? "global" : "fms";
                Put(state, "appSettings", orgCode, s => (string?)s["domain"] == domain && (string?)s["key"] == key && (DateTime)s["effectiveDate"]! == date,
                    new JsonObject { ["domain"] = domain, ["key"] = key, ["effectiveDate"] = date.ToString("s"), ["value"] = value });
            }
        });

        // A packer's opening, issue or closing as the punnet movement that the punnet issue reads list, dated for
        // the change pulls when it arrived.
        foreach (var type in new[] { typeof(Yummy.Packing.PunnetIssue.PunnetBalanceOpenedEvent), typeof(Yummy.Packing.PunnetIssue.PunnetsIssuedEvent), typeof(Yummy.Packing.PunnetIssue.PunnetBalanceClosedEvent) })
            Apply(type.Name, (data, orgCode) =>
            {
                var message = (Yummy.Types.IYummyEvent)Newtonsoft.Json.JsonConvert.DeserializeObject(data.ToJsonString(), type, Utils.JsonSettings)!;
                var punnet = Yummy.Packing.PunnetIssue.PackingPunnet.From(message.Envelop(orgCode, "", ""));
                var row = JsonNode.Parse(JsonSerializer.Serialize(new
                {
                    punnet.PackingPunnetId, punnet.EmployeeId, IssuedAt = punnet.IssuedAt.ToString("s"), punnet.Username, punnet.PunnetTypeId, punnet.Quantity, punnet.IsBalance, punnet.IsOpen,
                    punnet.LocationId, ModifiedAt = DateTimeOffset.Now
                }, JsonSerializerOptions.Web))!;
                Put(state, "packingPunnets", orgCode, p => (Guid)p["packingPunnetId"]! == punnet.PackingPunnetId, row);
            });
    }

    /// <summary>The farm's rows of a seed list: those of its orgCode, and those that carry none.</summary>
    static IEnumerable<JsonObject> Rows(FarmApiState state, HttpContext context, string name) =>
        state.Seed(name).Select(r => r!.AsObject()).Where(r => r["orgCode"] is null || Same(r["orgCode"], FarmOf(context)));

    /// <summary>A farm's rows of a seed list, as Rows gives them for a request.</summary>
    static IEnumerable<JsonObject> FarmRows(FarmApiState state, string orgCode, string name) =>
        state.Seed(name).Select(r => r!.AsObject()).Where(r => r["orgCode"] is null || Same(r["orgCode"], orgCode));

    /// <summary>
    /// Puts a row, with the farm's orgCode, in the place of the farm's rows of a seed list that match (at the end
    /// when none does); a null row only removes them.
    /// </summary>
    static void Put(FarmApiState state, string name, string orgCode, Func<JsonObject, bool> match, JsonNode? row)
    {
        var list = state.Seed(name);
        var old = FarmRows(state, orgCode, name).Where(match).ToArray();
        var at = old.Length == 0 ? list.Count : list.IndexOf(old[0]);
        foreach (var r in old) list.Remove(r);
        if (row is null) return;
        // Parsed again, so that each value reads as the seeded ones do (a date from its text).
        var added = JsonNode.Parse(row.ToJsonString())!.AsObject();
        added["orgCode"] = orgCode;
        list.Insert(at, added);
    }

    static JsonObject With(JsonNode row, string name, JsonNode value)
    {
        var copy = row.DeepClone().AsObject();
        copy[name] = value;
        return copy;
    }

    static int NextId(FarmApiState state, string name, string id) => (state.Seed(name).Max(r => (int?)r![id]) ?? 0) + 1;

    static IEnumerable<JsonObject> Timesheet(FarmApiState state, string orgCode, JsonObject change) =>
        FarmRows(state, orgCode, "timesheets").Where(t => (int)t["timesheetRecordId"]! == (int)change["timesheetRecordId"]!);

    /// <summary>
    /// A piece-work batch kept as sent in the place of its earlier copy: its new records (no id yet) get the next
    /// record ids, and every record the batch's id.
    /// </summary>
    static void PutBatch(FarmApiState state, JsonObject sent, string orgCode)
    {
        var batch = sent.DeepClone().AsObject();
        var nextId = state.Seed("pieceworkBatches").SelectMany(b => b!["records"]!.AsArray()).Max(r => (int?)r!["id"]) ?? 0;
        foreach (var record in batch["records"]!.AsArray().Select(r => r!.AsObject()))
        {
            if ((int)record["id"]! <= 0) record["id"] = ++nextId;
            record["batchId"] = batch["batchId"]!.DeepClone();
        }
        Put(state, "pieceworkBatches", orgCode, b => (Guid)b["batchId"]! == (Guid)batch["batchId"]!, batch);
    }

    /// <summary>
    /// The records left open on the work date, each with the open records of the same employee that start after
    /// it, up to maxHours later: clock-offs made after midnight.
    /// </summary>
    static IEnumerable<(JsonObject Record, JsonObject[] Matches)> MidnightMatches(IEnumerable<JsonObject> timesheets, DateTime workDate, double maxHours)
    {
        var open = timesheets.Where(t => !(bool)t["deleted"]! && t["finishTime"] is null && (DateTime)t["workDate"]! >= workDate.Date && (DateTime)t["workDate"]! < workDate.Date.AddDays(2)).ToArray();
        return open.Where(t => (DateTime)t["workDate"]! == workDate.Date)
            .Select(t => (t, open.Where(m => (int)m["employeeId"]! == (int)t["employeeId"]! && Start(m) > Start(t) && Start(m) <= Start(t).AddHours(maxHours)).ToArray()))
            .Where(m => m.Item2.Length > 0);
    }

    /// <summary>The farm's timesheets (deleted or not) whose work date is in [start, end) by the client's clock.</summary>
    static IEnumerable<JsonObject> Timesheets(FarmApiState state, HttpContext context, DateTimeOffset start, DateTimeOffset end, bool deleted) =>
        Rows(state, context, "timesheets").Where(t => (bool)t["deleted"]! == deleted && (DateTime)t["workDate"]! >= start.DateTime.Date && (DateTime)t["workDate"]! < end.DateTime);

    static DateTimeOffset Start(JsonObject timesheet) => DateTimeOffset.Parse((string)timesheet["startTime"]!);

    static IEnumerable<JsonObject> Punnets(FarmApiState state, HttpContext context, DateTime start, DateTime end) =>
        Rows(state, context, "packingPunnets").Where(p => (DateTime)p["issuedAt"]! >= start && (DateTime)p["issuedAt"]! < end);

    /// <summary>
    /// The punnets each packer packed of each type in each week: the latest opening plus the
    /// issues less the latest closing.
    /// </summary>
    static (int EmployeeId, int PunnetTypeId, int Count)[] Packed(IEnumerable<JsonObject> punnets) =>
        punnets.GroupBy(p => ((int)p["employeeId"]!, (int)p["punnetTypeId"]!, Yummy.Types.YummyWeek.GetMondayBack((DateTime)p["issuedAt"]!)))
            .Select(g =>
            {
                int Balance(bool open) => g.Where(p => (bool)p["isBalance"]! && (bool)p["isOpen"]! == open).MaxBy(p => (DateTime)p["issuedAt"]!) is JsonObject b ? (int)b["quantity"]! : 0;
                return (g.Key.Item1, g.Key.Item2, Balance(true) + g.Where(p => !(bool)p["isBalance"]!).Sum(p => (int)p["quantity"]!) - Balance(false));
            }).ToArray();

    /// <summary>
    /// The move of the boundary between a block and the block that follows it in the same field
    /// (the previous block ends where the target starts): the dates whose records change block,
    /// the records of each kind on the block they leave, and what stops the move.
    /// </summary>
    static Yummy.Agronomy.BlockBoundaryAdjustmentPreview? BoundaryPreview(FarmApiState state, string orgCode, int previousBlockId, int targetBlockId, DateTime proposed)
    {
        var (previous, target) = (state.Seed("blocks").FirstOrDefault(b => (int)b!["blockId"]! == previousBlockId), state.Seed("blocks").FirstOrDefault(b => (int)b!["blockId"]! == targetBlockId));
        if (previous is null || target is null) return null;
        var current = (DateTime)target["effectiveDate"]!;
        var (from, to) = proposed < current ? (proposed, current) : (current, proposed);
        var (source, destination) = proposed < current ? (previousBlockId, targetBlockId) : (targetBlockId, previousBlockId);
        var records = FarmRows(state, orgCode, "blockRecords").Where(r => (int)r["blockId"]! == source && (DateTime)r["workDate"]! >= from && (DateTime)r["workDate"]! < to).ToArray();
        int Count(string kind) => records.Count(r => (string?)r["kind"] == kind);
        var blockers = new List<string>();
        if ((int)previous["fieldNumber"]! != (int)target["fieldNumber"]!) blockers.Add($"{previous["name"]} and {target["name"]} are in different fields.");
        if ((DateTime?)previous["expiryDate"] != current) blockers.Add($"{previous["name"]} does not end where {target["name"]} starts.");
        if (proposed == current) blockers.Add("The proposed boundary is the current boundary.");
        if (proposed <= (DateTime)previous["effectiveDate"]!) blockers.Add($"{previous["name"]} would have no dates left.");
        if ((DateTime?)target["expiryDate"] is DateTime targetEnd && proposed >= targetEnd) blockers.Add($"{target["name"]} would have no dates left.");
        return new Yummy.Agronomy.BlockBoundaryAdjustmentPreview
        {
            PreviousBlockId = previousBlockId, TargetBlockId = targetBlockId, FieldNumber = (int)target["fieldNumber"]!, CurrentBoundary = current, ProposedBoundary = proposed,
            TransferFrom = from, TransferTo = to.AddDays(-1), SourceBlockId = source, DestinationBlockId = destination,
            PickRecordCount = Count("pick"), StructuredPickRecordCount = Count("structured"), TeamPickCount = Count("team"), PieceRecordCount = Count("piece"), InvalidPickRecordCount = Count("invalid"),
            Blockers = blockers, PreviousBlockName = (string)previous["name"]!, TargetBlockName = (string)target["name"]!
        };
    }

    /// <summary>
    /// An organisation's timesheets of the request's dates in 008's shape: its participants only
    /// when the request names some, deleted ones only when it asks for them.
    /// </summary>
    static IEnumerable<WorkTimesheetRecord> TimesheetRecords(FarmApiState state, string orgCode, WorkTimesheetRequest request) =>
        state.Seed("timesheets").Select(t => t!.AsObject())
            .Where(t => Same(t["orgCode"], orgCode) && (request.IncludeDeleted || !(bool)t["deleted"]!))
            .Where(t => DateOnly.FromDateTime((DateTime)t["workDate"]!) is var day && day >= request.StartDate && day <= request.EndDate)
            .Where(t => request.Participants.Length == 0 || request.Participants.Any(p => Same(t["orgCode"], p.OrganisationCode) && p.EmployeeId == (int)t["employeeId"]!))
            .Select(t =>
            {
                var (start, finish, lunch) = (DateTimeOffset.Parse((string)t["startTime"]!), (string?)t["finishTime"] is string f ? DateTimeOffset.Parse(f) : (DateTimeOffset?)null, (decimal)t["lunchTime"]!);
                var clocked = finish is DateTimeOffset end ? (decimal)(end - start).TotalHours : 0;
                var (activity, location) = (state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == (int)t["activityId"]!), state.Seed("locations").FirstOrDefault(l => (int)l!["id"]! == (int?)t["locationId"]));
                return new WorkTimesheetRecord
                {
                    Identity = new() { OrganisationCode = orgCode, Source = new() { System = "FarmDb", Kind = "TimesheetConsolidated", SourceRecordId = t["timesheetRecordId"]!.ToString() } },
                    WorkDate = DateOnly.FromDateTime((DateTime)t["workDate"]!),
                    Participant = new() { Key = new() { OrganisationCode = orgCode, EmployeeId = (int)t["employeeId"]! }, Name = (string)t["employeeName"]! },
                    Activity = new() { Id = t["activityId"]!.ToString(), Code = (string?)activity?["systemCode"] ?? "", Name = (string?)activity?["description"] ?? "" },
                    Location = new() { Id = t["locationId"]?.ToString() ?? "", Name = (string?)location?["name"] ?? "" },
                    Time = new()
                    {
                        Start = new() { At = start.DateTime, Provenance = WorkTimeBoundaryProvenance.ClockEvent },
                        Finish = new() { At = finish?.DateTime, Provenance = finish is null ? WorkTimeBoundaryProvenance.Unknown : WorkTimeBoundaryProvenance.ClockEvent },
                        HoursClocked = clocked, HoursWorked = Math.Max(0, clocked - (finish is null ? 0 : lunch)), LunchHours = finish is null ? 0 : lunch,
                        PaymentMode = (bool)t["isPiecemeal"]! ? WorkPaymentMode.Piecework : WorkPaymentMode.Hourly,
                        State = finish is null ? WorkTimeState.Open : WorkTimeState.Complete, Quality = WorkTimeQuality.Reliable,
                        LocationId = t["locationId"]?.ToString(), ActivityId = t["activityId"]!.ToString()
                    },
                    Processing = new() { State = (bool)t["deleted"]! ? WorkTimesheetProcessingState.Deleted : WorkTimesheetProcessingState.Unassigned },
                    Audit = new() { CaptureStation = (string?)t["stationName"] }
                };
            });

    /// <summary>
    /// A ZIP of one CSV per requested organisation with the artifact's recorded rows of the
    /// period, and a manifest.json naming each host's file, row count and length (no file for a
    /// host without that artifact or without rows).
    /// </summary>
    static byte[] ReportBundle(FarmApiState state, JsonObject request)
    {
        var (start, end, kind) = (DateTime.Parse((string)request["startDate"]!), DateTime.Parse((string)request["endDate"]!), (int)request["artifactKind"]!);
        var hosts = new JsonArray();
        using var output = new MemoryStream();
        using (var zip = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var organisation in state.Organisations(request))
            {
                var code = (string)organisation["code"]!;
                var report = state.SeedObject("recordedWorkReports")[code]?[kind.ToString()] as JsonObject;
                var rows = (report?["rows"] as JsonArray ?? []).Select(r => (string)r!).Where(r => DateTime.Parse(r.Split(',')[0]) is var day && day >= start && day <= end).ToArray();
                var host = new JsonObject
                {
                    ["organisation"] = organisation, ["visibility"] = (int)(Same(request["homeOrgCode"], code) ? WorkReportOrganisationVisibility.FullOrganisation : WorkReportOrganisationVisibility.EmployerContributions),
                    ["employerCount"] = state.Seed("employerOrgLinks").Where(l => Same(l!["orgCode"], code)).Select(l => (int)l!["employerId"]!).Distinct().Count(),
                    ["status"] = (int)(report is null ? WorkReportHostStatus.Unsupported : rows.Length == 0 ? WorkReportHostStatus.NoRecords : WorkReportHostStatus.Loaded),
                    ["artifactVersion"] = (string?)report?["version"] ?? "", ["fileName"] = null, ["rowCount"] = rows.Length, ["contentLength"] = 0,
                    ["message"] = report is null ? $"{code} keeps no such report." : rows.Length == 0 ? $"{code} recorded no work in the period." : ""
                };
                if (rows.Length > 0)
                {
                    var csv = Encoding.UTF8.GetBytes(string.Join("\n", rows.Prepend((string)report!["header"]!)) + "\n");
                    using (var entry = zip.CreateEntry(code + ".csv").Open()) entry.Write(csv);
                    (host["fileName"], host["contentLength"]) = (code + ".csv", csv.Length);
                }
                hosts.Add(host);
            }
            var manifest = new JsonObject
            {
                ["contractVersion"] = "work-report-bundle-v1", ["startDate"] = request["startDate"]?.DeepClone(), ["endDate"] = request["endDate"]?.DeepClone(),
                ["artifactKind"] = kind, ["generatedAt"] = DateTimeOffset.UtcNow, ["hosts"] = hosts
            };
            using var manifestEntry = zip.CreateEntry("manifest.json").Open();
            manifestEntry.Write(Encoding.UTF8.GetBytes(manifest.ToJsonString()));
        }
        return output.ToArray();
    }

    /// <summary>
    /// The host's candidate sessions offered to the home organisation for the employer and
    /// dates, the one session (and source table) when named.
    /// </summary>
    static IEnumerable<JsonObject> HostedSessions(FarmApiState state, string homeOrg, string hostOrg, int employerId, DateTime start, DateTime end, int? sessionId, int? sourceTable) =>
        state.Seed("hostedWorkCandidates").Select(c => c!.AsObject()).Where(c =>
        {
            var session = c["session"]!;
            return Same(c["homeOrgCode"], homeOrg) && Same(session["orgCode"], hostOrg) && (int)session["employerId"]! == employerId
                && (DateTime)session["workDate"]! >= start.Date && (DateTime)session["workDate"]! <= end.Date
                && (sessionId is null || (int?)session["sessionId"] == sessionId) && (sourceTable is null || (int)session["sourceTable"]! == sourceTable);
        });

    static JsonObject[] HostedRows(FarmApiState state, JsonObject candidate, int? employeeId) =>
        state.Seed("hostedWorkRows").Select(r => r!.AsObject())
            .Where(r => Same(r["orgCode"], (string?)candidate["session"]!["orgCode"]) && (int?)r["sessionId"] == (int?)candidate["session"]!["sessionId"] && (employeeId is null || (int)r["employeeId"]! == employeeId))
            .ToArray();

    /// <summary>
    /// The pre-import scan of the host's sessions: per session its workers (mapped when they have
    /// a worker id and a home employee), time and piece rows and missing rates, with action points
    /// for each gap. A session without mapped workers, or (strict) with missing rates, is blocked;
    /// unmapped workers call for repair; warnings allow a best-effort import. Sessions already
    /// imported and blocked ones are not importable.
    /// </summary>
    static HostedWorkImportScanResult HostedScan(FarmApiState state, Guid scanGuid, string homeOrg, string hostOrg, int employerId, DateTime start, DateTime end, int? sessionId, int? sourceTable, int? sourceEmployeeId, bool strict)
    {
        var sessions = new List<HostedWorkScanSession>();
        var employees = new List<(JsonObject Row, string SessionKey, JsonObject[] Rows, HostedWorkScanActionPoint[] Points)>();
        foreach (var candidate in HostedSessions(state, homeOrg, hostOrg, employerId, start, end, sessionId, sourceTable))
        {
            var session = candidate["session"]!;
            var (id, table, workDate, title) = ((int?)session["sessionId"], (int)session["sourceTable"]!, (DateTime)session["workDate"]!, (string)session["sessionTitle"]!);
            var tableName = table switch { 1 => "Timesheet", 3 => "TeamPick", 4 => "PickRecord", 5 => "PackingPunnet", 6 => "PackingTray", 7 => "Piecework", _ => "" };
            var key = $"{workDate:yyyy-MM-dd}|{tableName}|{id}";
            var rows = HostedRows(state, candidate, sourceEmployeeId);
            var points = new List<HostedWorkScanActionPoint>();
            foreach (var worker in rows.GroupBy(r => (int)r["employeeId"]!))
            {
                var (row, workerPoints) = (worker.First(), new List<HostedWorkScanActionPoint>());
                var name = (string)row["employeeName"]!;
                if (row["workerId"] is null)
                    workerPoints.Add(new("HOST_WORKER_ID_MISSING", HostedWorkScanSeverity.Warning, HostedWorkScanScope.Employee, $"{name} has no worker id at {hostOrg}.", "Link the host employee to a worker.", key, id, worker.Key, null, hostOrg, homeOrg));
                if (row["homeEmployeeId"] is null)
                    workerPoints.Add(new("HOME_EMPLOYEE_MISSING", HostedWorkScanSeverity.Warning, HostedWorkScanScope.Employee, $"{name} has no employee at {homeOrg}.", "Add the worker as a home employee.", key, id, worker.Key, (long?)row["workerId"], hostOrg, homeOrg));
                points.AddRange(workerPoints);
                employees.Add((row, key, worker.ToArray(), workerPoints.ToArray()));
            }
            var mapped = rows.Where(r => r["workerId"] is not null && r["homeEmployeeId"] is not null).Select(r => (int)r["employeeId"]!).Distinct().Count();
            var missingRates = rows.Count(r => (string?)r["kind"] == "piece" && r["rate"] is null);
            if (missingRates > 0)
                points.Add(new("MISSING_RATE", strict ? HostedWorkScanSeverity.Blocker : HostedWorkScanSeverity.Warning, HostedWorkScanScope.Rate, $"{missingRates} piece row(s) of {title} have no rate.", "Approve the session's rates at the host.", key, id, null, null, hostOrg, homeOrg));
            if (mapped == 0)
                points.Add(new("NO_MAPPED_WORKERS", HostedWorkScanSeverity.Blocker, HostedWorkScanScope.Session, $"No worker of {title} has an employee at {homeOrg}.", "Map the session's workers first.", key, id, null, null, hostOrg, homeOrg));
            var metadataReady = state.Seed("locations").Any(l => Same(l!["orgCode"], homeOrg) && Same(l["name"], (string?)session["locationName"])) && state.Seed("activities").Any(a => (int)a!["id"]! == (int)session["activityId"]!);
            if (!metadataReady)
                points.Add(new("DESTINATION_METADATA_MISSING", HostedWorkScanSeverity.Info, HostedWorkScanScope.Metadata, $"{session["locationName"]} / {session["activityName"]} will be set up at {homeOrg}.", "Check the new location and activity after import.", key, id, null, null, hostOrg, homeOrg));
            var readiness = points.Any(p => p.Severity == HostedWorkScanSeverity.Blocker) ? HostedWorkScanReadiness.Blocked
                : points.Any(p => p.Scope == HostedWorkScanScope.Employee) ? HostedWorkScanReadiness.RepairRecommended
                : points.Any(p => p.Severity == HostedWorkScanSeverity.Warning) ? HostedWorkScanReadiness.ReadyForBestEffortImport : HostedWorkScanReadiness.ReadyForImport;
            var workers = rows.GroupBy(r => (int)r["employeeId"]!).Select(g => g.First()).ToArray();
            sessions.Add(new(key, id, tableName, workDate, title, (string?)session["activityName"] ?? "", (string)session["divisionCode"]!, (int?)session["locationId"], (string?)session["locationName"], (int?)session["activityId"],
                workers.Length, mapped, workers.Count(w => w["workerId"] is null), workers.Count(w => w["homeEmployeeId"] is null),
                rows.Count(r => (string?)r["kind"] == "time"), rows.Count(r => (string?)r["kind"] == "piece"), missingRates, metadataReady,
                (int?)candidate["importedSessionId"], (int)candidate["status"]! != (int)HostedWorkImportStatus.NotImported, false, readiness, points.ToArray()));
        }
        var scanEmployees = employees.GroupBy(e => (int)e.Row["employeeId"]!).Select(g =>
        {
            var row = g.First().Row;
            var mapped = row["workerId"] is not null && row["homeEmployeeId"] is not null;
            return new HostedWorkScanEmployee(g.Key, (string)row["employeeName"]!, (long?)row["workerId"], (int?)row["homeEmployeeId"], g.Count(),
                g.Sum(e => e.Rows.Count(r => (string?)r["kind"] == "time")), g.Sum(e => e.Rows.Count(r => (string?)r["kind"] == "piece")),
                mapped ? HostedWorkScanReadiness.ReadyForImport : HostedWorkScanReadiness.RepairRecommended, g.Select(e => e.SessionKey).ToArray(), g.SelectMany(e => e.Points).ToArray());
        }).ToArray();
        var allPoints = sessions.SelectMany(s => s.ActionPoints).ToArray();
        var summary = new HostedWorkScanSummary(sessions.Count, sessions.Count(s => !s.AlreadyImported && s.Readiness != HostedWorkScanReadiness.Blocked), sessions.Count(s => s.AlreadyImported),
            sessions.Sum(s => s.MappedWorkerCount), sessions.Sum(s => s.MissingSourceWorkerIdCount), sessions.Sum(s => s.MissingDestinationEmployeeCount),
            scanEmployees.Length, scanEmployees.Count(e => e.Readiness == HostedWorkScanReadiness.ReadyForImport), scanEmployees.Count(e => e.WorkerId is null), scanEmployees.Count(e => e.DestinationEmployeeId is null),
            sessions.Sum(s => s.MissingRateCount), sessions.Count(s => !s.DestinationMetadataReady),
            allPoints.Count(p => p.Severity == HostedWorkScanSeverity.Blocker), allPoints.Count(p => p.Severity == HostedWorkScanSeverity.Warning));
        return new HostedWorkImportScanResult(scanGuid, homeOrg, hostOrg, employerId, start, end,
            sessions.Count == 0 ? HostedWorkScanReadiness.ReadyForImport : sessions.Max(s => s.Readiness), summary, sessions, scanEmployees, allPoints);
    }
}
