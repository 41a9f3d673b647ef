// Stands in for the farm REST API's people paths that 001's employee, employee report, donga, tag
// number and BSB queries and 004's Fms* Blazor adapters call for the People screens: an employee's
// full record, last worked days, visas, tax tables, second-visa days, work days, accounts,
// employment history, leave, worker farms, searches and hour reports; dongas with their occupants
// and rent; tag numbers and BSBs; the six people groups and their counts and the super fund
// catalogue; the host pay and employment timeline checks; and the employment workspace's hosts,
// cohorts, candidates and previews. Each answers from seed/people.json and the shared seed (the
// employee summaries, contractors, employments and activities), for the farm the path names, in the
// shape its caller reads. It also applies the commands these pages read back: a Fast ID's local
// employee, its worker and Host placement, the group fixes and super fund changes, the workspace's
// queued employment changes, Host and Home allocations, Host identity corrections and links, its
// conditions comparison and reconciliation, and the repair of a linked Host's employment and pay;
// the employee editor's save, deactivation and activation, Express's new employee, the contractors,
// dongas and their occupancy, leave zeros, pay rates, employee accounts, each change of the
// Employment tab and the employment timeline group's repairs (planned by 006's timeline planner).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Talredex;
using IResult = Microsoft.AspNetCore.Http.IResult;
using Talredex.Worker;
using Talredex.Workplace;
using Talredex.Workplace.Employment;
using Yummy.Employees;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Serialisation;
using Yummy.Types;

namespace FarmApi;

public static partial class FarmApiHost
{

    static void MapPeopleRoutes(WebApplication app, FarmApiState state)
    {
        // --- Employee records (001 EmployeeWebQuery) ---
        app.MapGet("/employee/employeedto/{id:int}", (HttpContext context, int id) =>
            Results.Json(People(state, FarmOf(context)).FirstOrDefault(e => Id(e) == id) is { } e ? Dto(state, FarmOf(context), e) : null));

        app.MapPost("/employee/employeedtos", (HttpContext context, [Microsoft.AspNetCore.Mvc.FromBody] int[] ids) =>
            Result(People(state, FarmOf(context)).Where(e => ids.Contains(Id(e))).Select(e => Dto(state, FarmOf(context), e)).ToArray()));

        // The contractor's employees who worked in the pay week.
        app.MapGet("/employee/dtosforcontractor/{contractorId:int}/{year:int}/{week:int}", (HttpContext context, int contractorId, int year, int week) =>
        {
            var (org, pay) = (FarmOf(context), new YummyWeek(year, week));
            return Results.Json(People(state, org)
                .Where(e => (int?)e["contractorId"] == contractorId && WorkDays(state, org, Id(e)).Any(d => Day(d) >= pay.StartDate && Day(d) <= pay.EndDate))
                .Select(e => Dto(state, org, e)).ToArray());
        });

        app.MapGet("/employee/lastworked", (HttpContext context) =>
            Proto(People(state, FarmOf(context)).Select(e => new LastWorkedInfo(Id(e), LastWorked(state, FarmOf(context), Id(e)))).ToList()));

        // Every active employee holding a visa; the screens pick those close to expiry.
        app.MapGet("/employee/expiringvisas", (HttpContext context) =>
            Result(People(state, FarmOf(context)).Where(e => (bool)e["isActive"]! && e["visaExpiry"] is not null)
                .Select(e => new WorkerVisaInfo(Id(e), StartOf(state, FarmOf(context), Id(e)), LastWorked(state, FarmOf(context), Id(e)), (DateTime)e["visaExpiry"]!)).ToArray()));

        app.MapGet("/employee/taxtypes", () =>
            Proto(state.Seed("taxTableTypes").Select(t => new TaxTableType((string)t!["taxType"]!, (string)t["description"]!)).ToList()));

        // A working holiday maker's days worked since starting, towards a second visa.
        app.MapGet("/employee/secondvisa/{id:int}", (HttpContext context, int id) =>
        {
            var org = FarmOf(context);
            if (People(state, org).FirstOrDefault(e => Id(e) == id) is not { } e) return Fail($"Employee {id} not found");
            if ((string?)e["taxType"] != TaxTableType.WorkingHolidayMaker) return Fail($"Employee {id} is not a working holiday maker");
            var days = WorkDays(state, org, id).Select(Day).Distinct().ToArray();
            var start = StartOf(state, org, id) ?? (days.Length == 0 ? DateTime.Today : days.Min());
            return Result(new SecondVisaWorkSummary(start, DateTime.Today, days.Count(d => d >= start && d <= DateTime.Today), id));
        });

        app.MapGet("/employee/workdays/{id:int}", (HttpContext context, int id) =>
            Proto(WorkDays(state, FarmOf(context), id).Select(d => new EmployeeWorkDay(id, Day(d), (int)d["activityId"]!, ActivityName(state, (int)d["activityId"]!), (decimal)d["hoursWorked"]!)).ToList()));

        app.MapGet("/employee/accounts/{id:int}", (HttpContext context, int id) =>
            Proto(Rows(state, "employeeAccounts", FarmOf(context)).Where(a => Id(a) == id).Select(a => a.Deserialize<EmployeeAccount>(JsonSerializerOptions.Web)!).ToList()));

        app.MapGet("/employee/employmenthistory/{id:int}", (HttpContext context, int id) =>
        {
            var org = FarmOf(context);
            return Proto(new EmploymentHistory(
                Periods(state, org, id).Select(p => new EmploymentRecord(id, (int)p["contractorId"]!, (int?)p["employerId"] ?? 0, (DateTime)p["startDate"]!, (DateTime?)p["terminationDate"])).ToArray(),
                Transitions(state, org, id).Select(t => new EmploymentVars(id, (DateTime)t["effectiveDate"]!, (string)t["taxType"]!, (string)t["employmentBasis"]!, (string)t["classificationLevel"]!, (decimal?)t["hourlyRateBase"])).ToArray()));
        });

        app.MapGet("/employee/accruals/{id:int}", (HttpContext context, int id) =>
            Proto(Accruals(state, FarmOf(context), id).ToList()));

        // Each entitlement's balance, what was accrued and what was taken, from the accruals.
        app.MapGet("/employee/entitlements/{id:int}", (HttpContext context, int id) =>
            Proto(Accruals(state, FarmOf(context), id).GroupBy(a => (a.ContractorId, a.EntitlementTypeId)).Select(g => new PayeeEntitlementDisplay(id, g.Key.ContractorId, g.Key.EntitlementTypeId,
                EntitlementType.GetEntitlements().First(t => t.Id == g.Key.EntitlementTypeId).Description, g.Sum(a => a.Quantity), g.Where(a => a.Quantity > 0).Sum(a => a.Quantity), g.Where(a => a.Quantity < 0).Sum(a => a.Quantity)))
                .OrderBy(e => e.Description).ToList()));

        // The farms where the worker is employed, from the worker's workplaces.
        app.MapGet("/employee/workerfarms/{workerId:long}", (long workerId) =>
            Results.Json(state.Seed("employments").Where(e => (long)e!["workerId"]! == workerId).SelectMany(e => e!["workplaces"]!.AsArray())
                .Select(w => new { farmCode = (string?)w!["organisationCode"], farmShortCode = (string?)w["orgShortCode"], employeeId = ((int)w["localEmployeeId"]!).ToString() }).ToArray()));

        // The employees who worked in the period, at the activity when one is named.
        app.MapGet("/employee/search/{start:datetime}/{end:datetime}/{activityId:int?}", (HttpContext context, DateTime start, DateTime end, int? activityId) =>
            Result(Rows(state, "employeeWorkDays", FarmOf(context))
                .Where(d => Day(d) >= start && Day(d) <= end && (activityId is null || (int)d["activityId"]! == activityId)).Select(Id).Distinct().Order().ToArray()));

        app.MapGet("/people/employment/employees/{id:int}/deep-scan", (HttpContext context, int id) =>
            People(state, FarmOf(context)).FirstOrDefault(e => Id(e) == id) is { } e ? Results.Json(DeepScan(state, FarmOf(context), e)) : Results.NotFound());

        // --- Employee reports (001 EmployeeReportWebQuery) ---
        // Hours each employee worked in the days up to the date, against the hour limit.
        app.MapGet("/employeereport/accumulatedhours/{asOf:datetime}/{hourLimit:int}/{days:int}", (HttpContext context, DateTime asOf, int hourLimit, int days) =>
        {
            var org = FarmOf(context);
            var windowStart = asOf.AddDays(1 - days);
            return Proto(People(state, org).Select(e => (Employee: e, Days: WorkDays(state, org, Id(e)).Where(d => Day(d) >= windowStart && Day(d) <= asOf).ToArray()))
                .Where(x => x.Days.Length > 0).Select(x =>
                {
                    var all = WorkDays(state, org, Id(x.Employee)).Where(d => Day(d) <= asOf).Select(Day).ToArray();
                    var start = StartOf(state, org, Id(x.Employee)) ?? all.Min();
                    var hours = x.Days.Sum(d => (decimal)d["hoursWorked"]!);
                    return new AccumulatedHoursRecord(Id(x.Employee), Name(x.Employee), ContractorName(state, org, (int)x.Employee["contractorId"]!), start, all.Max(), Monday(all.Min()),
                        (asOf - start).Days, x.Days.Select(Day).Distinct().Count(), windowStart, asOf, 0, hours, hours, Math.Round(hours / hourLimit, 4), Math.Round(hours / days, 4));
                }).ToList());
        });

        // Each active employee's pay conditions on the date and the hourly rate they give.
        app.MapGet("/employeereport/payvars/{asOf:datetime}", (HttpContext context, DateTime asOf) =>
        {
            var org = FarmOf(context);
            return Result(People(state, org).Where(e => (bool)e["isActive"]!).Select(e => (Employee: e, Pay: Transitions(state, org, Id(e)).LastOrDefault(t => (DateTime)t["effectiveDate"]! <= asOf)))
                .Where(x => x.Pay is not null).Select(x =>
                {
                    var level = (string)x.Pay!["classificationLevel"]!;
                    var basis = (string)x.Pay["employmentBasis"]!;
                    var awardBase = (decimal)state.Seed("classificationRates").First(r => (string?)r!["classificationLevel"] == level)!["hourlyRateBase"]!;
                    var custom = (decimal?)x.Pay["hourlyRateBase"];
                    var loading = basis == "C" ? 1.25m : 1m;
                    return new EmployeePayVarsReport(Id(x.Employee), Name(x.Employee), ContractorName(state, org, (int)x.Employee["contractorId"]!), StartOf(state, org, Id(x.Employee)) ?? (DateTime)x.Pay["effectiveDate"]!,
                        WorkDays(state, org, Id(x.Employee)).Where(d => Day(d) <= asOf).Select(Day).Distinct().Count(), null, (string)x.Pay["taxType"]!, basis, level, (DateTime)x.Pay["effectiveDate"]!,
                        custom ?? awardBase, Math.Round((custom ?? awardBase) * loading, 2), Math.Round(awardBase * loading, 2), custom, asOf);
                }).ToArray());
        });

        // Hours per employee and week (from Monday): hourly and piecework, beyond 38 as overtime.
        app.MapPost("/employeereport/weeklyhours/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end, [Microsoft.AspNetCore.Mvc.FromBody] int[] ids) =>
        {
            var org = FarmOf(context);
            return Result(People(state, org).Where(e => ids.Contains(Id(e))).SelectMany(e => WorkDays(state, org, Id(e)).Where(d => Day(d) >= start && Day(d) <= end)
                .GroupBy(d => Monday(Day(d))).OrderBy(g => g.Key).Select(g =>
                {
                    var piece = g.Where(d => IsPiecework(state, (int)d["activityId"]!)).Sum(d => (decimal)d["hoursWorked"]!);
                    var total = g.Sum(d => (decimal)d["hoursWorked"]!);
                    return new EmployeeWeeklyHoursRecord(Id(e), Name(e), ContractorName(state, org, (int)e["contractorId"]!), g.Key, total, total - piece, piece, Math.Max(0, total - 38));
                })).ToArray());
        });

        // --- Tag numbers and BSBs ---
        app.MapGet("/tagnumber", (HttpContext context) =>
            Results.Json(Rows(state, "tagNumbers", FarmOf(context)).Select(t => new Yummy.Work.TagNumber((int)t["id"]!, (int)t["number"]!, Id(t), (string)t["region"]!)).ToArray()));

        // The bank's code for a BSB (digits only, so "062-000" is "062000"), or "Invalid".
        app.MapGet("/bsb/validate/{bsb}", (string bsb) =>
        {
            var digits = new string(bsb.Where(char.IsAsciiDigit).ToArray());
            return Results.Json((string?)state.Seed("bsbTable").FirstOrDefault(b => (string?)b!["bsb"] == digits)?["bank"] ?? "Invalid");
        });

        // --- Dongas (001 DongasWebQuery) ---
        app.MapGet("/donga/", (HttpContext context) =>
            Results.Json(Rows(state, "dongas", FarmOf(context)).Select(d => d.Deserialize<Donga>(JsonSerializerOptions.Web)).ToList()));

        app.MapGet("/donga/occupancy/employee/{id:int}", (HttpContext context, int id) =>
            Results.Json(Occupancy(state, FarmOf(context)).Where(o => o.PersonId == id).FirstOrDefault(o => o.UnassignedAt is null)));

        app.MapGet("/donga/occupancy/employee/{id:int}/previous", (HttpContext context, int id) =>
            Results.Json(Occupancy(state, FarmOf(context)).Where(o => o.PersonId == id && o.UnassignedAt is not null).OrderByDescending(o => o.AssignedAt).ToList()));

        app.MapGet("/donga/{id:int}/occupants", (HttpContext context, int id) =>
        {
            var occupants = Occupancy(state, FarmOf(context)).Where(o => o.DongaId == id && o.UnassignedAt is null).Select(o => o.PersonId).ToHashSet();
            return Results.Json(state.Seed("employeeSummaries").Where(e => occupants.Contains(Id(e!))).ToArray());
        });

        app.MapGet("/donga/occupancy/overview", (HttpContext context) =>
            Results.Json(Occupancy(state, FarmOf(context)).Where(o => o.UnassignedAt is null).ToList()));

        // What each current occupant owes: a week's rent for each week begun since moving in, less
        // the rent taken from pay.
        app.MapGet("/donga/rent/current", (HttpContext context) =>
            Results.Json(Occupancy(state, FarmOf(context)).Where(o => o.UnassignedAt is null)
                .Select(o => new RentInfoRecord(o.PersonId, RentWeeks(state, FarmOf(context), o).LastOrDefault()?.Owing ?? 0)).ToList()));

        app.MapGet("/donga/rent/audit/{id:int}", (HttpContext context, int id) =>
            Results.Json(Occupancy(state, FarmOf(context)).Where(o => o.PersonId == id && o.UnassignedAt is null).SelectMany(o => RentWeeks(state, FarmOf(context), o)).ToList()));

        // --- People groups (004 FmsWebGroupSource, FmsWebGroupBadgeQuery, FmsPeopleGroupFundEditor) ---
        app.MapGet("/people/groups/counts", (HttpContext context, string ids) =>
            Results.Json(ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Where(id => GroupRows(state, FarmOf(context), id, DefaultGroupWindow(id)) is not null)
                .Select(id => new PeopleGroupBadge(id, GroupRows(state, FarmOf(context), id, DefaultGroupWindow(id))!.Count, DateTimeOffset.Now)).ToList()));

        app.MapGet("/people/groups/{groupId}", (HttpContext context, string groupId, DateTime? from, DateTime? to) =>
            GroupRows(state, FarmOf(context), groupId, (from, to)) is { } rows ? Results.Json(new { rows, statusMessage = (string?)null }) : Results.NotFound());

        app.MapGet("/super/funds/search", (string? text, int? max) =>
            Results.Json(state.Seed("superFundCatalogue").Select(f => f.Deserialize<Talredex.Super.SuperFundCatalogRow>(JsonSerializerOptions.Web)!)
                .Where(f => string.IsNullOrWhiteSpace(text) || f.Usi.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) || (f.Name ?? "").Contains(text.Trim(), StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.Name).Take(max ?? 20).ToList()));

        // --- Host pay differences: the linked Hosts, and each Host employee whose pay differs from Home ---
        app.MapGet("/people/groups/host-pay-discrepancies/hosts", (HttpContext context, DateTime from, DateTime to) =>
            Results.Json(new HostPayHostListPayload(Hosts(state, FarmOf(context)).Select(h => new HostPayHostOption(h.Code, h.Name, h.EmployerIds.Length)).ToList())));

        app.MapGet("/people/groups/host-pay-discrepancies/host-counts", (HttpContext context, DateTime from, DateTime to) =>
            Results.Json(new HostPayHostCountPayload(Hosts(state, FarmOf(context))
                .Select(h => new HostPayHostCount(h.Code, HostPayRows(state, FarmOf(context), h.Code, from, to).Select(r => r.EmployeeId).Distinct().Count(), DateTimeOffset.Now)).ToList())));

        app.MapGet("/people/groups/host-pay-discrepancies", (HttpContext context, string host, DateTime from, DateTime to) =>
            Results.Json(new PeopleGroupListPayload<HostPayDiscrepancyRow>(HostPayRows(state, FarmOf(context), host, from, to))));

        // --- Employment timeline issues of this farm and its linked Hosts ---
        app.MapGet("/people/groups/employment-timeline-issues/scopes", (HttpContext context, DateTime from, DateTime to) =>
            Results.Json(new EmploymentAlignmentScopeListPayload(Scopes(state, FarmOf(context))
                .Select(s => new EmploymentAlignmentScopeOption(s.Code, s.Name, s.Code == FarmOf(context), s.EmployerIds.Length)).ToList())));

        app.MapGet("/people/groups/employment-timeline-issues/scope-counts", (HttpContext context, DateTime from, DateTime to) =>
            Results.Json(new EmploymentAlignmentScopeCountPayload(Scopes(state, FarmOf(context))
                .Select(s => new EmploymentAlignmentScopeCount(s.Code, TimelineIssues(state, s.Code, from, to).Count, DateTimeOffset.Now)).ToList())));

        app.MapGet("/people/groups/employment-timeline-issues", (HttpContext context, string scopeCode, DateTime from, DateTime to) =>
            Scopes(state, FarmOf(context)).Any(s => s.Code == scopeCode)
                ? Results.Json(new PeopleGroupListPayload<EmploymentTimelineIssueRow>(TimelineIssues(state, scopeCode, from, to)))
                : Results.Json(new PeopleGroupListPayload<EmploymentTimelineIssueRow>([], $"{scopeCode} is not linked to this farm.")));

        // --- Employment workspace (004 FmsEmploymentWorkspaceSource) ---
        app.MapGet("/people/employment/host-allocation/options", (HttpContext context) =>
        {
            var org = FarmOf(context);
            return Results.Json(new HostAllocationOptionsPayload(Hosts(state, org).Select(h => new HostAllocationHostOption(h.Code, h.Name, h.EmployerIds,
                People(state, org).Count(e => HostEmployee(state, h.Code, e) is not null), HomeGaps(state, org, h.Code, DateTime.MinValue).Count)).ToList(), null, org));
        });

        app.MapPost("/people/employment/host-allocation/cohort", async (HttpContext context) =>
        {
            var request = (await context.Request.ReadFromJsonAsync<HostAllocationCohortRequest>(JsonSerializerOptions.Web))!;
            return Results.Json(new HostAllocationCohortPayload(Cohort(state, FarmOf(context), request), request.From, DateTime.Today));
        });

        app.MapPost("/people/employment/host-allocation/preview", async (HttpContext context) =>
        {
            var (org, request) = (FarmOf(context), (await context.Request.ReadFromJsonAsync<HostAllocationPreviewRequest>(JsonSerializerOptions.Web))!);
            if (request.Cohort is null) return Results.BadRequest("The preview names no cohort.");
            var target = request.Cohort.TargetHostOrganisationCode ?? "";
            var candidates = Cohort(state, org, request.Cohort with { From = DateTime.MinValue, RequireRecentActivity = false });
            return Results.Json(new HostAllocationPreviewPayload(org, target, request.Employees.Select(s => AllocationPreview(state, org, target, request.EmploymentStartDate, s, candidates.FirstOrDefault(c => c.HomeEmployeeId == s.HomeEmployeeId))).ToList()));
        });

        app.MapGet("/people/employment/host-allocation/home-gaps/counts", (HttpContext context, DateTime from) =>
            Results.Json(new HostAllocationHomeGapCountsPayload(Hosts(state, FarmOf(context)).Select(h => (h.Code, Gaps: HomeGaps(state, FarmOf(context), h.Code, from))).Select(h =>
                new HostAllocationHomeGapCount(h.Code, h.Gaps.Count, h.Gaps.Count(g => g.Kinds.Contains(HostAllocationHomeGapKind.MissingCentralLink)),
                    h.Gaps.Count(g => g.Kinds.Contains(HostAllocationHomeGapKind.MissingHomeEmployee)), h.Gaps.Count(g => g.Kinds.Contains(HostAllocationHomeGapKind.MissingWorkerId)), 0)).ToList(), DateTime.Now)));

        app.MapGet("/people/employment/host-allocation/home-gaps/{host}", (HttpContext context, string host, DateTime from) =>
            Results.Json(new HostAllocationHomeGapScanPayload(host, HomeGaps(state, FarmOf(context), host, from), DateTime.Now)));

        app.MapGet("/people/employment/bulk/options", (HttpContext context) =>
        {
            var org = FarmOf(context);
            return Results.Json(new EmploymentBulkOptionsPayload(Contractors(state, org).Select(c => new EmploymentBulkContractorOption((int)c["contractorId"]!, (string)c["contractorName"]!, (int?)c["employerId"], (bool?)c["archived"] ?? false,
                Rows(state, "employeeWorkDays", org).Where(d => (int?)d["contractorId"] == (int)c["contractorId"]!).Select(Day).DefaultIfEmpty().Max() is var last && last != default ? last : null,
                People(state, org).Where(e => (int?)e["contractorId"] == (int)c["contractorId"]!).Select(e => Created(e).Date).DefaultIfEmpty().Max() is var made && made != default ? made : null)).ToList()));
        });

        app.MapGet("/people/employment/bulk/candidates", (HttpContext context, EmploymentBulkCohort cohort, DateTime from, string? sourceContractorId) =>
            Results.Json(new EmploymentBulkCandidatesPayload(BulkCandidates(state, FarmOf(context), cohort, from, IntOrNull(sourceContractorId), null))));

        app.MapGet("/people/employment/bulk/conditions/candidates", (HttpContext context, DateTime periodFrom, DateTime periodThrough, DateTime effectiveDate, string? sourceContractorId) =>
            Results.Json(new EmploymentConditionsCandidatesPayload(ConditionsCandidates(state, FarmOf(context), periodFrom, periodThrough, effectiveDate, IntOrNull(sourceContractorId)), periodFrom, periodThrough, effectiveDate)));

        app.MapPost("/people/employment/bulk/preview", async (HttpContext context) =>
        {
            var (org, request) = (FarmOf(context), (await context.Request.ReadFromJsonAsync<EmploymentBulkPreviewRequest>(JsonSerializerOptions.Web))!);
            var target = Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == request.TargetContractorId);
            if (target is null) return Results.Json(new EmploymentBulkPreviewPayload([], $"Contractor {request.TargetContractorId} not found."));
            return Results.Json(new EmploymentBulkPreviewPayload(BulkCandidates(state, org, request.Cohort, request.From, request.SourceContractorId, request.EmployeeIds).Select(c =>
            {
                var pay = PayAt(state, org, c.EmployeeId, request.StartDate) ?? new EmploymentPaySetup((string?)Person(state, org, c.EmployeeId)["taxType"] ?? "res", "C", "Level 1");
                var already = c.CurrentContractorId == request.TargetContractorId && c.CurrentEmploymentStartDate <= request.StartDate;
                List<string> blockers = c.CurrentEmploymentStartDate > request.StartDate ? [$"Current employment starts {c.CurrentEmploymentStartDate:d MMM yyyy}, after the new start."] : [];
                return new EmploymentBulkPreviewItem(c.EmployeeId, c.DisplayName, c.CurrentContractorId, c.CurrentContractorName ?? "", request.TargetContractorId, (string)target["contractorName"]!, (int?)target["employerId"],
                    request.StartDate, pay.TaxType, pay.EmploymentBasis, pay.ClassificationLevel, pay.HourlyRateBase, !already && blockers.Count == 0, already,
                    already ? $"Already employed under {target["contractorName"]}." : $"Begin under {target["contractorName"]} from {request.StartDate:d MMM yyyy}.", blockers);
            }).ToList()));
        });

