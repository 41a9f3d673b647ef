// Stands in for the farm REST API's payroll paths that 001's payroll queries read for 004's Payroll and
// Financial screens: the pay run summaries of a span of weeks, a week's pending pays by location and whether
// its pay run is done; the STP submissions of a week, a financial year's finals, the STP runs and timeline of a
// period, a reporting case, a submission's transmission evidence and whether a contractor submitted in a year;
// the payslip item types; the payslips with their year-to-date totals by date, employee or contractor; a
// contractor's super records and default fund; the payroll period aggregate; PAYG summaries and a contractor's
// payment summary year-to-dates; and the finished pay runs' costs. All are worked out from seed/payroll.json
// (and the farm's contractors, activities, divisions and locations), filtered by the request and the farm.
// The pay run's Generate (ProcessPayrollCommand, or ProcessSomePayslipsCommand for some employees), queued as
// an app command, turns the week's pending pays into payslips; the STP tab's create, regenerate and update
// commands change the submissions, and the STP sent and response events (over the Service Bus) their status and
// evidence; the Super page's default fund command (a 008 card) sets the contractor's fund; the Payslips page's save,
// finalise and unfinalise change the payslip.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Talredex.Workplace;
using Yummy.Payroll;
using Yummy.Payroll.Reconciliation;
using Yummy.Payroll.Reporting;
using Yummy.Serialisation;
using Yummy.Types;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapPayrollRoutes(WebApplication app, FarmApiState state)
    {
        app.MapGet("/payrun/summaries/{startYear:int}/{startWeek:int}/{endYear:int}/{endWeek:int}", (HttpContext context, int startYear, int startWeek, int endYear, int endWeek) =>
            Newton(PayRuns(state, context, new YummyWeek(startYear, startWeek).StartDate, new YummyWeek(endYear, endWeek).EndDate)));

        app.MapGet("/payrun/employeespaypendinglocation/{year:int}/{week:int}", (HttpContext context, int year, int week) =>
            Newton(PaysPending(state, context, new YummyWeek(year, week))
                .Select(p => new EmployeePayPendingLocation(new YummyWeek(year, week), (int)p["employeeId"]!, (string)p["employeeName"]!, (decimal?)p["approxWage"],
                    (int)p["contractorId"]!, (string)p["contractorName"]!, p["locationIds"]!.AsArray().Select(l => (int)l!).ToArray()))));

        // Done when the week has payslips and no pay is left pending.
        app.MapGet("/payrun/ispayrundone/{year:int}/{week:int}", (HttpContext context, int year, int week) =>
            Results.Json(Payslips(state, context).Any(p => WeekOf(p) == new YummyWeek(year, week)) && PaysPending(state, context, new YummyWeek(year, week)).Length == 0));

        app.MapGet("/payrun/stphistory/{year:int}/{week:int}", (HttpContext context, int year, int week) =>
            Results.Json(Stps(state, context).Where(s => !(bool)s["isEOFYFinal"]! && !IsAdHoc((string?)s["submissionPurpose"]) && YummyWeek.FromDate((DateTime)s["payPeriodStart"]!) == new YummyWeek(year, week)).ToArray()));

        app.MapGet("/payrun/stpfinals/{fyEnding:int}", (HttpContext context, int fyEnding) =>
            Results.Json(Stps(state, context).Where(s => (bool)s["isEOFYFinal"]! && FinancialYearStart((DateTime)s["paymentDate"]!).Year == fyEnding - 1).ToArray()));

        app.MapGet("/payrun/stptimeline/v2/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Newton(StpRuns(state, context, start, end)));

        app.MapGet("/payrun/stpreportingcase/v2/{guid:guid}", (HttpContext context, Guid guid) =>
            Results.Json(Stps(state, context).Where(s => ((Guid?)s["reportingCaseGuid"] ?? (Guid)s["guid"]!) == guid).ToArray()));

        app.MapGet("/payrun/stptransmissionevidence/{guid:guid}", (HttpContext context, Guid guid) =>
            Results.Json(state.Seed("stpEvidence").Where(e => (string?)e!["orgCode"] == FarmOf(context) && (Guid)e["stpGuid"]! == guid).ToArray()));

        // Submitted: a submission of the contractor paid in the financial year was sent.
        app.MapGet("/payrun/hassubmitted/{fyEnding:int}/{contractorId:int}", (HttpContext context, int fyEnding, int contractorId) =>
            Result(Stps(state, context).Any(s => (int)s["contractorId"]! == contractorId && FinancialYearStart((DateTime)s["paymentDate"]!).Year == fyEnding - 1
                && StpHistory.SentStates.Contains((string?)s["status"]))));

        app.MapGet("/payroll/payslipitemtypes", () => Result(state.Seed("payslipItemTypes")));

        // Payslips paid in the period, each with its year-to-date totals, as System.Text.Json bytes.
        app.MapGet("/payroll/payslipytdv2bydate/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Result(PayslipYtds(state, context, start, end, p => true)));

        app.MapGet("/payroll/payslipytdv2byemployee/{employeeId:int}/{start:datetime}/{end:datetime}", (HttpContext context, int employeeId, DateTime start, DateTime end) =>
            Result(PayslipYtds(state, context, start, end, p => (int)p["employeeId"]! == employeeId)));

        app.MapGet("/payroll/payslipytdv2bycontractor/{contractorId:int}/{start:datetime}/{end:datetime}", (HttpContext context, int contractorId, DateTime start, DateTime end) =>
            Result(PayslipYtds(state, context, start, end, p => (int)p["contractorId"]! == contractorId)));

        // The super guarantee each employee of the contractor was paid in the period, with the payee's details.
        app.MapGet("/payroll/superp/{start:datetime}/{end:datetime}/{contractorId:int}", (HttpContext context, DateTime start, DateTime end, int contractorId) =>
        {
            var contractorName = (string?)Contractors(state, context).FirstOrDefault(c => (int)c!["id"]! == contractorId)?["contractorName"];
            var records = PaidIn(state, context, start, end).Where(p => (int)p["contractorId"]! == contractorId).GroupBy(p => (int)p["employeeId"]!).Select(g =>
            {
                var payee = state.Seed("payees").First(e => (int)e!["employeeId"]! == g.Key)!;
                return new EmployeeSuperRecord(g.Key, start, end, (DateTime)payee["startDate"]!, g.Max(p => (DateTime)p["payPeriodEnd"]!),
                    g.SelectMany(Items).Where(i => (int)i["payslipItemTypeId"]! == (int)PayslipItemTypes.SuperGuarantee).Sum(i => (decimal)i["amount"]!),
                    (string)payee["title"]!, (string)payee["firstName"]!, (string)payee["lastName"]!, (string)payee["otherNames"]!, (string)payee["gender"]!,
                    (DateTime)payee["dateOfBirth"]!, (string)payee["taxFileNumber"]!, (string)payee["addrHomeStreet"]!, (string)payee["addrHomeSuburb"]!,
                    (string)payee["addrHomeState"]!, (string)payee["addrHomePostcode"]!, (string)payee["addrHomeCountry"]!, (string)payee["superFundName"]!,
                    (string)payee["fundIdentifier"]!, (string)payee["superFundMemberNumber"]!, (string)payee["classificationLevel"]!, contractorId, contractorName!,
                    (string)payee["email"]!, (string)payee["phone"]!);
            }).ToList();
            return Result(Utils.GetSerializer(SerializationMethod.SystemTextJson).Serialize(records));
        });

        // The contractor's default fund.
        app.MapGet("/super/defaultfund/{contractorId:int}", (HttpContext context, int contractorId) =>
            state.Seed("defaultSuperFunds").FirstOrDefault(f => (string?)f!["orgCode"] == FarmOf(context) && (int)f["contractorId"]! == contractorId) is JsonNode fund
                ? Results.Json(fund) : Results.NotFound());

        // The period's payslips (by payment date) as 011's aggregate: one row per employer, the items broken
        // down by type, activity and location.
        app.MapGet("/payroll/reporting/period/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end, int? employerId) =>
        {
            var payslips = PaidIn(state, context, start, end).Where(p => employerId is null || (int)p["contractorId"]! == employerId).ToArray();
            var contractors = Contractors(state, context);
            var identities = payslips.GroupBy(p => (int)p["contractorId"]!).Select(g => contractors.First(c => (int)c!["id"]! == g.Key)!)
                .Select(c => new PayrollEmployerIdentity((int)c["id"]!, (string)c["contractorName"]!, ((long?)c["abn"])?.ToString()!,
                    payslips.Count(p => (int)p["contractorId"]! == (int)c["id"]!), payslips.Where(p => (int)p["contractorId"]! == (int)c["id"]!).Select(p => (int)p["employeeId"]!).Distinct().Count()));
            var breakdowns = payslips.SelectMany(p => Items(p).Select(i =>
            {
                var activity = state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == (int?)i["activityId"]);
                var division = state.Seed("divisions").FirstOrDefault(d => (string?)d!["divisionCode"] == (string?)activity?["divisionCode"]);
                var location = state.Seed("locations").FirstOrDefault(l => (int)l!["id"]! == (int?)i["locationId"]);
                return new PayrollEarningBreakdown((int)p["contractorId"]!, (int)i["payslipItemTypeId"]!, ItemTypeName(state, (int)i["payslipItemTypeId"]!),
                    (int?)i["activityId"], (string?)activity?["description"], (string?)activity?["divisionCode"], (string?)division?["name"],
                    (int?)i["locationId"], (string?)location?["name"], null, null, (decimal)i["amount"]!, (decimal?)i["hoursWorked"], (decimal?)i["quantity"]);
            }));
            var watermark = new ReconciliationSourceWatermark("payslips", payslips.Length, payslips.Select(p => (long?)(int)p["payslipId"]!).Max(),
                payslips.Select(p => (DateTimeOffset?)(DateTime)p["createdAt"]!).Max(), $"payslips:{payslips.Length}:{payslips.Select(p => (int)p["payslipId"]!).DefaultIfEmpty().Max()}");
            return Newton(new { success = true, message = "", result = PayrollPeriodAggregateProjector.Project(new PayrollReportingPeriod(start, end), identities, breakdowns, watermark) });
        });

        app.MapGet("/payg/{fyEnding:int}/{contractorId:int}", (HttpContext context, int fyEnding, int contractorId) =>
            Results.Json(state.Seed("paygSummaries").Where(p => (string?)p!["orgCode"] == FarmOf(context) && (int)p["financialYearEnd"]! == fyEnding && (int?)p["contractorId"] == contractorId).ToArray()));

        // Each employee's payment summary year-to-date with the contractor over the payslips paid in the period,
        // protobuf.
        app.MapGet("/payg/ytd/v2/{start:datetime}/{end:datetime}/{contractorId:int}", (HttpContext context, DateTime start, DateTime end, int contractorId) =>
        {
            var ytds = PaidIn(state, context, start, end).Where(p => (int)p["contractorId"]! == contractorId).GroupBy(p => (int)p["employeeId"]!).Select(g =>
            {
                var last = g.MaxBy(p => (DateTime)p["paymentDate"]!)!;
                return new PaymentSummaryYtd(FinancialYearStart(start), g.Key, (string)last["employeeName"]!, contractorId, (int?)last["recruiterId"],
                    g.Min(p => (DateTime)p["payPeriodStart"]!), g.Max(p => (DateTime)p["payPeriodEnd"]!), (string)last["taxType"]!, (string)last["employmentBasisCode"]!,
                    (int)last["classificationLevel"]!, Totals(g), []);
            }).ToList();
            return Result(Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(ytds));
        });

        // The finished pay runs' costs, one PayrollCosts per contractor and pay period overlapping the range
        // (items with no location, as tax and super, under location 0).
        app.MapGet("/payrollcost/periods/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(Payslips(state, context).Where(p => (DateTime)p["payPeriodStart"]! <= end && (DateTime)p["payPeriodEnd"]! >= start)
                .GroupBy(p => ((int)p["contractorId"]!, (DateTime)p["payPeriodStart"]!, (DateTime)p["payPeriodEnd"]!))
                .Select(g => new
                {
                    reportType = (bool?)Contractors(state, context).FirstOrDefault(c => (int)c!["id"]! == g.Key.Item1)?["isInternal"] == true ? PayrollCosts.ReportTypeInHouse : PayrollCosts.ReportTypeContractor,
                    entityId = g.Key.Item1, firstDay = g.Key.Item2, lastDay = g.Key.Item3,
                    costs = g.SelectMany(Items)
                        .Select(i => (Type: (int)i["payslipItemTypeId"]!, Location: (int?)i["locationId"] ?? 0, Division: (string?)state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == (int?)i["activityId"])?["divisionCode"], Amount: (decimal)i["amount"]!))
                        .GroupBy(i => (i.Type, i.Location, i.Division))
                        .Select(c => new { label = ItemTypeName(state, c.Key.Type), costTypeId = c.Key.Type, locationId = c.Key.Location, divisionCode = c.Key.Division, cost = c.Sum(i => i.Amount) }),
                    costCentreCosts = Array.Empty<object>()
                })
                .ToArray()));

        state.Appliers[nameof(ProcessPayrollCommand)] = (command, orgCode) => Generate(state, command, orgCode, null);
        state.Appliers[nameof(ProcessSomePayslipsCommand)] = (command, orgCode) =>
            Generate(state, command, orgCode, command["employeeIds"]!.AsArray().Select(e => (int)e!).ToHashSet());

        // The STP tab's submissions: a new one is kept as created; a regenerated or updated one takes the new
        // payload (StpHistory's own rule refuses a sent or accepted one).
        state.Appliers[nameof(CreateStpCommand)] = state.Appliers[nameof(CreateStpFinalUpdateCommand)] = (command, orgCode) =>
        {
            var stp = (JsonObject)command["stp"]!.DeepClone();
            var submissions = state.Seed("stpHistory");
            if (submissions.Any(s => (Guid)s!["guid"]! == (Guid)stp["guid"]!)) throw new InvalidOperationException($"STP {stp["guid"]} already exists.");
            stp["orgCode"] = orgCode;
            stp["id"] = submissions.Max(s => (int)s!["id"]!) + 1;
            submissions.Add(stp);
            return null;
        };
        state.Appliers[nameof(RegenerateStpCommand)] = (command, orgCode) => Regenerate(state, command, orgCode, null);
        state.Appliers[nameof(UpdateStpEventCommand)] = (command, orgCode) => Regenerate(state, command, orgCode, (DateTimeOffset)command["regenDate"]!);

        // The Super page's default fund: a fund the farm knows by its USI (a contractor's default or a payee's).
        state.Appliers[nameof(SetContractorDefaultSuperFundCommand)] = (command, orgCode) =>
        {
            var (contractorId, usi) = ((int)command["contractorId"]!, (string)command["usi"]!);
            var name = (string?)state.Seed("defaultSuperFunds").FirstOrDefault(f => (string?)f!["usi"] == usi)?["superFundName"]
                ?? (string?)state.Seed("payees").FirstOrDefault(p => (string?)p!["fundIdentifier"] == usi)?["superFundName"]
                ?? throw new InvalidOperationException($"No super fund has USI {usi}.");
            var funds = state.Seed("defaultSuperFunds");
            if (funds.FirstOrDefault(f => (string?)f!["orgCode"] == orgCode && (int)f["contractorId"]! == contractorId) is JsonNode old) funds.Remove(old);
            funds.Add(new JsonObject { ["orgCode"] = orgCode, ["contractorId"] = contractorId, ["id"] = funds.Max(f => (int)f!["id"]!) + 1, ["superFundName"] = name, ["productName"] = null, ["usi"] = usi });
            return new CommandOutcome(JsonSerializer.SerializeToNode(new SetContractorDefaultSuperFundOutcome(contractorId, usi, name), JsonSerializerOptions.Web), nameof(SetContractorDefaultSuperFundOutcome));
        };

        // The Payslips page: a saved payslip takes the edited one's fields, a field sent as null (unchanged, as
        // the screen sends the name, tax type, basis and level) keeps its stored value; finalising and
        // unfinalising are PayslipYtd's own.
        state.Appliers[nameof(SavePayslipChangesCommand)] = (command, orgCode) =>
        {
            var saved = command["payslip"]!.AsObject();
            var row = PayslipRow(state, orgCode, (int)saved["payslipId"]!);
            foreach (var (name, value) in saved) if (value != null) row[name] = value.DeepClone();
            return null;
        };
        state.Appliers[nameof(FinalisePayslipCommand)] = (command, orgCode) =>
            Finalise(state, orgCode, (int)command["payslipId"]!, p => p.Apply(new FinalisePayslipCommand((Guid)command["id"]!, (int)command["payslipId"]!)));
        state.Appliers[nameof(UnfinalisePayslipCommand)] = (command, orgCode) =>
            Finalise(state, orgCode, (int)command["payslipId"]!, p => p.Apply(new UnfinalisePayslipCommand((Guid)command["id"]!, (int)command["payslipId"]!)));

        // The Single touch's sends and their answers, as the Service Bus brings the events: StpHistory applies
        // each to the submission, and its transmission evidence keeps it.
        state.Appliers[nameof(StpSentEvent)] = (data, orgCode) =>
        {
            var sent = data.Deserialize<StpSentEvent>(JsonSerializerOptions.Web)!;
            var stp = ApplyToStp(state, orgCode, sent.StpGuid, s => s.Apply(sent));
            return AddEvidence(state, orgCode, stp, StpTransmissionEvidence.EvidenceType_Sent, sent.SentAt);
        };
        state.Appliers[nameof(StpResponseReceivedEvent)] = (data, orgCode) =>
        {
            var received = data.Deserialize<StpResponseReceivedEvent>(JsonSerializerOptions.Web)!;
            var stp = ApplyToStp(state, orgCode, received.StpGuid, s => s.Apply(received));
            return AddEvidence(state, orgCode, stp, StpTransmissionEvidence.EvidenceType_Response, received.ReceivedAt);
        };
    }

    static JsonObject PayslipRow(FarmApiState state, string orgCode, int payslipId) =>
        state.Seed("payslips").FirstOrDefault(p => (string?)p!["orgCode"] == orgCode && (int)p["payslipId"]! == payslipId) as JsonObject
            ?? throw new InvalidOperationException($"Payslip {payslipId} not found.");

    /// <summary>The farm's payslip read as PayslipYtd, the change applied, and its finalised flag kept.</summary>
    static CommandOutcome? Finalise(FarmApiState state, string orgCode, int payslipId, Action<PayslipYtd> apply)
    {
        var row = PayslipRow(state, orgCode, payslipId);
        var payslip = FromJson<PayslipYtd>(row);
        apply(payslip);
        row["finalised"] = payslip.Finalised;
        return null;
    }

    /// <summary>The farm's STP submission read as StpHistory, the change applied (its own rules may refuse it), and kept.</summary>
    static JsonObject ApplyToStp(FarmApiState state, string orgCode, Guid guid, Action<StpHistory> apply)
    {
        var submissions = state.Seed("stpHistory");
        var row = submissions.FirstOrDefault(s => (string?)s!["orgCode"] == orgCode && (Guid)s["guid"]! == guid) ?? throw new InvalidOperationException($"STP {guid} not found.");
        var stp = FromJson<StpHistory>(row);
        apply(stp);
        var changed = ToJson(stp).AsObject();
        changed["orgCode"] = orgCode;
        submissions[submissions.IndexOf(row)] = changed;
        return changed;
    }

    /// <summary>The submission's status and response as it now stands, kept as its transmission evidence.</summary>
    static CommandOutcome? AddEvidence(FarmApiState state, string orgCode, JsonObject stp, string evidenceType, DateTimeOffset occurredAt)
    {
        var evidence = state.Seed("stpEvidence");
        evidence.Add(new JsonObject
        {
            ["orgCode"] = orgCode, ["id"] = evidence.Max(e => (int?)e!["id"]) + 1 ?? 1, ["evidenceGuid"] = Guid.NewGuid(), ["stpGuid"] = stp["guid"]!.DeepClone(), ["evidenceType"] = evidenceType,
            ["status"] = stp["status"]?.DeepClone(), ["occurredAt"] = occurredAt, ["response"] = stp["response"]?.DeepClone(), ["acceptedBy"] = stp["acceptedBy"]?.DeepClone(), ["username"] = null, ["stationName"] = null
        });
        return null;
    }

    /// <summary>
    /// Gives the farm's STP submission the command's payload as StpHistory applies a regeneration (a sent,
    /// pending or accepted one refuses it); an update also takes its date as the event date.
    /// </summary>
    static CommandOutcome? Regenerate(FarmApiState state, JsonObject command, string orgCode, DateTimeOffset? updatedAt)
    {
        var guid = (Guid)command["stpGuid"]!;
        var regenerated = ApplyToStp(state, orgCode, guid, stp => stp.Apply(new StpRegeneratedEvent(Guid.NewGuid(), guid, DateTimeOffset.Now), (string?)command["payload"]));
        if (updatedAt is DateTimeOffset at) regenerated["eventDate"] = at.DateTime;
        return null;
    }

    /// <summary>
    /// Makes a payslip of each pending pay of the command's week (of the employees named, when named): the rough
    /// wage as hourly wage, tax at the default 15 percent and super at the rate of the farm's config in force, paid
    /// on the command's payment date or the week's last day. The pays are no longer pending.
    /// </summary>
    static CommandOutcome? Generate(FarmApiState state, JsonObject command, string orgCode, HashSet<int>? employeeIds)
    {
        var week = YummyWeek.FromDate((DateTime)command["payPeriodStart"]!);
        var pending = state.Seed("paysPending").Where(p => (string?)p!["orgCode"] == orgCode && YummyWeek.FromDate(DateTime.Parse((string)p["weekOf"]!)) == week
            && (employeeIds is null || employeeIds.Contains((int)p["employeeId"]!))).ToArray();
        if (pending.Length == 0) throw new InvalidOperationException($"No pays are pending for {week}.");
        var superRate = (decimal?)state.Seed("orgConfigs").Where(c => (string?)c!["orgCode"] == orgCode && (DateTime)c["effectiveDate"]! <= week.StartDate)
            .MaxBy(c => (DateTime)c!["effectiveDate"]!)?["superRate"] ?? 0m;
        var payslips = state.Seed("payslips");
        foreach (var pay in pending)
        {
            var id = payslips.Max(p => (int)p!["payslipId"]!) + 1;
            var payee = state.Seed("payees").FirstOrDefault(e => (int)e!["employeeId"]! == (int)pay!["employeeId"]!);
            var wage = (decimal)pay!["approxWage"]!;
            JsonObject Item(int n, PayslipItemTypes type, int? activityId, decimal? rate, decimal amount, int? locationId) => new()
            {
                ["payslipItemId"] = n, ["payslipId"] = id, ["payslipItemTypeId"] = (int)type, ["activityId"] = activityId, ["description"] = ItemTypeName(state, (int)type),
                ["quantity"] = null, ["rate"] = rate, ["amount"] = amount, ["locationId"] = locationId, ["hoursWorked"] = null, ["workDate"] = null, ["sessionId"] = null
            };
            payslips.Add(new JsonObject
            {
                ["orgCode"] = orgCode, ["payslipId"] = id, ["createdAt"] = DateTime.Now, ["employeeId"] = pay["employeeId"]!.DeepClone(), ["contractorId"] = pay["contractorId"]!.DeepClone(),
                ["recruiterId"] = null, ["finalised"] = false, ["payPeriodStart"] = week.StartDate, ["payPeriodEnd"] = week.EndDate,
                ["paymentDate"] = (DateTime?)command["paymentDate"] ?? week.EndDate, ["notes"] = null, ["superFund"] = payee?["superFundName"]?.DeepClone(),
                ["superMemberNumber"] = payee?["superFundMemberNumber"]?.DeepClone(), ["employeeName"] = pay["employeeName"]!.DeepClone(),
                ["taxType"] = payee?["taxType"]?.DeepClone(), ["employmentBasisCode"] = payee?["employmentBasisCode"]?.DeepClone(), ["classificationLevel"] = 1,
                ["payslipItems"] = new JsonArray(
                    Item(1, PayslipItemTypes.HourlyWage, (int?)pay["activityId"], null, wage, (int?)pay["locationIds"]![0]),
                    Item(2, PayslipItemTypes.Tax, null, null, -Math.Round(wage * 0.15m), null),
                    Item(3, PayslipItemTypes.SuperGuarantee, null, superRate, Math.Round(wage * superRate, 2), null))
            });
            state.Seed("paysPending").Remove(pay);
        }
        return null;
    }

    static JsonObject[] Payslips(FarmApiState state, HttpContext context) =>
        state.Seed("payslips").Where(p => (string?)p!["orgCode"] == FarmOf(context)).Cast<JsonObject>().ToArray();

    static IEnumerable<JsonObject> PaidIn(FarmApiState state, HttpContext context, DateTime start, DateTime end) =>
        Payslips(state, context).Where(p => (DateTime)p["paymentDate"]! >= start && (DateTime)p["paymentDate"]! <= end);

    static IEnumerable<JsonObject> Items(JsonObject payslip) => payslip["payslipItems"]!.AsArray().Cast<JsonObject>();

    static YummyWeek WeekOf(JsonObject payslip) => YummyWeek.FromDate((DateTime)payslip["payPeriodStart"]!);

    static DateTime FinancialYearStart(DateTime date) => new(date.Month >= 7 ? date.Year : date.Year - 1, 7, 1);

    static string ItemTypeName(FarmApiState state, int typeId) =>
        (string?)state.Seed("payslipItemTypes").FirstOrDefault(t => (int)t!["id"]! == typeId)?["description"] ?? ((PayslipItemTypes)typeId).ToString();

    static JsonObject[] PaysPending(FarmApiState state, HttpContext context, YummyWeek week) =>
        state.Seed("paysPending").Where(p => (string?)p!["orgCode"] == FarmOf(context) && YummyWeek.FromDate(DateTime.Parse((string)p["weekOf"]!)) == week).Cast<JsonObject>().ToArray();

    static JsonObject[] Stps(FarmApiState state, HttpContext context) =>
        state.Seed("stpHistory").Where(s => (string?)s!["orgCode"] == FarmOf(context)).Cast<JsonObject>().ToArray();

    /// <summary>The totals by item type of the payslips.</summary>
    static PayeeItemTotal[] Totals(IEnumerable<JsonObject> payslips) =>
        payslips.SelectMany(Items).GroupBy(i => (int)i["payslipItemTypeId"]!)
            .Select(g => new PayeeItemTotal(g.Key, g.Sum(i => (decimal?)i["quantity"]), g.Sum(i => (decimal)i["amount"]!), g.Sum(i => (decimal?)i["hoursWorked"])))
            .ToArray();

    /// <summary>
    /// The pay runs of the weeks from start to end: per payroll week, its latest payment date, payslips,
    /// employees and gross wages.
    /// </summary>
    static PayrunSummary[] PayRuns(FarmApiState state, HttpContext context, DateTime start, DateTime end) =>
        Payslips(state, context).Where(p => (DateTime)p["payPeriodStart"]! >= start && (DateTime)p["payPeriodStart"]! <= end).GroupBy(WeekOf)
            .Select(g => new PayrunSummary(g.Max(p => (DateTime)p["paymentDate"]!), g.Key, g.Count(), g.Select(p => (int)p["employeeId"]!).Distinct().Count(),
                g.SelectMany(Items).Where(i => (int)i["payslipItemTypeId"]! <= (int)PayslipItemTypes.MaxGross).Sum(i => (decimal)i["amount"]!)))
            .OrderBy(r => r.PayrollWeek.StartDate).ToArray();

    /// <summary>
    /// The payslips paid in the period, each with its year-to-date totals over the payslips of the same employee
    /// and contractor paid before it in its financial year, as System.Text.Json bytes of PayslipYtd.
    /// </summary>
    static byte[] PayslipYtds(FarmApiState state, HttpContext context, DateTime start, DateTime end, Func<JsonObject, bool> which)
    {
        var all = Payslips(state, context);
        var ytds = PaidIn(state, context, start, end).Where(which).Select(p =>
        {
            var paid = (DateTime)p["paymentDate"]!;
            var before = all.Where(q => (int)q["employeeId"]! == (int)p["employeeId"]! && (int)q["contractorId"]! == (int)p["contractorId"]!
                && FinancialYearStart((DateTime)q["paymentDate"]!) == FinancialYearStart(paid)
                && ((DateTime)q["paymentDate"]!, (int)q["payslipId"]!).CompareTo((paid, (int)p["payslipId"]!)) <= 0);
            var ytd = (JsonObject)p.DeepClone();
            ytd["itemsYtd"] = JsonNode.Parse(Utils.GetSerializer(SerializationMethod.SystemTextJson).SerializeToString(Totals(before)));
            return ytd;
        });
        return Encoding.UTF8.GetBytes(new JsonArray(ytds.ToArray<JsonNode?>()).ToJsonString());
    }

    /// <summary>
    /// The STP rows of the period: a regular row for each pay run with payslips, its status from the week's
    /// submissions; an EOFY final row for each final paid in the period; and an ad-hoc row for each ad-hoc update.
    /// </summary>
    static List<StpRunVM> StpRuns(FarmApiState state, HttpContext context, DateTime start, DateTime end)
    {
        var stps = Stps(state, context).Select(s => Newtonsoft.Json.JsonConvert.DeserializeObject<StpHistory>(s.ToJsonString(), Utils.JsonSettings)!).ToArray();
        var runs = PayRuns(state, context, start, end).Select(run =>
        {
            var week = stps.Where(s => !s.IsEOFYFinal && !IsAdHoc(s.SubmissionPurpose) && YummyWeek.FromDate(s.PayPeriodStart) == run.PayrollWeek).ToArray();
            return new StpRunVM(run, StpRunVM.GetStatus(week), false) { ReportingCaseGuid = week.FirstOrDefault()?.ReportingCaseGuid, SubmissionPurpose = StpHistory.SubmissionPurpose_Regular };
        }).ToList();
        runs.AddRange(stps.Where(s => s.IsEOFYFinal && s.PaymentDate >= start && s.PaymentDate <= end)
            .Select(s => new StpRunVM(PayrunSummary.CreateEmptyEofyRun(s.PaymentDate.Year), StpRunVM.GetStatus([s]), true) { ReportingCaseGuid = s.ReportingCaseGuid, SubmissionPurpose = s.SubmissionPurpose }));
        runs.AddRange(stps.Where(s => IsAdHoc(s.SubmissionPurpose) && s.PaymentDate >= start && s.PaymentDate <= end)
            .Select(s => new StpRunVM(new PayrunSummary(s.PaymentDate, YummyWeek.FromDate(s.PaymentDate), 0, 0, 0), StpRunVM.GetStatus([s]), false)
                { TimelineKind = StpRunVM.TimelineKind_AdHocUpdate, ReportingCaseGuid = s.ReportingCaseGuid, SubmissionPurpose = s.SubmissionPurpose }));
        return runs.OrderBy(r => r.TimelineDate).ToList();
    }

    /// <summary>An ad-hoc update is reported apart from the pay runs, on the timeline only.</summary>
    static bool IsAdHoc(string? submissionPurpose) =>
        submissionPurpose is StpHistory.SubmissionPurpose_AdHocYtdUpdate or StpHistory.SubmissionPurpose_AdHocZeroingUpdate;

    /// <summary>A plain JSON answer written as 001 reads it (Newtonsoft, camelCase).</summary>
    static IResult Newton(object value) => Results.Content(Newtonsoft.Json.JsonConvert.SerializeObject(value, Utils.JsonSettings), "application/json");
}