        app.MapPost("/people/employment/bulk/termination/preview", async (HttpContext context) =>
        {
            var (org, request) = (FarmOf(context), (await context.Request.ReadFromJsonAsync<EmploymentTerminationPreviewRequest>(JsonSerializerOptions.Web))!);
            return Results.Json(new EmploymentTerminationPreviewPayload(BulkCandidates(state, org, request.Cohort, request.From, request.SourceContractorId, request.EmployeeIds).Select(c =>
            {
                var period = Periods(state, org, c.EmployeeId).LastOrDefault();
                var end = request.TerminationDate ?? LastWorked(state, org, c.EmployeeId) ?? DateTime.Today;
                List<string> blockers = period is null ? ["No employment to end."] : (DateTime)period["startDate"]! > end ? ["Termination is before the employment starts."] : [];
                var already = period is not null && (DateTime?)period["terminationDate"] == end;
                return new EmploymentTerminationPreviewItem(c.EmployeeId, c.DisplayName, (int?)period?["contractorId"] ?? 0, c.CurrentContractorName ?? "", (int?)period?["employerId"],
                    (DateTime?)period?["startDate"] ?? default, end, !already && blockers.Count == 0, already, already ? "Already terminated." : $"End employment on {end:d MMM yyyy}.", blockers);
            }).ToList()));
        });

        app.MapPost("/people/employment/bulk/conditions/preview", async (HttpContext context) =>
        {
            var (org, request) = (FarmOf(context), (await context.Request.ReadFromJsonAsync<EmploymentConditionsPreviewRequest>(JsonSerializerOptions.Web))!);
            var candidates = ConditionsCandidates(state, org, request.From, request.PeriodThrough ?? request.EffectiveDate, request.EffectiveDate, request.SourceContractorId)
                .Where(c => request.EmployeeIds is null || request.EmployeeIds.Contains(c.EmployeeId));
            return Results.Json(new EmploymentConditionsPreviewPayload(candidates.Select(c =>
            {
                var (tax, basis, level) = (request.Amendment?.TaxType ?? request.TaxType ?? c.TaxType, request.Amendment?.EmploymentBasis ?? request.EmploymentBasis ?? c.EmploymentBasis, request.Amendment?.ClassificationLevel ?? request.ClassificationLevel ?? c.ClassificationLevel);
                var rate = request.Amendment?.CustomHourlyRateBase ?? request.HourlyRateBase ?? c.CustomHourlyRateBase;
                var already = (tax, basis, level, rate) == (c.TaxType, c.EmploymentBasis, c.ClassificationLevel, c.CustomHourlyRateBase);
                List<string> blockers = c.MissingEmploymentRecord ? ["No employment record covers the effective date."] : [];
                return new EmploymentConditionsPreviewItem(c.EmployeeId, c.DisplayName, c.ContractorId, c.ContractorName, c.EmployerId, c.EmploymentStartDate ?? c.ResolvedEffectiveDate, request.EffectiveDate, c.ResolvedEffectiveDate,
                    c.PaySetupEffectiveDate, c.TaxType, c.EmploymentBasis, c.ClassificationLevel, c.CustomHourlyRateBase, tax, basis, level, rate, !already && blockers.Count == 0, already,
                    already ? "Conditions already match." : $"{c.ClassificationLevel} {c.EmploymentBasis} to {level} {basis} from {c.ResolvedEffectiveDate:d MMM yyyy}.", blockers);
            }).ToList()));
        });

        MapPeopleAppliers(state);
        MapPeopleRecordAppliers(state);
    }

    // --- Commands these pages read back ---
    static void MapPeopleAppliers(FarmApiState state)
    {
        // Fast IDs: a local employee under the contractor, employed from the start date; a possible
        // duplicate (same names and birth date, email or passport) is refused unless created anyway.
        state.Appliers[nameof(CreateFastIdLocalEmployeeCommand)] = (body, org) =>
        {
            var command = body.Deserialize<CreateFastIdLocalEmployeeCommand>(TalredexJsonSerializer.Options)!;
            if (string.IsNullOrWhiteSpace(command.FirstName) || string.IsNullOrWhiteSpace(command.LastName)) throw new ArgumentException("First and last name are required.");
            var contractor = Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == command.ContractorId) ?? throw new ArgumentException($"Contractor {command.ContractorId} not found.");
            var duplicate = People(state, org).FirstOrDefault(e => Same(e["email"], command.Email) || Same(e["passportNumber"], command.PassportNumber)
                || (Same(e["firstName"], command.FirstName) && Same(e["lastName"], command.LastName) && (DateTime?)e["dateOfBirth"] == command.DateOfBirth));
            if (duplicate is not null && !command.CreateAnyway) throw new InvalidOperationException($"{Name(duplicate)} (employee {Id(duplicate)}) may be the same person; create anyway to add another.");
            var id = People(state, org).Concat(state.Seed("employeeSummaries").Where(e => (string?)e!["orgCode"] is null || Same(e["orgCode"], org))!).Select(Id).DefaultIfEmpty().Max() + 1;
            var employerId = (int?)contractor["employerId"];
            state.Seed("employeeSummaries").Add(new JsonObject { ["employeeId"] = id, ["firstName"] = command.FirstName, ["lastName"] = command.LastName, ["knownAs"] = command.KnownAs ?? "", ["isActive"] = true, ["contractorId"] = command.ContractorId, ["modifiedAt"] = DateTimeOffset.Now, ["orgCode"] = org });
            state.Seed("employeeDetails").Add(new JsonObject
            {
                ["orgCode"] = org, ["employeeId"] = id, ["workerId"] = null, ["firstName"] = command.FirstName, ["lastName"] = command.LastName, ["knownAs"] = command.KnownAs ?? "",
                ["dateOfBirth"] = command.DateOfBirth, ["email"] = command.Email, ["passportNumber"] = command.PassportNumber, ["contractorId"] = command.ContractorId, ["isActive"] = true,
                ["taxType"] = command.TaxType, ["employmentBasis"] = Array.IndexOf(new[] { "", "C", "P", "F" }, command.EmploymentBasis), ["classificationLevel"] = int.TryParse(command.ClassificationLevel?.Replace("Level", "").Trim(), out var level) ? level : null,
                ["taxFileNumber"] = null, ["superFundName"] = null, ["superFundUSI"] = null, ["superFundMemberNumber"] = null, ["phoneMobile"] = null, ["notes"] = "", ["created"] = DateTimeOffset.Now, ["creator"] = "fast-ids"
            });
            state.Seed("employmentPeriods").Add(new JsonObject { ["orgCode"] = org, ["employeeId"] = id, ["contractorId"] = command.ContractorId, ["employerId"] = employerId, ["startDate"] = command.StartDate.Date, ["terminationDate"] = null });
            AddTransition(state, org, id, command.StartDate.Date, new EmploymentPaySetup(command.TaxType, command.EmploymentBasis, command.ClassificationLevel));
            var name = $"{command.FirstName} {command.LastName}";
            return Outcome(new WorkerIntakeCommandOutcome(WorkerIntakeOutcomeCode.ReadyToPrintIdCard, WorkerIntakeSeverity.Success, $"{name} is employee {id} under {contractor["contractorName"]}; the ID card can be printed.",
                [WorkerIntakeNextActionCode.PrintIdCard], [], [], [], [], null, id, null, org, null, employerId, true));
        };

        // The group fixes: each employee's TFN, email, birth date or member number, each checked on its own.
        state.Appliers[nameof(SetPayrollProfileFieldsCommand)] = (body, org) =>
        {
            var command = body.Deserialize<SetPayrollProfileFieldsCommand>(TalredexJsonSerializer.Options)!;
            return Outcome(new SetPayrollProfileFieldsOutcome(command.Updates.Select(update =>
            {
                if (People(state, org).FirstOrDefault(e => Id(e) == update.EmployeeId) is not JsonObject employee) return new PayrollProfileFieldOutcome(update.EmployeeId, false, $"Employee {update.EmployeeId} not found.");
                if (!update.HasAnyField) return new PayrollProfileFieldOutcome(update.EmployeeId, false, "Nothing to save.");
                var check = new[]
                {
                    update.Tfn is null ? (true, "") : Employee.ValidateTFN(update.Tfn),
                    update.Email is null ? (true, "") : Employee.ValidateEmail(update.Email),
                    update.DateOfBirth is null ? (true, "") : Employee.ValidateDoB(update.DateOfBirth),
                }.FirstOrDefault(c => !c.Item1);
                if (check.Item2 is { Length: > 0 } error) return new PayrollProfileFieldOutcome(update.EmployeeId, false, error);
                if (update.Tfn is not null) employee["taxFileNumber"] = decimal.Parse(new string(update.Tfn.Where(char.IsAsciiDigit).ToArray()), CultureInfo.InvariantCulture);
                if (update.Email is not null) employee["email"] = update.Email.Trim();
                if (update.DateOfBirth is not null) employee["dateOfBirth"] = update.DateOfBirth.Value.Date;
                if (!string.IsNullOrWhiteSpace(update.SuperMemberNumber)) employee["superFundMemberNumber"] = update.SuperMemberNumber.Trim();
                return new PayrollProfileFieldOutcome(update.EmployeeId, true);
            }).ToArray()));
        };

        state.Appliers[nameof(SetEmployeeSuperFundCommand)] = (body, org) =>
        {
            var command = body.Deserialize<SetEmployeeSuperFundCommand>(TalredexJsonSerializer.Options)!;
            var fund = state.Seed("superFundCatalogue").FirstOrDefault(f => Same(f!["usi"], command.Usi)) ?? throw new ArgumentException($"Fund {command.Usi} is not in the catalogue.");
            var updated = People(state, org).Where(e => command.EmployeeIds.Contains(Id(e))).Count(e => SetFund(e, fund));
            return Outcome(new SetEmployeeSuperFundOutcome((string)fund["usi"]!, (string?)fund["name"], updated));
        };

        // Each employee's employer's default fund; employees whose employer has none are reported.
        state.Appliers[nameof(ApplyDefaultSuperFundCommand)] = (body, org) =>
        {
            var command = body.Deserialize<ApplyDefaultSuperFundCommand>(TalredexJsonSerializer.Options)!;
            var without = new List<int>();
            var updated = 0;
            foreach (var employee in People(state, org).Where(e => command.EmployeeIds.Contains(Id(e))))
            {
                var employerId = EmployerOf(state, org, (int)employee["contractorId"]!);
                var usi = (string?)state.Seed("employerDefaultSuperFunds").FirstOrDefault(d => (int?)d!["employerId"] == employerId)?["usi"];
                if (usi is null || state.Seed("superFundCatalogue").FirstOrDefault(f => Same(f!["usi"], usi)) is not { } fund) without.Add(Id(employee));
                else if (SetFund(employee, fund)) updated++;
            }
            return Outcome(new ApplyDefaultSuperFundOutcome(updated, without.ToArray()));
        };

        // The employment workspace's queued changes, each answered with its items' results.
        state.Appliers[nameof(BeginEmployeesUnderContractorCommand)] = (body, org) =>
        {
            var command = body.Deserialize<BeginEmployeesUnderContractorCommand>(TalredexJsonSerializer.Options)!;
            var target = Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == command.TargetContractorId) ?? throw new ArgumentException($"Contractor {command.TargetContractorId} not found.");
            return BulkResult(command.Employees.Select(item =>
            {
                if (People(state, org).FirstOrDefault(e => Id(e) == item.EmployeeId) is not JsonObject employee) return Item(item.EmployeeId, item.DisplayName, false, false, "Employee not found.");
                var open = Periods(state, org, item.EmployeeId).LastOrDefault(p => p["terminationDate"] is null);
                if (open is not null && (int)open["contractorId"]! == command.TargetContractorId && (DateTime)open["startDate"]! <= command.StartDate) return Item(item.EmployeeId, item.DisplayName, true, true, "Already employed under this contractor.");
                if (open is not null && (int?)open["contractorId"] != item.ExpectedSourceContractorId) return Item(item.EmployeeId, item.DisplayName, false, false, "The current contractor changed since the preview.");
                if (open is not null) open["terminationDate"] = command.StartDate.Date.AddDays(-1);
                state.Seed("employmentPeriods").Add(new JsonObject { ["orgCode"] = org, ["employeeId"] = item.EmployeeId, ["contractorId"] = command.TargetContractorId, ["employerId"] = (int?)target["employerId"], ["startDate"] = command.StartDate.Date, ["terminationDate"] = null });
                AddTransition(state, org, item.EmployeeId, command.StartDate.Date, item.InitialPaySetup);
                employee["contractorId"] = command.TargetContractorId;
                if (state.Seed("employeeSummaries").FirstOrDefault(e => Id(e!) == item.EmployeeId) is JsonObject summary) summary["contractorId"] = command.TargetContractorId;
                return Item(item.EmployeeId, item.DisplayName, true, false, $"Employed under {target["contractorName"]} from {command.StartDate:d MMM yyyy}.");
            }));
        };

        state.Appliers[nameof(TerminateEmployeesCommand)] = (body, org) =>
            BulkResult(body.Deserialize<TerminateEmployeesCommand>(TalredexJsonSerializer.Options)!.Employees.Select(item =>
            {
                if (Periods(state, org, item.EmployeeId).FirstOrDefault(p => (int)p["contractorId"]! == item.ExpectedContractorId && ((DateTime)p["startDate"]!).Date == item.ExpectedEmploymentStartDate.Date) is not JsonObject period)
                    return Item(item.EmployeeId, item.DisplayName, false, false, "The employment changed since the preview.");
                if ((DateTime?)period["terminationDate"] == item.TerminationDate.Date) return Item(item.EmployeeId, item.DisplayName, true, true, "Already terminated.");
                period["terminationDate"] = item.TerminationDate.Date;
                return Item(item.EmployeeId, item.DisplayName, true, false, $"Employment ends {item.TerminationDate:d MMM yyyy}.");
            }));

        state.Appliers[nameof(ChangeEmployeesPayConditionsCommand)] = (body, org) =>
        {
            var command = body.Deserialize<ChangeEmployeesPayConditionsCommand>(TalredexJsonSerializer.Options)!;
            return BulkResult(command.Employees.Select(item =>
            {
                var (date, pay) = ((item.EffectiveDate ?? command.EffectiveDate).Date, item.PaySetup ?? command.PaySetup);
                if (!Periods(state, org, item.EmployeeId).Any(p => (int)p["contractorId"]! == item.ExpectedContractorId && ((DateTime)p["startDate"]!).Date == item.ExpectedEmploymentStartDate.Date))
                    return Item(item.EmployeeId, item.DisplayName, false, false, "The employment changed since the preview.");
                if (PayAt(state, org, item.EmployeeId, date)?.Normalize() == pay.Normalize()) return Item(item.EmployeeId, item.DisplayName, true, true, "Conditions already match.");
                AddTransition(state, org, item.EmployeeId, date, pay);
                return Item(item.EmployeeId, item.DisplayName, true, false, $"{pay.ClassificationLevel} {pay.EmploymentBasis} from {date:d MMM yyyy}.");
            }));
        };

        // A linked Host's employment and pay timeline made the same as Home's from the date.
        state.Appliers[nameof(Talredex.Work.RepairHostedEmployeeEmploymentAndPayCommand)] = (body, org) =>
        {
            var command = body.Deserialize<Talredex.Work.RepairHostedEmployeeEmploymentAndPayCommand>(TalredexJsonSerializer.Options)!;
            var items = command.WorkerIds.Select(workerId =>
            {
                var home = People(state, command.HomeDb).FirstOrDefault(e => (long?)e["workerId"] == workerId);
                var host = People(state, command.HostDb).FirstOrDefault(e => (long?)e["workerId"] == workerId);
                if (home is null || host is null) return new Yummy.Work.Reporting.HostedWorkPayProfileSyncItem(workerId, home is null ? 0 : Id(home), host is null ? 0 : Id(host), home is null ? "" : Name(home), null, null, null, false, $"Worker {workerId} is not employed at both farms.");
                var date = command.EffectiveDate.Date;
                var homePay = Transitions(state, command.HomeDb, Id(home)).Select(t => (Date: (DateTime)t["effectiveDate"]!, Pay: Pay(t))).ToArray();
                var wanted = homePay.Where(t => t.Date <= date).TakeLast(1).Select(t => (Date: date, t.Pay)).Concat(homePay.Where(t => t.Date > date)).ToArray();
                var hostPay = Transitions(state, command.HostDb, Id(host)).Where(t => (DateTime)t["effectiveDate"]! >= date).ToArray();
                var covered = Periods(state, command.HostDb, Id(host)).Any(p => (int?)p["employerId"] == command.EmployerId && (DateTime)p["startDate"]! <= date && ((DateTime?)p["terminationDate"] ?? DateTime.MaxValue) >= date);
                var last = wanted.LastOrDefault().Pay;
                if (covered && hostPay.Select(t => ((DateTime)t["effectiveDate"]!, Pay(t).Normalize())).SequenceEqual(wanted.Select(t => (t.Date, t.Pay.Normalize()))))
                    return new Yummy.Work.Reporting.HostedWorkPayProfileSyncItem(workerId, Id(home), Id(host), Name(host), last?.EmploymentBasis, last?.ClassificationLevel, last?.HourlyRateBase, true, "Already matches Home.", true);
                if (!covered) state.Seed("employmentPeriods").Add(new JsonObject { ["orgCode"] = command.HostDb, ["employeeId"] = Id(host), ["contractorId"] = (int)host["contractorId"]!, ["employerId"] = command.EmployerId, ["startDate"] = date, ["terminationDate"] = null });
                foreach (var t in hostPay) state.Seed("employmentPayTransitions").Remove(t);
                foreach (var t in wanted) AddTransition(state, command.HostDb, Id(host), t.Date, t.Pay);
                return new Yummy.Work.Reporting.HostedWorkPayProfileSyncItem(workerId, Id(home), Id(host), Name(host), last?.EmploymentBasis, last?.ClassificationLevel, last?.HourlyRateBase, true, $"Pay aligned with Home from {date:d MMM yyyy}.");
            }).ToList();
            return Outcome(new Yummy.Work.Reporting.HostedWorkPayProfileSyncResult(command.HomeDb, command.HostDb, command.EmployerId, command.EffectiveDate, items));
        };

        // Host allocation: each Home worker made an employee of the Host under its contractor of the
        // same employer from the start date, with Home's pay; one already there is left as it is.
        state.Appliers[nameof(AllocateEmployeesToHostCommand)] = (body, org) =>
        {
            var command = body.Deserialize<AllocateEmployeesToHostCommand>(TalredexJsonSerializer.Options)!;
            var (host, start) = (command.TargetHostOrgCode, command.EmploymentStartDate.Date);
            return BulkResult(command.Employees.Select(item =>
            {
                if (People(state, org).FirstOrDefault(e => Id(e) == item.HomeEmployeeId) is not { } home) return Item(item.HomeEmployeeId, item.DisplayName, false, false, "Employee not found.");
                if ((long?)home["workerId"] != item.ExpectedWorkerId) return Item(item.HomeEmployeeId, item.DisplayName, false, false, "The worker changed since the preview.");
                if (HostEmployee(state, host, home) is { } hosted) return Item(item.HomeEmployeeId, item.DisplayName, true, true, $"Already employee {Id(hosted)} at {OrgName(state, host)}.");
                if (Contractors(state, host).FirstOrDefault(c => (int)c["contractorId"]! == item.HostContractorId && (int?)c["employerId"] == item.ExpectedEmployerId) is not { } contractor)
                    return Item(item.HomeEmployeeId, item.DisplayName, false, false, $"{OrgName(state, host)} has no contractor {item.HostContractorId} of this employer.");
                var id = Place(state, org, home, host, item.HostContractorId, item.ExpectedEmployerId, start);
                return Item(item.HomeEmployeeId, item.DisplayName, true, false, $"Employee {id} at {OrgName(state, host)} under {contractor["contractorName"]} from {start:d MMM yyyy}.");
            }));
        };

        // Home allocation: each Host employee given a Home employee of the same worker (the one
        // chosen, the worker's own, or a new one under the Home contractor; a new worker when asked),
        // employed under the employer from the date unless already.
        state.Appliers[nameof(ReverseAllocateHostEmployeesCommand)] = (body, org) =>
        {
            var command = body.Deserialize<ReverseAllocateHostEmployeesCommand>(TalredexJsonSerializer.Options)!;
            return BulkResult(command.Employees.Select(item =>
            {
                if (People(state, command.HostOrgCode).FirstOrDefault(e => Id(e) == item.HostEmployeeId) is not { } hosted) return Item(item.HostEmployeeId, item.DisplayName, false, false, "Host employee not found.");
                if ((long?)hosted["workerId"] != item.ExpectedWorkerId) return Item(item.HostEmployeeId, item.DisplayName, false, false, "The Host employee's worker changed since the scan.");
                if (Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == item.HomeContractorId && (int?)c["employerId"] == item.ExpectedEmployerId) is not { } contractor)
                    return Item(item.HostEmployeeId, item.DisplayName, false, false, "Choose a Home contractor of this employer.");
                var chosen = item.SelectedHomeEmployeeId is int chosenId ? People(state, org).FirstOrDefault(e => Id(e) == chosenId) : null;
                if (item.SelectedHomeEmployeeId is not null && chosen is null) return Item(item.HostEmployeeId, item.DisplayName, false, false, $"Home employee {item.SelectedHomeEmployeeId} not found.");
                var workerId = item.CreateWorkerAnyway ? null : item.SelectedWorkerId ?? (long?)chosen?["workerId"] ?? item.ExpectedWorkerId;
                if (workerId is null && !(item.CreateWorker && item.IdentityCreationConfirmed)) return Item(item.HostEmployeeId, item.DisplayName, false, false, "The Host employee has no worker: link one or create one.");
                workerId ??= NewWorkerId(state);
                var home = chosen ?? People(state, org).FirstOrDefault(e => (long?)e["workerId"] == workerId);
                var already = home is not null && (long?)home["workerId"] == workerId && (long?)hosted["workerId"] == workerId;
                home ??= Person(state, org, NewEmployee(state, org, hosted, item.HomeContractorId!.Value, true));
                (home["workerId"], hosted["workerId"]) = (workerId, workerId);
                var date = item.EmploymentStartDate.Date;
                if (!Periods(state, org, Id(home)).Any(p => (int?)p["employerId"] == item.ExpectedEmployerId && (DateTime)p["startDate"]! <= date && ((DateTime?)p["terminationDate"] ?? DateTime.MaxValue) >= date))
                {
                    Employ(state, org, Id(home), item.HomeContractorId!.Value, item.ExpectedEmployerId, date, PayAt(state, command.HostOrgCode, Id(hosted), date) ?? RecordPay(hosted));
                    already = false;
                }
                AddWorkplace(state, workerId.Value, item.ExpectedEmployerId, org, Id(home), Name(home));
                AddWorkplace(state, workerId.Value, item.ExpectedEmployerId, command.HostOrgCode, Id(hosted), Name(hosted));
                return Item(item.HostEmployeeId, item.DisplayName, true, already, already ? "Already allocated at Home." : $"Home employee {Id(home)} under {contractor["contractorName"]} from {date:d MMM yyyy}, worker {workerId}.");
            }));
        };

        // A Host employee's identity as corrected, unless it changed since it was read.
        state.Appliers[nameof(CorrectHostAllocationIdentityCommand)] = (body, org) =>
        {
            var command = body.Deserialize<CorrectHostAllocationIdentityCommand>(TalredexJsonSerializer.Options)!;
            var name = $"{command.FirstName} {command.LastName}";
            if (People(state, command.HostOrgCode).FirstOrDefault(e => Id(e) == command.HostEmployeeId) is not { } hosted) return BulkResult([Item(command.HostEmployeeId, name, false, false, "Host employee not found.")]);
            bool Unchanged(string field, string? expected) => string.Equals(((string?)hosted[field] ?? "").Trim(), (expected ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
            if (!Unchanged("firstName", command.ExpectedFirstName) || !Unchanged("lastName", command.ExpectedLastName) || !Unchanged("knownAs", command.ExpectedKnownAs)
                || !Unchanged("email", command.ExpectedEmail) || !Unchanged("passportNumber", command.ExpectedPassportNumber) || ((DateTime?)hosted["dateOfBirth"])?.Date != command.ExpectedDateOfBirth?.Date)
                return BulkResult([Item(command.HostEmployeeId, name, false, false, "The Host employee's details changed since they were read; scan again.")]);
            var check = new[] { Employee.ValidateName(command.FirstName, true), Employee.ValidateName(command.LastName, true), Employee.ValidateEmail(command.Email) }.FirstOrDefault(c => !c.Item1);
            if (check.Item2 is { Length: > 0 } error) return BulkResult([Item(command.HostEmployeeId, name, false, false, error)]);
            (hosted["firstName"], hosted["lastName"], hosted["knownAs"]) = (command.FirstName.Trim(), command.LastName.Trim(), command.KnownAs?.Trim() ?? "");
            (hosted["dateOfBirth"], hosted["email"], hosted["passportNumber"]) = (command.DateOfBirth?.Date, string.IsNullOrWhiteSpace(command.Email) ? null : command.Email.Trim(), string.IsNullOrWhiteSpace(command.PassportNumber) ? null : command.PassportNumber.Trim());
            return BulkResult([Item(command.HostEmployeeId, name, true, false, $"{name}'s details at {OrgName(state, command.HostOrgCode)} corrected.")]);
        };

        // A Host employee linked to a Home employee as the same worker (a new worker when neither has one).
        state.Appliers[nameof(LinkHostEmployeeToHomeWorkerCommand)] = (body, org) =>
        {
            var command = body.Deserialize<LinkHostEmployeeToHomeWorkerCommand>(TalredexJsonSerializer.Options)!;
            var hosted = People(state, command.HostOrgCode).FirstOrDefault(e => Id(e) == command.HostEmployeeId);
            var home = People(state, org).FirstOrDefault(e => Id(e) == command.HomeEmployeeId);
            if (hosted is null || home is null) return BulkResult([Item(command.HostEmployeeId, hosted is null ? "" : Name(hosted), false, false, hosted is null ? "Host employee not found." : $"Home employee {command.HomeEmployeeId} not found.")]);
            if (EmployerOf(state, command.HostOrgCode, (int)hosted["contractorId"]!) != command.ExpectedEmployerId) return BulkResult([Item(Id(hosted), Name(hosted), false, false, "The Host employee is not of this employer.")]);
            long?[] linked = [(long?)home["workerId"], (long?)hosted["workerId"]];
            if (linked.Any(w => w is not null && w != command.ExpectedWorkerId)) return BulkResult([Item(Id(hosted), Name(hosted), false, false, "The worker links changed since the scan.")]);
            if (linked.All(w => w is not null)) return BulkResult([Item(Id(hosted), Name(hosted), true, true, "Already linked.")]);
            var workerId = command.ExpectedWorkerId ?? NewWorkerId(state);
            (home["workerId"], hosted["workerId"]) = (workerId, workerId);
            AddWorkplace(state, workerId, command.ExpectedEmployerId, org, Id(home), Name(home));
            AddWorkplace(state, workerId, command.ExpectedEmployerId, command.HostOrgCode, Id(hosted), Name(hosted));
            return BulkResult([Item(Id(hosted), Name(hosted), true, false, $"Linked to Home employee {Id(home)} as worker {workerId}.")]);
        };

        // The message stream's conditions commands (001 records). Before a comparison: a pay anchor on
        // each start of the employer's employment, Home's and its Hosts', from each farm's own data.
        state.Appliers[nameof(PrepareEmploymentConditionsComparisonCommand)] = (data, org) =>
        {
            var command = data.Deserialize<PrepareEmploymentConditionsComparisonCommand>(JsonSerializerOptions.Web)!;
            var home = People(state, org).FirstOrDefault(e => Id(e) == command.HomeEmployeeId) ?? throw new ArgumentException($"Employee {command.HomeEmployeeId} not found.");
            var employees = Hosts(state, org).Where(h => h.EmployerIds.Contains(command.ExpectedEmployerId)).Select(h => (Farm: h.Code, Employee: HostEmployee(state, h.Code, home))).Prepend((Farm: org, Employee: (JsonNode?)home));
            foreach (var (farm, e) in employees.Where(x => x.Employee is not null).ToArray())
                foreach (var start in Periods(state, farm, Id(e!)).Where(p => (int?)p["employerId"] == command.ExpectedEmployerId).Select(p => ((DateTime)p["startDate"]!).Date).ToArray())
                    if (!Transitions(state, farm, Id(e!)).Any(t => ((DateTime)t["effectiveDate"]!).Date == start))
                        AddTransition(state, farm, Id(e!), start, PayFor(state, farm, e!, start));
            return null;
        };

        // Home's conditions within the employment made the desired timeline, then each linked Host's
        // employment of the employer made the same from its start.
        state.Appliers[nameof(ReconcileEmploymentPayTimelineCommand)] = (data, org) =>
        {
            var command = data.Deserialize<ReconcileEmploymentPayTimelineCommand>(JsonSerializerOptions.Web)!;
            var home = People(state, org).FirstOrDefault(e => Id(e) == command.EmployeeId) ?? throw new ArgumentException($"Employee {command.EmployeeId} not found.");
            var (periods, start) = (Periods(state, org, command.EmployeeId).ToArray(), command.EmploymentStartDate.Date);
            var period = periods.FirstOrDefault(p => (int?)p["employerId"] == command.ExpectedEmployerId && ((DateTime)p["startDate"]!).Date == start)
                ?? throw new InvalidOperationException("The employment changed since it was read; check again.");
            var end = (DateTime?)period["terminationDate"] ?? periods.Select(p => (DateTime?)((DateTime)p["startDate"]!).Date).FirstOrDefault(d => d > start)?.AddDays(-1);
            var desired = command.DesiredTransitions.Select(t => (Date: t.EffectiveDate.Date, Pay: t.Setup)).OrderBy(t => t.Date).ToArray();
            if (desired.FirstOrDefault().Date != start) throw new ArgumentException("The conditions must start on the employment start.");
            if (desired.Any(t => t.Date > (end ?? DateTime.MaxValue))) throw new ArgumentException("A transition falls outside the employment.");
            SetTimeline(state, org, command.EmployeeId, start, end, desired);
            foreach (var host in Hosts(state, org).Where(h => h.EmployerIds.Contains(command.ExpectedEmployerId)))
            {
                if (HostEmployee(state, host.Code, home) is not { } hosted) continue;
                foreach (var hostPeriod in Periods(state, host.Code, Id(hosted)).Where(p => (int?)p["employerId"] == command.ExpectedEmployerId).ToArray())
                {
                    var (from, through) = (((DateTime)hostPeriod["startDate"]!).Date, (DateTime?)hostPeriod["terminationDate"]);
                    if (through < start || from > (end ?? DateTime.MaxValue)) continue;
                    SetTimeline(state, host.Code, Id(hosted), from, through, desired.Where(t => t.Date > from && t.Date <= (through ?? DateTime.MaxValue))
                        .Prepend((from, PayAt(state, org, command.EmployeeId, from > start ? from : start)!)).ToArray());
                }
            }
            return null;
        };
    }

    // --- The People screens' own records: employees, contractors, dongas, leave, pay, accounts and employment ---
    static void MapPeopleRecordAppliers(FarmApiState state)
    {
        // The employee editor's save (the record's fields as edited), deactivate and activate (an event), and
        // Express's new employee; the employee list reads them through the employee sync.
        state.Appliers[nameof(UpdateEmployeeDtoCommand)] = (data, org) =>
        {
            var saved = data["employee"]!.AsObject();
            var employee = EmployeeRow(state, org, (int)saved["employeeId"]!);
            foreach (var (name, value) in saved.Where(f => employee.ContainsKey(f.Key) && f.Key != "orgCode")) employee[name] = value?.DeepClone();
            employee["modified"] = DateTimeOffset.Now;
            return Listed(state, org, employee);
        };
        state.Appliers[nameof(DeactivateEmployeeCommand)] = (data, org) => SetActive(state, org, (int)data["employeeId"]!, false);
        state.Appliers[nameof(EmployeeActivatedEvent)] = (data, org) => SetActive(state, org, (int)data["employeeId"]!, true);
        state.Appliers[nameof(CreateExpressEmployeeCommand)] = (data, org) =>
        {
            var command = data.Deserialize<CreateExpressEmployeeCommand>(JsonSerializerOptions.Web)!;
            NewEmployee(state, org, new JsonObject { ["firstName"] = command.FirstName, ["lastName"] = command.LastName, ["knownAs"] = command.KnownAs ?? "", ["dateOfBirth"] = command.DateOfBirth,
                ["passportNumber"] = command.PassportNumber, ["recruiterId"] = command.RecruiterId, ["notes"] = "" }, command.ContractorId, true, "express");
            return null;
        };

        // The Contractors page (001's contractor list): a new one numbered after the farm's last, an edit
        // taking the contractor's fields, and STP enabled with a BMS id; the people pages' list follows.
        state.Appliers[nameof(Yummy.Contractors.AddContractorCommand)] = (data, org) =>
        {
            var contractor = data["contractor"]!.DeepClone().AsObject();
            (contractor["id"], contractor["createdAt"], contractor["orgCode"]) = (FarmContractors(state, org).Max(c => (int?)c!["id"]) + 1 ?? 1, DateTimeOffset.Now, org);
            FarmContractors(state, org).Add(contractor);
            return Mirror(state, org, contractor);
        };
        state.Appliers[nameof(Yummy.Contractors.UpdateContractorCommand)] = (data, org) =>
        {
            var saved = data["contractor"]!.AsObject();
            var contractor = FarmContractor(state, org, (int)saved["id"]!);
            foreach (var (name, value) in saved) contractor[name] = value?.DeepClone();
            return Mirror(state, org, contractor);
        };
        state.Appliers[nameof(Yummy.Contractors.EnableEmployerSTPCommand)] = (data, org) =>
        {
            var contractor = FarmContractor(state, org, (int)data["employerId"]!);
            (contractor["stpEnabled"], contractor["bmsIdMask"]) = (true, contractor["bmsIdMask"]?.DeepClone() ?? Guid.NewGuid());
            return null;
        };

        // Dongas and their occupancy: a new one (id 0 or -1) numbered after the farm's last; a returned key
        // ends the stay.
        state.Appliers[nameof(DongaAddOrUpdateCommand)] = (data, org) => Upsert(state, "dongas", org, "dongaId", data["donga"]!.DeepClone().AsObject());
        state.Appliers[nameof(DongaOccupancyAddOrUpdateCommand)] = (data, org) =>
        {
            var record = data["record"]!.DeepClone().AsObject();
            record["employeeId"] = record["personId"]?.DeepClone();
            record.Remove("personId");
            return Upsert(state, "dongaOccupancy", org, "recordId", record);
        };
        state.Appliers[nameof(ReturnKeyAndUnassignFromDongaCommand)] = (data, org) =>
        {
            var stay = Rows(state, "dongaOccupancy", org).FirstOrDefault(o => (int)o["recordId"]! == (int)data["occupancyId"]!) ?? throw new ArgumentException($"Occupancy {data["occupancyId"]} not found.");
            (stay["keyReturnedOn"], stay["unassignedAt"]) = (data["keyReturnedOn"]?.DeepClone(), data["keyReturnedOn"]?.DeepClone());
            return null;
        };

        // Leave: each balance (of the entitlement named, or all) as of the date taken to zero by a zero record
        // (one with no payslip); the last zero deleted again.
        state.Appliers[nameof(ZeroEmployeeEntitlementsCommand)] = (data, org) =>
        {
            var command = data.Deserialize<ZeroEmployeeEntitlementsCommand>(JsonSerializerOptions.Web)!;
            var asOf = command.AsOfDate.Date;
            foreach (var balance in Accruals(state, org, command.EmployeeId).Where(a => a.AccrualDate <= asOf && (command.EntitlementTypeId is null || a.EntitlementTypeId == command.EntitlementTypeId))
                .GroupBy(a => (a.ContractorId, a.EntitlementTypeId)).Where(g => g.Sum(a => a.Quantity) != 0).ToArray())
                state.Seed("payeeAccruals").Add(new JsonObject
                {
                    ["orgCode"] = org, ["id"] = Rows(state, "payeeAccruals", org).Max(a => (int?)a["id"]) + 1 ?? 1, ["payslipId"] = null, ["employeeId"] = command.EmployeeId, ["contractorId"] = balance.Key.ContractorId,
                    ["workDate"] = asOf, ["accrualDate"] = asOf, ["entitlementTypeId"] = balance.Key.EntitlementTypeId, ["description"] = $"{EntitlementType.GetEntitlements().First(t => t.Id == balance.Key.EntitlementTypeId).Description} zeroed",
                    ["quantity"] = -balance.Sum(a => a.Quantity), ["rate"] = null, ["activityId"] = null, ["locationId"] = null, ["createdAt"] = DateTimeOffset.Now
                });
            return null;
        };
        state.Appliers[nameof(DeleteLastEmployeeEntitlementZeroCommand)] = (data, org) =>
        {
            var command = data.Deserialize<DeleteLastEmployeeEntitlementZeroCommand>(JsonSerializerOptions.Web)!;
            state.Seed("payeeAccruals").Remove(Rows(state, "payeeAccruals", org).FirstOrDefault(a => (int)a["id"]! == command.AccrualId && Id(a) == command.EmployeeId && a["payslipId"] is null
                && (int)a["contractorId"]! == command.ContractorId && (int)a["entitlementTypeId"]! == command.EntitlementTypeId) ?? throw new InvalidOperationException($"Accrual {command.AccrualId} is not a zero of this entitlement."));
            return null;
        };

        // Pay rates: the level, basis or configured rate of each employee from the date, as the planner
        // schedules conditions.
        state.Appliers[nameof(SetEmployeeLevelCommand)] = (data, org) =>
        {
            var command = data.Deserialize<SetEmployeeLevelCommand>(JsonSerializerOptions.Web)!;
            return SchedulePay(state, org, command.EmployeeIds, command.EffectiveDate, pay => pay with { ClassificationLevel = command.ClassificationLevel });
        };
        state.Appliers[nameof(SetEmployeeBasisCommand)] = (data, org) =>
        {
            var command = data.Deserialize<SetEmployeeBasisCommand>(JsonSerializerOptions.Web)!;
            return SchedulePay(state, org, command.EmployeeIds, command.EffectiveDate, pay => pay with { EmploymentBasis = command.Basis });
        };
        state.Appliers[nameof(ClearCustomRateCommand)] = (data, org) =>
        {
            var command = data.Deserialize<ClearCustomRateCommand>(JsonSerializerOptions.Web)!;
            return SchedulePay(state, org, command.EmployeeIds, command.AsOfDate, pay => pay with { HourlyRateBase = null });
        };

        // Employee accounts: opened (numbered after the farm's last), adjusted, closed and deleted.
        state.Appliers[nameof(OpenEmployeeAccountCommand)] = (data, org) =>
        {
            var account = data["account"]!.DeepClone().AsObject();
            (account["accountId"], account["modifiedAt"]) = (null, DateTimeOffset.Now);
            return Upsert(state, "employeeAccounts", org, "accountId", account);
        };
        state.Appliers[nameof(AdjustEmployeeAccountCommand)] = (data, org) =>
        {
            var account = Account(state, org, data);
            foreach (var name in new[] { "openingDate", "startingBalance", "autoRepayment", "payslipDescription", "closingDate" }) account[name] = data[name]?.DeepClone();
            account["modifiedAt"] = DateTimeOffset.Now;
            return null;
        };
        state.Appliers[nameof(CloseEmployeeAccountCommand)] = (data, org) =>
        {
            var account = Account(state, org, data);
            (account["closingDate"], account["isClosed"], account["modifiedAt"]) = (data["effectiveDate"]?.DeepClone(), true, DateTimeOffset.Now);
            return null;
        };
        state.Appliers[nameof(DeleteEmployeeAccountCommand)] = (data, org) =>
        {
            state.Seed("employeeAccounts").Remove(Account(state, org, data));
            return null;
        };

        // The editor's Employment tab: each change planned by 006's EmploymentTimelinePlanner on the employee's
        // employment and pay, refused with the plan's reasons.
        var planner = new EmploymentTimelinePlanner();
        EmploymentPaySetup Setup(JsonObject c) => new((string)c["taxType"]!, (string)c["employmentBasis"]!, (string)c["classificationLevel"]!, (decimal?)c["hourlyRateBase"]);
        int EmployeeOf(JsonObject c) => (int)c["employeeId"]!;
        int? EmployerOfCommand(JsonObject c, string org) => EmployerOf(state, org, (int)c["contractorId"]!);
        void Plan<T>(Func<JsonObject, string, EmploymentTimelineState, EmploymentTimelinePlan> plan) =>
            state.Appliers[typeof(T).Name] = (c, org) => Keep(state, org, EmployeeOf(c), plan(c, org, Timeline(state, org, EmployeeOf(c))));
        Plan<BeginEmploymentCommand>((c, org, s) => planner.PlanBeginSubsequentEmployment(s, new(EmployeeOf(c), (int)c["contractorId"]!, EmployerOfCommand(c, org), (DateTime)c["startDate"]!, null), Setup(c)));
        Plan<TerminateEmploymentCommand>((c, org, s) => planner.PlanTerminateEmployment(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["startDate"]!, (DateTime)c["terminationDate"]!));
        Plan<ChangeEmploymentStartDateCommand>((c, org, s) => planner.PlanChangeEmploymentStart(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["oldStartDate"]!, (DateTime)c["newStartDate"]!));
        Plan<CorrectEmploymentAssignmentCommand>((c, org, s) => planner.PlanCorrectEmploymentAssignment(s, EmployeeOf(c), (int)c["oldContractorId"]!, (int)c["newContractorId"]!,
            EmployerOf(state, org, (int)c["newContractorId"]!), (DateTime)c["startDate"]!));
        Plan<DeleteEmploymentRecordCommand>((c, org, s) => planner.PlanRemoveErroneousEmployment(s, EmployeeOf(c), (int)c["contractorId"]!, (DateTime)c["startDate"]!));
        Plan<ScheduleEmploymentPaySetupCommand>((c, org, s) => planner.PlanSchedulePaySetup(s, EmployeeOf(c), EmployerAt(s, EmployeeOf(c), (DateTime)c["effectiveDate"]!), (DateTime)c["effectiveDate"]!, Setup(c)));
        Plan<CorrectEmploymentPaySetupCommand>((c, org, s) => planner.PlanSchedulePaySetup(s, EmployeeOf(c), EmployerAt(s, EmployeeOf(c), (DateTime)c["effectiveDate"]!), (DateTime)c["effectiveDate"]!, Setup(c)));
        Plan<MoveEmploymentPayTransitionCommand>((c, org, s) => planner.PlanMovePayTransition(s, EmployeeOf(c), EmployerAt(s, EmployeeOf(c), (DateTime)c["oldEffectiveDate"]!), (DateTime)c["oldEffectiveDate"]!, (DateTime)c["newEffectiveDate"]!));
        Plan<RemoveEmploymentPayTransitionCommand>((c, org, s) => planner.PlanRemovePayTransition(s, EmployeeOf(c), EmployerAt(s, EmployeeOf(c), (DateTime)c["effectiveDate"]!), (DateTime)c["effectiveDate"]!));
        Plan<UseConfiguredEmploymentRateCommand>((c, org, s) => planner.PlanSchedulePaySetup(s, EmployeeOf(c), EmployerAt(s, EmployeeOf(c), (DateTime)c["effectiveDate"]!), (DateTime)c["effectiveDate"]!,
            (PayAt(state, org, EmployeeOf(c), (DateTime)c["effectiveDate"]!) ?? throw new InvalidOperationException("No conditions are in force on that date.")) with { HourlyRateBase = null }));
        Plan<RepairInitialEmploymentPayAnchorCommand>((c, org, s) => planner.PlanRepairInitialPayAnchor(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["employmentStartDate"]!));
        Plan<InitializeEmploymentPayAnchorCommand>((c, org, s) => planner.PlanInitializePayAnchor(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["employmentStartDate"]!,
            PayFor(state, org, EmployeeRow(state, org, EmployeeOf(c)), (DateTime)c["employmentStartDate"]!)));
        Plan<MaterializeLegacyEmploymentCommand>((c, org, s) => Assess(state, org, EmployeeRow(state, org, EmployeeOf(c))) is { Proposal: { Kind: EmploymentTimelineRepairKind.MaterializeLegacyEmployment } proposal }
            ? PlanRepair(planner, state, org, s, proposal) : throw new InvalidOperationException("The employee's legacy employment cannot be made safely; review the history."));
        Plan<AdjustEmploymentStartAndPaySetupCommand>((c, org, s) => planner.PlanAdjustEmploymentStartAndPaySetup(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["oldStartDate"]!, (DateTime)c["newStartDate"]!, Setup(c)));
        Plan<ExtendEmploymentAndSetPaySetupCommand>((c, org, s) => planner.PlanExtendEmploymentAndPaySetup(s, EmployeeOf(c), EmployerOfCommand(c, org), (DateTime)c["employmentStartDate"]!,
            (DateTime)c["newTerminationDate"]!, (DateTime)c["payEffectiveDate"]!, Setup(c)));

        // The employment timeline group's repair: each employee's repair as the planner now proposes it, when
        // it is still the one the group offered.
        state.Appliers[nameof(RepairLocalEmploymentTimelinesCommand)] = (body, org) =>
            Outcome(Repairs(body.Deserialize<RepairLocalEmploymentTimelinesCommand>(TalredexJsonSerializer.Options)!.Employees.Select(item =>
            {
                if (People(state, org).FirstOrDefault(e => Id(e) == item.EmployeeId) is not { } employee) return (item, false, "Employee not found.");
                var assessment = Assess(state, org, employee);
                if (assessment.Proposal is not { } proposal) return (item, false, assessment.ReviewReason ?? "Nothing to repair.");
                if (RepairAction(proposal.Kind) != item.Action || proposal.ContractorId != item.ExpectedContractorId || proposal.EmploymentStartDate != item.ExpectedStartDate.Date)
                    return (item, false, "The employment changed since it was scanned; scan again.");
                Keep(state, org, item.EmployeeId, PlanRepair(planner, state, org, Timeline(state, org, item.EmployeeId), proposal));
                return (item, true, proposal.Summary);
            })));

        // Fast IDs and worker ops: an employee under an employer made a worker, so the ID card can print; a
        // worker placed on a Host under its contractor of the same employer.
        state.Appliers[nameof(UpgradeToWorkerCommand)] = (body, org) =>
        {
            var command = body.Deserialize<UpgradeToWorkerCommand>(TalredexJsonSerializer.Options)!;
            var readiness = IntakeReadiness(state, org, command.EmployeeId, null, null) ?? throw new ArgumentException($"Employee {command.EmployeeId} not found.");
            if (readiness.Code == WorkerIntakeOutcomeCode.IdentityCorrectionRequired)
                return Outcome(new WorkerIntakeCommandOutcome(readiness.Code, readiness.Severity, readiness.Message, readiness.NextActions, [], [], [], readiness.BlockingReasons, null, command.EmployeeId, null, org, null, readiness.EmployerId, false));
            var employee = EmployeeRow(state, org, command.EmployeeId);
            var employerId = readiness.EmployerId ?? throw new ArgumentException($"{Name(employee)} is under no employer, so needs no worker.");
            var workerId = (long?)employee["workerId"] ?? NewWorkerId(state);
            employee["workerId"] = workerId;
            AddWorkplace(state, workerId, employerId, org, command.EmployeeId, Name(employee));
            return Outcome(new WorkerIntakeCommandOutcome(WorkerIntakeOutcomeCode.WorkerCreated, WorkerIntakeSeverity.Success, $"{Name(employee)} is worker {workerId}; the ID card can be printed.",
                [WorkerIntakeNextActionCode.PrintIdCard], [], [], [], [], workerId, command.EmployeeId, null, org, null, employerId, true));
        };
        state.Appliers[nameof(PlaceEmployeeOnHost)] = (body, org) =>
        {
            var command = body.Deserialize<PlaceEmployeeOnHost>(TalredexJsonSerializer.Options)!;
            var home = EmployeeRow(state, command.HomeOrgCode, command.HomeEmployeeId);
            if ((long?)home["workerId"] != command.WorkerId) throw new InvalidOperationException("The worker changed since it was read; reload.");
            var hosted = HostEmployee(state, command.HostOrgCode, home);
            if (hosted is null && !HostOptions(state, command.HostOrgCode, command.EmployerId).Any(o => o.LocalContractorId == command.HostContractorId))
                throw new ArgumentException($"{OrgName(state, command.HostOrgCode)} has no contractor {command.HostContractorId} of this employer.");
            var hostId = hosted is null ? Place(state, command.HomeOrgCode, home, command.HostOrgCode, command.HostContractorId, command.EmployerId, (command.RequestedHostEmploymentStartDate ?? DateTime.Today).Date) : Id(hosted);
            return Outcome(new WorkerIntakeCommandOutcome(hosted is null ? WorkerIntakeOutcomeCode.ExistingWorkerLinked : WorkerIntakeOutcomeCode.NoActionRequired, WorkerIntakeSeverity.Success,
                hosted is null ? $"{Name(home)} is employee {hostId} at {OrgName(state, command.HostOrgCode)}." : $"Already employee {hostId} at {OrgName(state, command.HostOrgCode)}.",
                [], [], [], [], [], command.WorkerId, command.HomeEmployeeId, hostId, command.HomeOrgCode, command.HostOrgCode, command.EmployerId, true));
        };
    }

    static JsonObject EmployeeRow(FarmApiState state, string org, int id) => People(state, org).FirstOrDefault(e => Id(e) == id) as JsonObject ?? throw new ArgumentException($"Employee {id} not found.");

    /// <summary>The employee's row in the employee list (its summary) made the same as the record, changed now.</summary>
    static CommandOutcome? Listed(FarmApiState state, string org, JsonNode employee)
    {
        var summary = state.Seed("employeeSummaries").FirstOrDefault(e => Id(e!) == Id(employee) && ((string?)e!["orgCode"] is null || Same(e["orgCode"], org))) as JsonObject;
        if (summary is null) state.Seed("employeeSummaries").Add(summary = new JsonObject { ["employeeId"] = Id(employee), ["orgCode"] = org });
        foreach (var name in new[] { "firstName", "lastName", "knownAs", "isActive", "contractorId" }) summary[name] = employee[name]?.DeepClone();
        summary["modifiedAt"] = DateTimeOffset.Now;
        return null;
    }

    static CommandOutcome? SetActive(FarmApiState state, string org, int id, bool active)
    {
        var employee = EmployeeRow(state, org, id);
        (employee["isActive"], employee["modified"]) = (active, DateTimeOffset.Now);
        // The Performance pages read it on the employee's workers in the farm's sessions, as 011's PerfWorker.Apply sets it.
        foreach (var worker in FarmRows(state, org, "performanceSessions").SelectMany(s => s["workers"]!.AsArray()).Where(w => (int?)w!["employeeId"] == id))
        {
            var perf = FromJson<PerfWorker>(worker!);
            if (active) perf.Apply(new EmployeeActivatedEvent(Guid.NewGuid(), id)); else perf.Apply(new EmployeeDeactivatedEvent(Guid.NewGuid(), id, ""));
            worker["isActive"] = perf.IsActive;
        }
        return Listed(state, org, employee);
    }

    /// <summary>The farm's contractors as 001 reads them (the Contractors page).</summary>
    static JsonArray FarmContractors(FarmApiState state, string org) =>
        state.SeedObject("farmContractors")[org] as JsonArray ?? (JsonArray)(state.SeedObject("farmContractors")[org] = new JsonArray());

    static JsonObject FarmContractor(FarmApiState state, string org, int id) =>
        FarmContractors(state, org).FirstOrDefault(c => (int)c!["id"]! == id) as JsonObject ?? throw new ArgumentException($"Contractor {id} not found.");

    /// <summary>The contractor's name, business, employer and archiving in the people pages' list of the farm's contractors.</summary>
    static CommandOutcome? Mirror(FarmApiState state, string org, JsonObject contractor)
    {
        if (state.SeedObject("contractors")[org] is not JsonArray list) state.SeedObject("contractors")[org] = list = [];
        if (list.FirstOrDefault(c => (int)c!["contractorId"]! == (int)contractor["id"]!) is not JsonObject row)
            list.Add(row = new JsonObject { ["contractorId"] = (int)contractor["id"]!, ["createdAt"] = contractor["createdAt"]?.DeepClone(), ["creator"] = contractor["creator"]?.DeepClone() });
        foreach (var name in new[] { "employerId", "contractorName", "businessName", "archived" }) row[name] = contractor[name]?.DeepClone();
        return null;
    }

    /// <summary>Replaces the farm's row of the same id, or adds it numbered after the farm's last.</summary>
    static CommandOutcome? Upsert(FarmApiState state, string name, string org, string idName, JsonObject row)
    {
        row["orgCode"] = org;
        var rows = state.Seed(name);
        if (Rows(state, name, org).FirstOrDefault(r => (int?)r[idName] == (int?)row[idName]) is { } old) rows[rows.IndexOf(old)] = row;
        else
        {
            row[idName] = Rows(state, name, org).Max(r => (int?)r[idName]) + 1 ?? 1;
            rows.Add(row);
        }
        return null;
    }

    static JsonObject Account(FarmApiState state, string org, JsonObject command) =>
        Rows(state, "employeeAccounts", org).FirstOrDefault(a => (int)a["accountId"]! == (int)command["accountId"]!) as JsonObject ?? throw new ArgumentException($"Account {command["accountId"]} not found.");

    /// <summary>The employee's employment and pay as 006's timeline planner reads them.</summary>
    static EmploymentTimelineState Timeline(FarmApiState state, string org, int id) => new(
        Periods(state, org, id).Select(p => new EmploymentTimelinePeriod(id, (int)p["contractorId"]!, (int?)p["employerId"], (DateTime)p["startDate"]!, (DateTime?)p["terminationDate"])).ToArray(),
        Transitions(state, org, id).Select(t => new EmploymentPayTransition(id, (DateTime)t["effectiveDate"]!, Pay(t))).ToArray());

    /// <summary>The planned employment and pay kept as the employee's, and the employee under the contractor of the latest; a refused plan fails with its reasons.</summary>
    static CommandOutcome? Keep(FarmApiState state, string org, int id, EmploymentTimelinePlan plan)
    {
        Checked(plan);
        foreach (var row in Periods(state, org, id).ToArray()) state.Seed("employmentPeriods").Remove(row);
        foreach (var row in Transitions(state, org, id).ToArray()) state.Seed("employmentPayTransitions").Remove(row);
        foreach (var p in plan.Proposed.Periods.Where(p => p.EmployeeId == id))
            state.Seed("employmentPeriods").Add(new JsonObject { ["orgCode"] = org, ["employeeId"] = id, ["contractorId"] = p.ContractorId, ["employerId"] = p.EmployerId, ["startDate"] = p.StartDate, ["terminationDate"] = p.TerminationDate });
        foreach (var t in plan.Proposed.PayTransitions.Where(t => t.EmployeeId == id)) AddTransition(state, org, id, t.EffectiveDate, t.Setup);
        if (plan.Proposed.Periods.Where(p => p.EmployeeId == id).MaxBy(p => p.StartDate) is { } latest && (int)EmployeeRow(state, org, id)["contractorId"]! != latest.ContractorId)
        {
            EmployeeRow(state, org, id)["contractorId"] = latest.ContractorId;
            Listed(state, org, EmployeeRow(state, org, id));
        }
        return null;
    }

    static EmploymentTimelinePlan Checked(EmploymentTimelinePlan plan) =>
        plan.Success ? plan : throw new InvalidOperationException(string.Join(" ", plan.Issues.Where(i => i.Severity == EmploymentTimelineIssueSeverity.Error).Select(i => i.Message)));

    /// <summary>The employer of the employment in force on the date.</summary>
    static int? EmployerAt(EmploymentTimelineState timeline, int id, DateTime date) => timeline.Periods.LastOrDefault(p => p.EmployeeId == id && p.Contains(date.Date))?.EmployerId;

    /// <summary>Each employee's conditions from the date, changed as asked, scheduled by the planner; none is kept unless all can be.</summary>
    static CommandOutcome? SchedulePay(FarmApiState state, string org, int[] ids, DateTime date, Func<EmploymentPaySetup, EmploymentPaySetup> change)
    {
        var planner = new EmploymentTimelinePlanner();
        var plans = ids.Select(id => (Id: id, Plan: Checked(planner.PlanSchedulePaySetup(Timeline(state, org, id), id, EmployerAt(Timeline(state, org, id), id, date), date,
            change(PayAt(state, org, id, date) ?? throw new InvalidOperationException($"Employee {id} has no conditions on {date:d MMM yyyy}.")))))).ToArray();
        foreach (var (id, plan) in plans) Keep(state, org, id, plan);
        return null;
    }

    /// <summary>The conditions an employment starting on the date takes: those in force then, the next ones, or the employee record's.</summary>
    static EmploymentPaySetup PayFor(FarmApiState state, string org, JsonNode e, DateTime start) =>
        PayAt(state, org, Id(e), start) ?? Transitions(state, org, Id(e)).Where(t => (DateTime)t["effectiveDate"]! > start).Select(Pay).FirstOrDefault() ?? RecordPay(e);

    /// <summary>The planner's assessment of the employee's timeline against the days worked (the legacy start being the first of them).</summary>
    static EmploymentTimelineRepairAssessment Assess(FarmApiState state, string org, JsonNode e) =>
        new EmploymentTimelinePlanner().AssessRepairs(Timeline(state, org, Id(e)), new EmploymentTimelineRepairContext(Id(e), (int)e["contractorId"]!, EmployerOf(state, org, (int)e["contractorId"]!),
            WorkDays(state, org, Id(e)).Select(Day).Cast<DateTime?>().FirstOrDefault() ?? Created(e).Date, null,
            WorkDays(state, org, Id(e)).Select(d => new EmploymentTimelineWorkDay(Day(d), (int)d["contractorId"]!, EmployerOf(state, org, (int)d["contractorId"]!))).ToArray()));

    /// <summary>The planner's plan for its own repair proposal.</summary>
    static EmploymentTimelinePlan PlanRepair(EmploymentTimelinePlanner planner, FarmApiState state, string org, EmploymentTimelineState timeline, EmploymentTimelineRepairProposal proposal)
    {
        var (id, employer, start) = (proposal.EmployeeId, proposal.EmployerId, proposal.EmploymentStartDate);
        return proposal.Kind switch
        {
            EmploymentTimelineRepairKind.MaterializeLegacyEmployment => planner.PlanStartEmployment(timeline, new(id, proposal.ContractorId, employer, start, proposal.TargetDate), PayFor(state, org, EmployeeRow(state, org, id), start)),
            EmploymentTimelineRepairKind.InitializePayAnchor => planner.PlanInitializePayAnchor(timeline, id, employer, start, PayFor(state, org, EmployeeRow(state, org, id), start)),
            EmploymentTimelineRepairKind.RepairInitialPayAnchor => planner.PlanRepairInitialPayAnchor(timeline, id, employer, start),
            EmploymentTimelineRepairKind.ExpandEmploymentToRecordedWork => planner.PlanAdjustEmploymentStartAndPaySetup(timeline, id, employer, start, proposal.TargetDate!.Value, PayFor(state, org, EmployeeRow(state, org, id), start)),
            EmploymentTimelineRepairKind.ExtendEmploymentToRecordedWork => planner.PlanTerminateEmployment(timeline, id, employer, start, proposal.TargetDate!.Value),
            _ => planner.PlanRemovePayTransition(timeline, id, employer, proposal.TargetDate ?? start)
        };
    }

    /// <summary>The local repair the timeline group offers for the planner's proposal.</summary>
    static LocalEmploymentRepairAction RepairAction(EmploymentTimelineRepairKind? kind) => kind switch
    {
        EmploymentTimelineRepairKind.MaterializeLegacyEmployment => LocalEmploymentRepairAction.MaterializeLegacyEmployment,
        EmploymentTimelineRepairKind.InitializePayAnchor => LocalEmploymentRepairAction.InitializePayAnchor,
        EmploymentTimelineRepairKind.RepairInitialPayAnchor => LocalEmploymentRepairAction.RepairInitialPayAnchor,
        EmploymentTimelineRepairKind.ExpandEmploymentToRecordedWork => LocalEmploymentRepairAction.ExpandEmploymentToRecordedWork,
        EmploymentTimelineRepairKind.ExtendEmploymentToRecordedWork => LocalEmploymentRepairAction.ExtendEmploymentToRecordedWork,
        EmploymentTimelineRepairKind.RemoveRedundantPayTransition => LocalEmploymentRepairAction.RemoveRedundantPayTransition,
        _ => LocalEmploymentRepairAction.None
    };

    static RepairLocalEmploymentTimelinesResult Repairs(IEnumerable<(LocalEmploymentRepairItem Item, bool Success, string Message)> results)
    {
        var items = results.Select(r => new RepairLocalEmploymentTimelineResultItem(r.Item.EmployeeId, r.Item.DisplayName, r.Success, false, r.Message)).ToList();
        return new(items.Count(i => i.Success), 0, items.Count(i => !i.Success), items);
    }

    /// <summary>The host farm's contractors of the employer, each one the employee may be placed under.</summary>
    static HostContractorOption[] HostOptions(FarmApiState state, string host, int? employerId) =>
        Contractors(state, host).Where(c => (int?)c["employerId"] == employerId && employerId is not null).Select(c => new HostContractorOption(host, (int)c["contractorId"]!, employerId,
            (string)c["contractorName"]!, (string?)c["businessName"], (string?)c["abn"], (bool?)c["archived"] ?? false, true, ["Same employer"])).ToArray();

    /// <summary>The home worker made an employee of the host under the contractor from the date, with Home's pay, and both farms the worker's workplaces. Its id at the host.</summary>
    static int Place(FarmApiState state, string org, JsonNode home, string host, int contractorId, int employerId, DateTime start)
    {
        var id = NewEmployee(state, host, home, contractorId, false);
        Employ(state, host, id, contractorId, employerId, start, PayAt(state, org, Id(home), start) ?? RecordPay(home));
        AddWorkplace(state, (long)home["workerId"]!, employerId, org, Id(home), Name(home));
        AddWorkplace(state, (long)home["workerId"]!, employerId, host, id, Name(home));
        return id;
    }

    /// <summary>
    /// Whether the farm's employee can have the ID card printed: one under an employer needs a worker, made
    /// once a birth date and a passport or email are known. For a host, whether the worker can be placed there.
    /// </summary>
    static WorkerIntakeReadiness? IntakeReadiness(FarmApiState state, string org, int id, string? host, int? hostContractorId)
    {
        if (People(state, org).FirstOrDefault(e => Id(e) == id) is not { } e) return null;
        var (employerId, workerId, name) = (EmployerOf(state, org, (int)e["contractorId"]!), (long?)e["workerId"], Name(e));
        string[] missing = [.. e["dateOfBirth"] is null ? ["dateOfBirth"] : Array.Empty<string>(),
            .. string.IsNullOrWhiteSpace((string?)e["passportNumber"]) && string.IsNullOrWhiteSpace((string?)e["email"]) ? ["passportNumber or email"] : Array.Empty<string>()];
        if (string.IsNullOrEmpty(host))
        {
            var (code, severity, message, next) = workerId is not null || employerId is null ? (WorkerIntakeOutcomeCode.ReadyToPrintIdCard, WorkerIntakeSeverity.Success, $"{name}'s ID card can be printed.", WorkerIntakeNextActionCode.PrintIdCard)
                : missing.Length > 0 ? (WorkerIntakeOutcomeCode.IdentityCorrectionRequired, WorkerIntakeSeverity.Blocked, $"{name} needs a birth date and a passport or email to become a worker.", WorkerIntakeNextActionCode.CorrectIdentityFields)
                : (WorkerIntakeOutcomeCode.WorkerReady, WorkerIntakeSeverity.Info, $"{name} can be made a worker.", WorkerIntakeNextActionCode.UpgradeToWorker);
            return new(code, severity, message, [next], missing, code == WorkerIntakeOutcomeCode.IdentityCorrectionRequired ? [message] : [], [], [], [], workerId, id, null, org, "", employerId,
                code == WorkerIntakeOutcomeCode.ReadyToPrintIdCard);
        }
        var options = HostOptions(state, host, employerId).Where(o => hostContractorId is null || o.LocalContractorId == hostContractorId).ToArray();
        var hosted = HostEmployee(state, host, e);
        var (hostCode, hostSeverity, hostMessage, actions) = workerId is null ? (WorkerIntakeOutcomeCode.IdentityCorrectionRequired, WorkerIntakeSeverity.Blocked, $"{name} is not yet a worker; upgrade to a worker first.", Array.Empty<WorkerIntakeNextActionCode>())
            : hosted is not null ? (WorkerIntakeOutcomeCode.NoActionRequired, WorkerIntakeSeverity.Success, $"{name} is already employee {Id(hosted)} at {OrgName(state, host)}.", [])
            : options.Length == 0 ? (WorkerIntakeOutcomeCode.DestinationContractorRequired, WorkerIntakeSeverity.Blocked, $"{OrgName(state, host)} has no contractor of this employer.", [])
            : (WorkerIntakeOutcomeCode.WorkerReady, WorkerIntakeSeverity.Info, $"{name} can be added to {OrgName(state, host)}.", [WorkerIntakeNextActionCode.CreateHostEmploymentRecord]);
        return new(hostCode, hostSeverity, hostMessage, actions, [], hostSeverity == WorkerIntakeSeverity.Blocked ? [hostMessage] : [], [], [], options, workerId, id, hosted is null ? null : Id(hosted), org, host, employerId, workerId is not null);
    }

    // --- The people the stand-in holds ---
    static IEnumerable<JsonNode> Rows(FarmApiState state, string name, string org) => state.Seed(name).Where(r => Same(r!["orgCode"], org))!;

    static IEnumerable<JsonNode> People(FarmApiState state, string org) => Rows(state, "employeeDetails", org);

    static JsonNode Person(FarmApiState state, string org, int id) => People(state, org).First(e => Id(e) == id);

    static int Id(JsonNode row) => (int)row["employeeId"]!;

    static string Name(JsonNode e) => EmployeeSummary.GetDisplayName((string?)e["firstName"], (string?)e["lastName"], (string?)e["knownAs"]);

    static DateTime Day(JsonNode row) => ((DateTime)row["workDate"]!).Date;

    /// <summary>When the employee was created, in the farm's own clock time as recorded.</summary>
    static DateTime Created(JsonNode e) => ((DateTimeOffset?)e["created"])?.DateTime ?? DateTime.MinValue;

    static DateTime Monday(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));

    static int? IntOrNull(string? text) => int.TryParse(text, out var value) ? value : null;

    static IEnumerable<JsonNode> WorkDays(FarmApiState state, string org, int id) => Rows(state, "employeeWorkDays", org).Where(d => Id(d) == id).OrderBy(Day);

    static IEnumerable<JsonNode> Periods(FarmApiState state, string org, int id) => Rows(state, "employmentPeriods", org).Where(p => Id(p) == id).OrderBy(p => (DateTime)p["startDate"]!);

    static IEnumerable<JsonNode> Transitions(FarmApiState state, string org, int id) => Rows(state, "employmentPayTransitions", org).Where(t => Id(t) == id).OrderBy(t => (DateTime)t["effectiveDate"]!);

    static EmploymentPaySetup Pay(JsonNode t) => new((string)t["taxType"]!, (string)t["employmentBasis"]!, (string)t["classificationLevel"]!, (decimal?)t["hourlyRateBase"]);

    static EmploymentPaySetup? PayAt(FarmApiState state, string org, int id, DateTime date) =>
        Transitions(state, org, id).LastOrDefault(t => (DateTime)t["effectiveDate"]! <= date) is { } t ? Pay(t) : null;

    /// <summary>Sets the pay from the date, replacing a transition already on that date.</summary>
    static void AddTransition(FarmApiState state, string org, int id, DateTime date, EmploymentPaySetup pay)
    {
        foreach (var same in Transitions(state, org, id).Where(t => (DateTime)t["effectiveDate"]! == date).ToArray()) state.Seed("employmentPayTransitions").Remove(same);
        state.Seed("employmentPayTransitions").Add(new JsonObject { ["orgCode"] = org, ["employeeId"] = id, ["effectiveDate"] = date, ["taxType"] = pay.TaxType, ["employmentBasis"] = pay.EmploymentBasis, ["classificationLevel"] = pay.ClassificationLevel, ["hourlyRateBase"] = pay.HourlyRateBase });
    }

    /// <summary>Makes the employee's pay transitions from the start through the end (open when null) the given ones.</summary>
    static void SetTimeline(FarmApiState state, string org, int id, DateTime start, DateTime? end, (DateTime Date, EmploymentPaySetup Pay)[] transitions)
    {
        foreach (var t in Transitions(state, org, id).Where(t => (DateTime)t["effectiveDate"]! >= start && (DateTime)t["effectiveDate"]! <= (end ?? DateTime.MaxValue)).ToArray()) state.Seed("employmentPayTransitions").Remove(t);
        foreach (var (date, pay) in transitions) AddTransition(state, org, id, date, pay);
    }

    /// <summary>The pay the employee's own record gives where no transition does.</summary>
    static EmploymentPaySetup RecordPay(JsonNode e) =>
        new((string?)e["taxType"] ?? "res", (int?)e["employmentBasis"] is int basis and >= 1 and <= 3 ? "CPF"[basis - 1].ToString() : "C", $"Level {(int?)e["classificationLevel"] ?? 1}");

    /// <summary>Employs the employee under the contractor from the date, with the pay from then.</summary>
    static void Employ(FarmApiState state, string org, int id, int contractorId, int? employerId, DateTime start, EmploymentPaySetup pay)
    {
        state.Seed("employmentPeriods").Add(new JsonObject { ["orgCode"] = org, ["employeeId"] = id, ["contractorId"] = contractorId, ["employerId"] = employerId, ["startDate"] = start, ["terminationDate"] = null });
        AddTransition(state, org, id, start, pay);
    }

    /// <summary>
    /// A new employee of the farm under the contractor, with the person's details copied from their
    /// record on another farm, and in the farm's employee list when listed (Home's, as a Fast ID's). Its id.
    /// </summary>
    static int NewEmployee(FarmApiState state, string org, JsonNode from, int contractorId, bool listed, string creator = "host-allocation")
    {
        var id = People(state, org).Concat(state.Seed("employeeSummaries").Where(e => (string?)e!["orgCode"] is null || Same(e["orgCode"], org))!).Select(Id).DefaultIfEmpty().Max() + 1;
        var employee = from.DeepClone().AsObject();
        (employee["orgCode"], employee["employeeId"], employee["contractorId"], employee["isActive"]) = (org, id, contractorId, true);
        (employee["accessCard"], employee["payrollId"], employee["created"], employee["creator"], employee["modified"], employee["modifier"]) = (null, null, DateTimeOffset.Now, creator, null, null);
        state.Seed("employeeDetails").Add(employee);
        if (listed) state.Seed("employeeSummaries").Add(new JsonObject { ["employeeId"] = id, ["firstName"] = employee["firstName"]?.DeepClone(), ["lastName"] = employee["lastName"]?.DeepClone(), ["knownAs"] = employee["knownAs"]?.DeepClone(), ["isActive"] = true, ["contractorId"] = contractorId, ["modifiedAt"] = DateTimeOffset.Now, ["orgCode"] = org });
        return id;
    }

    static long NewWorkerId(FarmApiState state) => (state.Seed("employeeDetails").Concat(state.Seed("employments")).Select(r => (long?)r!["workerId"]).Max() ?? 500) + 1;

    /// <summary>The employee as the worker's workplace at the farm under the employer (the worker's farms), the worker's employment made when new.</summary>
    static void AddWorkplace(FarmApiState state, long workerId, int employerId, string org, int employeeId, string name)
    {
        var employments = state.Seed("employments");
        var employer = state.Seed("employers").FirstOrDefault(m => (int)m!["employerId"]! == employerId);
        if (employments.FirstOrDefault(e => (long)e!["workerId"]! == workerId && (int)e["employerId"]! == employerId) is not { } employment)
            employments.Add(employment = new JsonObject { ["id"] = employments.Max(e => (int?)e!["id"]) + 1 ?? 1, ["workerId"] = workerId, ["employerId"] = employerId, ["employerName"] = (string?)employer?["name"],
                ["employerShortCode"] = (string?)employer?["shortCode"], ["homeDb"] = (string?)employer?["homeDb"], ["created"] = DateTimeOffset.UtcNow, ["creator"] = "host-allocation", ["modified"] = null, ["modifier"] = "", ["workplaces"] = new JsonArray() });
        var workplaces = employment["workplaces"]!.AsArray();
        if (workplaces.Any(w => Same(w!["organisationCode"], org))) return;
        workplaces.Add(new JsonObject { ["id"] = employments.SelectMany(e => e!["workplaces"]!.AsArray()).Max(w => (int?)w!["id"]) + 1 ?? 1, ["workerId"] = workerId, ["employerId"] = employerId, ["organisationCode"] = org,
            ["orgShortCode"] = (string?)state.Seed("organisations").FirstOrDefault(o => Same(o!["code"], org))?["shortCode"], ["orgName"] = OrgName(state, org), ["workerName"] = name,
            ["employerShortCode"] = (string?)employer?["shortCode"], ["employerName"] = (string?)employer?["name"], ["localEmployeeId"] = employeeId });
    }

    static DateTime? LastWorked(FarmApiState state, string org, int id) => WorkDays(state, org, id).Select(Day).Cast<DateTime?>().LastOrDefault();

    static DateTime? StartOf(FarmApiState state, string org, int id) => Periods(state, org, id).Select(p => (DateTime?)p["startDate"]).FirstOrDefault();

    static IEnumerable<JsonNode> Contractors(FarmApiState state, string org) => (state.SeedObject("contractors")[org] as JsonArray ?? []).Select(c => c!);

    static string ContractorName(FarmApiState state, string org, int contractorId) =>
        (string?)Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == contractorId)?["contractorName"] ?? "";

    static int? EmployerOf(FarmApiState state, string org, int contractorId) => (int?)Contractors(state, org).FirstOrDefault(c => (int)c["contractorId"]! == contractorId)?["employerId"];

    static string ActivityName(FarmApiState state, int activityId) => (string?)state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == activityId)?["description"] ?? "";

    static bool IsPiecework(FarmApiState state, int activityId) => (bool?)state.Seed("activities").FirstOrDefault(a => (int)a!["id"]! == activityId)?["isPiecemeal"] ?? false;

    /// <summary>The employee's full record, its contractor's name, start and last worked day added.</summary>
    static JsonObject Dto(FarmApiState state, string org, JsonNode e)
    {
        var dto = e.DeepClone().AsObject();
        dto["contractorName"] = ContractorName(state, org, (int)e["contractorId"]!);
        dto["startDate"] = StartOf(state, org, Id(e));
        dto["employmentStartDate"] = StartOf(state, org, Id(e));
        dto["lastWorked"] = LastWorked(state, org, Id(e));
        dto["dateFirstWorked"] = WorkDays(state, org, Id(e)).Select(Day).Cast<DateTime?>().FirstOrDefault();
        dto["cessationDate"] = Periods(state, org, Id(e)).LastOrDefault() is { } last ? (DateTime?)last["terminationDate"] : null;
        return dto;
    }

    static IEnumerable<PayeeAccrualRecordFull> Accruals(FarmApiState state, string org, int id) =>
        Rows(state, "payeeAccruals", org).Where(a => Id(a) == id).Select(a => a.Deserialize<PayeeAccrualRecordFull>(JsonSerializerOptions.Web)!);

    static bool SetFund(JsonNode employee, JsonNode fund)
    {
        if (Same(employee["superFundUSI"], (string?)fund["usi"])) return false;
        employee["superFundUSI"] = (string?)fund["usi"];
        employee["superFundName"] = (string?)fund["name"];
        employee["superFundMemberNumber"] = null;
        return true;
    }

    static CommandOutcome Outcome<T>(T outcome) => new(JsonSerializer.SerializeToNode(outcome, TalredexJsonSerializer.Options), typeof(T).Name);

    static LocalEmploymentBulkResultItem Item(int id, string name, bool success, bool already, string message) => new(id, name, success, already, message);

    static CommandOutcome BulkResult(IEnumerable<LocalEmploymentBulkResultItem> items)
    {
        var list = items.ToList();
        return Outcome(new LocalEmploymentBulkResult(list.Count(i => i.Success && !i.AlreadyApplied), list.Count(i => i.AlreadyApplied), list.Count(i => !i.Success), list));
    }

    static IResult Proto<T>(T value) => Result(Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(value));

    // --- Dongas ---
    static IEnumerable<DongaOccupancyRecord> Occupancy(FarmApiState state, string org) =>
        Rows(state, "dongaOccupancy", org).Select(o => new DongaOccupancyRecord((int)o["recordId"]!, (int)o["dongaId"]!, Id(o), (DateTime)o["assignedAt"]!, (DateTime?)o["unassignedAt"],
            (decimal)o["weeklyRent"]!, (decimal)o["bondRentToCollect"]!, (bool)o["rentalAgreementSigned"]!, (DateTime?)o["keyIssuedOn"], (DateTime?)o["keyReturnedOn"]));

    /// <summary>Each week of the stay up to today: the rent taken that week, and the totals due, paid and owing.</summary>
    static List<WeeklyRentReport> RentWeeks(FarmApiState state, string org, DongaOccupancyRecord stay)
    {
        var payments = Rows(state, "dongaRentPayments", org).Where(p => Id(p) == stay.PersonId && (DateTime)p["paidOn"]! >= stay.AssignedAt).ToArray();
        var weeks = new List<WeeklyRentReport>();
        decimal due = 0, paid = 0;
        for (var week = stay.AssignedAt.Date; week <= (stay.UnassignedAt ?? DateTime.Today); week = week.AddDays(7))
        {
            var thisWeek = payments.Where(p => (DateTime)p["paidOn"]! >= week && (DateTime)p["paidOn"]! < week.AddDays(7)).Sum(p => (decimal)p["amount"]!);
            (due, paid) = (due + stay.WeeklyRent, paid + thisWeek);
            weeks.Add(new WeeklyRentReport(week, thisWeek, paid, due, due - paid));
        }
        return weeks;
    }

    // --- People groups ---
    /// <summary>The created-on group counts from yesterday (its default); the others take no dates.</summary>
    static (DateTime?, DateTime?) DefaultGroupWindow(string groupId) => groupId == "created-on" ? (DateTime.Today.AddDays(-1), null) : (null, null);

    /// <summary>
    /// The rows of a group of this farm's active employees: created in the window, or, among those
    /// of contractors with an employer (who report to the ATO), missing a TFN, an email, a birth date,
    /// a fund member number or a fund the catalogue holds as active. Null for a group it does not know.
    /// </summary>
    static List<object>? GroupRows(FarmApiState state, string org, string groupId, (DateTime? From, DateTime? To) window)
    {
        var active = People(state, org).Where(e => (bool)e["isActive"]!).ToArray();
        var reporting = active.Where(e => EmployerOf(state, org, (int)e["contractorId"]!) is not null).ToArray();
        string Contractor(JsonNode e) => ContractorName(state, org, (int)e["contractorId"]!);
        (int, string, string, string, string, string, long?) Who(JsonNode e) => (Id(e), (string)e["firstName"]!, (string)e["lastName"]!, (string?)e["knownAs"] ?? "", Contractor(e), (string?)e["recruiterName"] ?? "", (long?)e["workerId"]);
        string? FundStatus(JsonNode e) => (string?)e["superFundUSI"] is not string usi ? "Missing"
            : (string?)state.Seed("superFundCatalogue").FirstOrDefault(f => Same(f!["usi"], usi))?["status"] is not string status ? "Not in catalogue" : status == "Active" ? null : status;
        IEnumerable<object> rows = groupId switch
        {
            "created-on" => active.Where(e => (window.From is null || Created(e).Date >= window.From.Value.Date) && (window.To is null || Created(e).Date <= window.To.Value.Date))
                .Select(e => { var w = Who(e); return new NewStarterRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7, (DateTimeOffset?)e["created"]); }),
            "missing-tfn" => reporting.Where(e => e["taxFileNumber"] is null).Select(e => { var w = Who(e); return new MissingTfnRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7,
                (string?)state.Seed("taxTableTypes").FirstOrDefault(t => Same(t!["taxType"], (string?)e["taxType"]))?["description"] ?? "", (string?)e["email"] ?? "", (string?)e["phoneMobile"] ?? ""); }),
            "missing-email" => reporting.Where(e => string.IsNullOrWhiteSpace((string?)e["email"])).Select(e => { var w = Who(e); return new MissingEmailRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7, (string?)e["phoneMobile"] ?? ""); }),
            "missing-dob" => reporting.Where(e => e["dateOfBirth"] is null).Select(e => { var w = Who(e); return new MissingDobRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7, (string?)e["email"] ?? "", (string?)e["phoneMobile"] ?? ""); }),
            "missing-member-number" => reporting.Where(e => e["superFundUSI"] is not null && string.IsNullOrWhiteSpace((string?)e["superFundMemberNumber"]))
                .Select(e => { var w = Who(e); return new MissingMemberNumberRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7, (string?)e["superFundName"] ?? "", (string?)e["superFundUSI"] ?? ""); }),
            "missing-super-fund" => reporting.Where(e => FundStatus(e) is not null).Select(e => { var w = Who(e); return new MissingSuperFundRow(w.Item1, w.Item2, w.Item3, w.Item4, w.Item5, w.Item6, w.Item7,
                (string?)e["superFundName"] ?? "", (string?)e["superFundMemberNumber"] ?? "", (string?)e["email"] ?? "", (string?)e["phoneMobile"] ?? "", FundStatus(e)!); }),
            _ => null!
        };
        return rows?.ToList();
    }

    // --- Hosts: the other farms an employer of this farm is linked to ---
    internal static (string Code, string Name, int[] EmployerIds)[] Hosts(FarmApiState state, string org)
    {
        var employers = state.Seed("employerOrgLinks").Where(l => Same(l!["orgCode"], org)).Select(l => (int)l!["employerId"]!).ToHashSet();
        return state.Seed("employerOrgLinks").Where(l => !Same(l!["orgCode"], org) && employers.Contains((int)l["employerId"]!))
            .GroupBy(l => (string)l!["orgCode"]!).Select(g => (g.Key, OrgName(state, g.Key), g.Select(l => (int)l!["employerId"]!).Distinct().ToArray())).ToArray();
    }

    static (string Code, string Name, int[] EmployerIds)[] Scopes(FarmApiState state, string org) =>
        [(org, OrgName(state, org), state.Seed("employerOrgLinks").Where(l => Same(l!["orgCode"], org)).Select(l => (int)l!["employerId"]!).Distinct().ToArray()), .. Hosts(state, org)];

    static string OrgName(FarmApiState state, string org) => (string?)state.Seed("organisations").FirstOrDefault(o => Same(o!["code"], org))?["name"] ?? org;

    /// <summary>The host farm's employee of the same worker, if any.</summary>
    static JsonNode? HostEmployee(FarmApiState state, string host, JsonNode homeEmployee) =>
        (long?)homeEmployee["workerId"] is long workerId ? People(state, host).FirstOrDefault(e => (long?)e["workerId"] == workerId) : null;

    /// <summary>The workspace view of an employee's employment on a farm: periods, pay, and the work each contractor's periods do not cover.</summary>
    static EmploymentWorkspaceDetailPayload Detail(FarmApiState state, string org, JsonNode e)
    {
        var id = Id(e);
        var periods = Periods(state, org, id).Select(p => new EmploymentWorkspacePeriod((int)p["contractorId"]!, ContractorName(state, org, (int)p["contractorId"]!), (int?)p["employerId"], (DateTime)p["startDate"]!, (DateTime?)p["terminationDate"])).ToArray();
        var pay = Transitions(state, org, id).Select(t => new EmploymentWorkspacePayTransition((DateTime)t["effectiveDate"]!, (string)t["taxType"]!, (string)t["employmentBasis"]!, (string?)t["classificationLevel"], (decimal?)t["hourlyRateBase"])).ToArray();
        var evidence = WorkDays(state, org, id).GroupBy(d => (int)d["contractorId"]!).Select(g =>
        {
            var days = g.Select(Day).Distinct().ToArray();
            var uncovered = days.Where(d => !periods.Any(p => p.ContractorId == g.Key && p.StartDate.Date <= d && (p.TerminationDate is null || p.TerminationDate.Value.Date >= d))).ToArray();
            return new EmploymentWorkspaceEvidence(EmployerOf(state, org, g.Key), g.Key, days.Min(), days.Max(), days.Length, uncovered.Length == 0 ? null : uncovered.Min(), uncovered.Length == 0 ? null : uncovered.Max(), uncovered.Length,
                Monday(days.Min()), Monday(days.Max()), 0);
        }).ToArray();
        var findings = evidence.Where(x => x.UncoveredWorkDayCount > 0).Select(x => new EmploymentWorkspaceFinding(nameof(EmploymentTimelineIssueCode.RecordedWorkOutsideEmployment), "Warning",
            $"{x.UncoveredWorkDayCount} day(s) worked under {ContractorName(state, org, x.ContractorId!.Value)} fall outside employment, from {x.FirstUncoveredWorkDate:d MMM yyyy}.", x.FirstUncoveredWorkDate)).ToArray();
        var contractorId = (int)e["contractorId"]!;
        var current = PayAt(state, org, id, DateTime.Today);
        var legacy = periods.Length == 0;
        return new EmploymentWorkspaceDetailPayload(org, new EmploymentWorkspaceEmployee(id, (long?)e["workerId"], (string?)e["firstName"], (string?)e["lastName"], (string?)e["knownAs"], contractorId,
                EmployerOf(state, org, contractorId), ContractorName(state, org, contractorId), legacy, current?.TaxType ?? (string?)e["taxType"], current?.EmploymentBasis ?? "C", current?.ClassificationLevel ?? $"Level {(int?)e["classificationLevel"] ?? 1}",
                current?.HourlyRateBase, legacy ? WorkDays(state, org, id).Select(Day).Cast<DateTime?>().FirstOrDefault() ?? Created(e).Date : null),
            periods, pay, evidence, findings);
    }

    /// <summary>The employee here and at each Host where the same worker is employed, with the Host's pay differences from Home.</summary>
    static EmployeeEmploymentDeepScanPayload DeepScan(FarmApiState state, string org, JsonNode e)
    {
        var local = Detail(state, org, e);
        var hosts = Hosts(state, org).SelectMany(h => h.EmployerIds.Select(employerId => (Host: h, EmployerId: employerId, Employee: HostEmployee(state, h.Code, e))))
            .Where(x => x.Employee is not null).Select(x =>
            {
                var detail = Detail(state, x.Host.Code, x.Employee!);
                return new EmployeeEmploymentHostScan(x.Host.Code, x.Host.Name, x.EmployerId, (string?)state.Seed("employers").FirstOrDefault(m => (int)m!["employerId"]! == x.EmployerId)?["name"] ?? "",
                    Id(x.Employee!), detail, EmploymentWorkspacePayTimelineComparer.Compare(local, detail, x.EmployerId));
            }).ToList();
        return new EmployeeEmploymentDeepScanPayload(local, hosts, DateTimeOffset.Now);
    }

    /// <summary>Host employees who worked in the period and whose pay there differs from Home's.</summary>
    static List<HostPayDiscrepancyRow> HostPayRows(FarmApiState state, string org, string host, DateTime from, DateTime to) =>
        People(state, org).Select(e => (Home: e, Host: HostEmployee(state, host, e))).Where(x => x.Host is not null)
            .Select(x => (x.Home, Host: x.Host!, Worked: WorkDays(state, host, Id(x.Host!)).Select(Day).Where(d => d >= from && d <= to).ToArray()))
            .Where(x => x.Worked.Length > 0).SelectMany(x => Hosts(state, org).Where(h => h.Code == host).SelectMany(h => h.EmployerIds).Select(employerId =>
            {
                var (home, hostDetail) = (Detail(state, org, x.Home), Detail(state, host, x.Host));
                var shared = hostDetail.Evidence.Where(v => v.EmployerId == employerId && v.WorkDayCount > 0).Select(v => v.ContractorId!.Value).ToHashSet();
                var differences = EmploymentPayTimelineComparer.Compare(State(home), State(hostDetail), employerId, shared);
                var employerName = (string?)state.Seed("employers").FirstOrDefault(m => (int)m!["employerId"]! == employerId)?["name"] ?? "";
                return differences.Count == 0 ? null : new HostPayDiscrepancyRow(host, Id(x.Host), (long?)x.Host["workerId"], Name(x.Host), employerId, employerName, x.Worked.Max(),
                    string.Join("; ", differences.Select(d => $"{d.Code} from {d.EffectiveDate:d MMM yyyy}")), differences[0].HostValue, differences[0].HomeValue, differences.Count, true, Id(x.Home),
                    differences.Select(d => new HostPayConditionDifference(d.EffectiveDate, d.EffectiveThrough, d.Code, d.HostValue, d.HomeValue)).ToList());
            }).Where(r => r is not null).Select(r => r!)).ToList();

    static EmploymentTimelineState State(EmploymentWorkspaceDetailPayload detail) => new(
        detail.Periods.Select(p => new EmploymentTimelinePeriod(detail.Employee.EmployeeId, p.ContractorId, p.EmployerId, p.StartDate, p.TerminationDate)).ToArray(),
        detail.PayTransitions.Select(t => new EmploymentPayTransition(detail.Employee.EmployeeId, t.EffectiveDate, new EmploymentPaySetup(t.TaxType, t.EmploymentBasis, t.ClassificationLevel ?? "", t.HourlyRateBase))).ToArray());

    /// <summary>The farm's employees who worked in the period with work outside their employment.</summary>
    static List<EmploymentTimelineIssueRow> TimelineIssues(FarmApiState state, string org, DateTime from, DateTime to) =>
        People(state, org).Where(e => WorkDays(state, org, Id(e)).Any(d => Day(d) >= from && Day(d) <= to)).Select(e => (Employee: e, Detail: Detail(state, org, e)))
            .Where(x => x.Detail.Findings.Count > 0).Select(x =>
            {
                var first = x.Detail.Evidence.Where(v => v.UncoveredWorkDayCount > 0).MinBy(v => v.FirstUncoveredWorkDate)!;
                var legacy = x.Detail.Employee.UsesLegacyFallback;
                return new EmploymentTimelineIssueRow(org, Id(x.Employee), (string)x.Employee["firstName"]!, (string)x.Employee["lastName"]!, (string?)x.Employee["knownAs"] ?? "", ContractorName(state, org, (int)x.Employee["contractorId"]!),
                    (string?)x.Employee["recruiterName"] ?? "", (long?)x.Employee["workerId"], string.Join(" ", x.Detail.Findings.Select(f => f.Message)), first.FirstUncoveredWorkDate,
                    x.Detail.Periods.FirstOrDefault()?.StartDate, x.Detail.PayTransitions.LastOrDefault()?.EffectiveDate, x.Detail.Findings.Count, first.EmployerId, first.LastUncoveredWorkDate,
                    false, string.Join(",", x.Detail.Findings.Select(f => f.Code).Distinct()), first.FirstUncoveredWorkDate, legacy ? "Begin employment from the first day worked." : "Start the employment on the first day worked.",
                    legacy, !legacy, first.ContractorId, RepairAction(Assess(state, org, x.Employee).Proposal?.Kind));
            }).ToList();

    // --- Employment workspace ---
    /// <summary>Home employees created or active since the date (as asked), from the source hosts when named, and whether each is already at the target host.</summary>
    static List<HostAllocationCandidate> Cohort(FarmApiState state, string org, HostAllocationCohortRequest request) =>
        People(state, org).Where(e => (bool)e["isActive"]!).Select(e => (Employee: e, Last: LastWorked(state, org, Id(e)), Hosts: (request.SourceHostOrganisationCodes ?? []).Where(h => HostEmployee(state, h, e) is not null).ToArray()))
            .Where(x => (request.IncludeRecentlyCreatedHome && Created(x.Employee).Date >= request.From) || (request.IncludeRecentlyActiveHome && x.Last >= request.From) || x.Hosts.Length > 0)
            .Where(x => !request.RequireRecentActivity || x.Last >= request.From)
            .Select(x =>
            {
                var target = request.TargetHostOrganisationCode is string code ? HostEmployee(state, code, x.Employee) : null;
                string[] sources = [.. Created(x.Employee).Date >= request.From ? new[] { "Recently created" } : [], .. x.Last >= request.From ? new[] { "Recently active" } : [], .. x.Hosts];
                return new HostAllocationCandidate(Id(x.Employee), (long?)x.Employee["workerId"], Name(x.Employee), EmployerOf(state, org, (int)x.Employee["contractorId"]!), Created(x.Employee).Date, x.Last, sources,
                    target is not null, target is null ? null : Id(target), target is null ? null : (bool)target["isActive"]! ? "Active" : "Inactive");
            }).ToList();

    /// <summary>Whether a home employee can be placed on the target host under its contractor of the same employer.</summary>
    static HostAllocationPreviewItem AllocationPreview(FarmApiState state, string org, string target, DateTime start, HostAllocationPreviewSelection selection, HostAllocationCandidate? candidate)
    {
        var employee = People(state, org).FirstOrDefault(e => Id(e) == selection.HomeEmployeeId);
        var employerId = employee is null ? null : EmployerOf(state, org, (int)employee["contractorId"]!);
        var options = HostOptions(state, target, employerId);
        var contractor = selection.HostContractorId ?? (options.Length == 1 ? options[0].LocalContractorId : null);
        var workerId = (long?)employee?["workerId"];
        string[] blocking = [.. employee is null ? new[] { "Not an employee of this farm." } : [], .. workerId is null ? new[] { "Not yet a worker; upgrade to a worker first." } : [],
            .. options.Length == 0 ? new[] { $"{OrgName(state, target)} has no contractor of this employer." } : []];
        var already = candidate?.AlreadyOnTarget ?? false;
        var (code, severity, message) = already ? (WorkerIntakeOutcomeCode.NoActionRequired, WorkerIntakeSeverity.Info, "Already employed at the host.")
            : blocking.Length > 0 ? (WorkerIntakeOutcomeCode.IdentityCorrectionRequired, WorkerIntakeSeverity.Blocked, blocking[0])
            : contractor is null ? (WorkerIntakeOutcomeCode.DestinationContractorRequired, WorkerIntakeSeverity.Warning, "Choose the host contractor.")
            : (WorkerIntakeOutcomeCode.WorkerReady, WorkerIntakeSeverity.Success, $"Can start at {OrgName(state, target)} on {start:d MMM yyyy}.");
        var readiness = new WorkerIntakeReadiness(code, severity, message, [], [], blocking, [], [], options, workerId, selection.HomeEmployeeId, candidate?.TargetHostEmployeeId, org, target, employerId, severity == WorkerIntakeSeverity.Success);
        return new HostAllocationPreviewItem(selection.HomeEmployeeId, workerId, employee is null ? "" : Name(employee), employerId, contractor, start, already, !already && blocking.Length == 0 && contractor is not null,
            selection.Resolution, message, readiness);
    }

    /// <summary>Host employees of this farm's employers, working or started since the date, with no Home employee of the same worker.</summary>
    static List<HostAllocationHomeGap> HomeGaps(FarmApiState state, string org, string host, DateTime from)
    {
        var employers = Hosts(state, org).FirstOrDefault(h => h.Code == host).EmployerIds ?? [];
        return People(state, host).Where(e => (bool)e["isActive"]! && EmployerOf(state, host, (int)e["contractorId"]!) is int employer && employers.Contains(employer))
            .Where(e => WorkDays(state, host, Id(e)).Any(d => Day(d) >= from) || StartOf(state, host, Id(e)) >= from)
            .Where(e => (long?)e["workerId"] is not long workerId || !People(state, org).Any(h => (long?)h["workerId"] == workerId)).Select(e =>
            {
                HostAllocationHomeGapKind[] kinds = (long?)e["workerId"] is null ? [HostAllocationHomeGapKind.MissingWorkerId, HostAllocationHomeGapKind.MissingHomeEmployee] : [HostAllocationHomeGapKind.MissingHomeEmployee];
                // Too little identity to create a worker from: the page offers its correction.
                if ((long?)e["workerId"] is null && (e["dateOfBirth"] is null || string.IsNullOrWhiteSpace((string?)e["email"]) || !Employee.ValidateEmail((string?)e["email"]).success)) kinds = [.. kinds, HostAllocationHomeGapKind.IdentityReviewRequired];
                return new HostAllocationHomeGap(host, Id(e), Name(e), (string?)e["firstName"], (string?)e["lastName"], (string?)e["knownAs"], (int)e["contractorId"]!, ContractorName(state, host, (int)e["contractorId"]!),
                    EmployerOf(state, host, (int)e["contractorId"]!)!.Value, null, (long?)e["workerId"], (DateTime?)e["dateOfBirth"], (string?)e["email"], (string?)e["passportNumber"], StartOf(state, host, Id(e)),
                    WorkDays(state, host, Id(e)).Select(Day).Cast<DateTime?>().FirstOrDefault(), kinds, IdentityCandidates(state, org, host, e, EmployerOf(state, host, (int)e["contractorId"]!)!.Value), $"{Name(e)} works at {OrgName(state, host)} with no employee here.");
            }).ToList();
    }

    /// <summary>Home's active employees, not yet at the Host, who may be the Host employee: the same email, passport, or names and birth date.</summary>
    static List<HostAllocationIdentityCandidate> IdentityCandidates(FarmApiState state, string org, string host, JsonNode hosted, int employerId) =>
        People(state, org).Where(h => (bool)h["isActive"]! && HostEmployee(state, host, h) is null).Select(h => (Home: h, Reasons: new[]
        {
            Same(h["email"], (string?)hosted["email"]) ? "Same email" : null,
            Same(h["passportNumber"], (string?)hosted["passportNumber"]) ? "Same passport" : null,
            Same(h["firstName"], (string?)hosted["firstName"]) && Same(h["lastName"], (string?)hosted["lastName"]) && h["dateOfBirth"] is not null && (DateTime?)h["dateOfBirth"] == (DateTime?)hosted["dateOfBirth"] ? "Same name and date of birth" : null
        }.OfType<string>().ToList())).Where(x => x.Reasons.Count > 0).Select(x =>
        {
            List<string> conflicts = x.Home["dateOfBirth"] is not null && hosted["dateOfBirth"] is not null && (DateTime?)x.Home["dateOfBirth"] != (DateTime?)hosted["dateOfBirth"] ? ["Different date of birth"] : [];
            var (canLink, strong) = (conflicts.Count == 0, x.Reasons.Count > 1);
            return new HostAllocationIdentityCandidate(Id(x.Home), (long?)x.Home["workerId"], (int)x.Home["contractorId"]!, Name(x.Home), (DateTime?)x.Home["dateOfBirth"], (string?)x.Home["email"] ?? "", (string?)x.Home["passportNumber"] ?? "",
                (long?)x.Home["workerId"] is null ? HostAllocationIdentityCandidateSource.HomeEmployee : HostAllocationIdentityCandidateSource.HomeAndWorker,
                !canLink ? WorkerIdentityMatchKind.Conflict : strong ? WorkerIdentityMatchKind.Exact : WorkerIdentityMatchKind.Probable, x.Reasons.Count, canLink,
                EmployerOf(state, org, (int)x.Home["contractorId"]!) == employerId, canLink && strong, x.Reasons, conflicts);
        }).ToList();

    /// <summary>The cohort's employees (recently active or created since the date, or those chosen), of the source contractor when named.</summary>
    static List<EmploymentBulkCandidate> BulkCandidates(FarmApiState state, string org, EmploymentBulkCohort cohort, DateTime from, int? sourceContractorId, int[]? employeeIds) =>
        People(state, org).Where(e => (bool)e["isActive"]! && (sourceContractorId is null || (int)e["contractorId"]! == sourceContractorId))
            .Where(e => (employeeIds is null || employeeIds.Length == 0 || employeeIds.Contains(Id(e))) && cohort switch
            {
                EmploymentBulkCohort.RecentlyActive => WorkDays(state, org, Id(e)).Any(d => Day(d) >= from),
                EmploymentBulkCohort.RecentlyCreated => Created(e).Date >= from,
                _ => employeeIds?.Contains(Id(e)) ?? false
            }).Select(e =>
            {
                var id = Id(e);
                var open = Periods(state, org, id).LastOrDefault(p => p["terminationDate"] is null);
                var days = WorkDays(state, org, id).Select(Day).ToArray();
                var inPeriod = days.Where(d => d >= from).ToArray();
                return new EmploymentBulkCandidate(id, (long?)e["workerId"], Name(e), (int?)open?["contractorId"] ?? (int)e["contractorId"]!, ContractorName(state, org, (int?)open?["contractorId"] ?? (int)e["contractorId"]!),
                    (int?)open?["employerId"], (DateTime?)open?["startDate"], open is null, days.Length > 0 ? days.Min() : Created(e).Date, Created(e).Date, days.Length > 0 ? days.Min() : null,
                    inPeriod.Length > 0 ? inPeriod.Min() : null, inPeriod.Length > 0 ? inPeriod.Max() : null, inPeriod.Distinct().Count());
            }).ToList();

    /// <summary>Employees who worked, started or were created in the period, with the conditions in force on the effective date.</summary>
    static List<EmploymentConditionsCandidate> ConditionsCandidates(FarmApiState state, string org, DateTime from, DateTime through, DateTime effective, int? sourceContractorId) =>
        People(state, org).Where(e => (bool)e["isActive"]! && (sourceContractorId is null || (int)e["contractorId"]! == sourceContractorId)).Select(e =>
        {
            var id = Id(e);
            var period = Periods(state, org, id).LastOrDefault(p => (DateTime)p["startDate"]! <= through);
            var start = (DateTime?)period?["startDate"];
            var reason = (WorkDays(state, org, id).Any(d => Day(d) >= from && Day(d) <= through) ? EmploymentConditionsCohortReason.Worked : 0)
                | (start >= from && start <= through ? EmploymentConditionsCohortReason.Started : 0)
                | (Created(e).Date >= from && Created(e).Date <= through ? EmploymentConditionsCohortReason.Created : 0);
            var resolved = start > effective ? start.Value : effective;
            var pay = Transitions(state, org, id).LastOrDefault(t => (DateTime)t["effectiveDate"]! <= resolved);
            var level = (string?)pay?["classificationLevel"] ?? $"Level {(int?)e["classificationLevel"] ?? 1}";
            var basis = (string?)pay?["employmentBasis"] ?? "C";
            var configured = (decimal?)state.Seed("classificationRates").FirstOrDefault(r => (string?)r!["classificationLevel"] == level)?["hourlyRateBase"];
            var custom = (decimal?)pay?["hourlyRateBase"];
            var review = level == "Level 1" && start is not null && start.Value.AddMonths(3) < resolved;
            return (Reason: reason, Candidate: new EmploymentConditionsCandidate(id, Name(e), reason, (int?)period?["contractorId"] ?? (int)e["contractorId"]!, ContractorName(state, org, (int?)period?["contractorId"] ?? (int)e["contractorId"]!),
                (int?)period?["employerId"], start, (DateTime?)period?["terminationDate"], start, period is null, effective, resolved, (DateTime?)pay?["effectiveDate"], (string?)pay?["taxType"] ?? (string?)e["taxType"] ?? "",
                basis, level, custom, configured, (custom ?? configured) * (basis == "C" ? 1.25m : 1m), review, review ? "Level 1 for more than three months." : ""));
        }).Where(x => x.Reason != 0).Select(x => x.Candidate).ToList();
}
