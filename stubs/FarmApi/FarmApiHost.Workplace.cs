// Stands in for the farm REST API's worker, workplace and work-activity paths that 008's web
// queries call for 004's people and hosted-work screens and 007's host activity page: an
// employer's organisation links, a worker's current employment, a home employee's intake
// readiness (worked out for the farm's employees where none is seeded), an organisation's contractors and hosted sessions offered for import, the cached
// activity snapshot (FarmApiHost.Dashboard.cs builds it) and a session's workers. Each answers from farmapi-seed.json, filtered by the
// request, in the Result shape (success, message, value) that 008's ApiClient reads.
using System.Text.Json;
using System.Text.Json.Nodes;
using Talredex;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapWorkerAndWorkplaceRoutes(WebApplication app, FarmApiState state)
    {
        app.MapPost("/worker/employer_org_links", (int[] ids) =>
            Ok(state.Seed("employerOrgLinks").Where(l => ids.Contains((int)l!["employerId"]!)).ToArray()));

        // The worker's latest employment under the employer.
        app.MapGet("/worker/employment/current/{workerId:long}/{employerId:int}", (long workerId, int employerId) =>
            Found(state.Seed("employments")
                .Where(e => (long)e!["workerId"]! == workerId && (int)e["employerId"]! == employerId)
                .MaxBy(e => (DateTimeOffset)e!["created"]!)));

        // The readiness seeded for the home employee and the host organisation and contractor
        // asked for (none when no host is named), or else that of the farm's employee as it stands.
        app.MapGet("/worker/intake/readiness/{homeOrgCode}/{homeEmployeeId:int}", (string homeOrgCode, int homeEmployeeId, string? hostOrgCode, int? hostContractorId) =>
            Found(state.Seed("intakeReadiness").FirstOrDefault(r =>
                Same(r!["homeOrgCode"], homeOrgCode) && (int?)r["homeEmployeeId"] == homeEmployeeId
                && string.Equals((string?)r["hostOrgCode"] ?? "", hostOrgCode ?? "", StringComparison.OrdinalIgnoreCase)
                && (int?)r["hostContractorId"] == hostContractorId)
                ?? JsonSerializer.SerializeToNode(IntakeReadiness(state, homeOrgCode, homeEmployeeId, hostOrgCode, hostContractorId), TalredexJsonSerializer.Options)));

        app.MapGet("/workplace/{org}/contractors/{employerId:int?}", (string org, int? employerId) =>
            Ok((state.SeedObject("contractors")[org] as JsonArray ?? [])
                .Where(c => employerId is null || (int?)c!["employerId"] == employerId).ToArray()));

        // The host organisation's sessions of the period offered to the home organisation, of the
        // employers asked for (all when none are named).
        app.MapGet("/workplace/{org}/importcandidates/{homeOrgCode}/{start:datetime}/{end:datetime}", (string org, string homeOrgCode, DateTime start, DateTime end, string? employerIds) =>
        {
            var employers = employerIds?.Split(',').Select(int.Parse).ToArray();
            return Ok(state.Seed("hostedWorkCandidates").Where(c =>
                Same(c!["session"]!["orgCode"], org) && Same(c["homeOrgCode"], homeOrgCode)
                && (DateTime)c["session"]!["workDate"]! >= start && (DateTime)c["session"]!["workDate"]! <= end
                && (employers is null || employers.Contains((int)c["session"]!["employerId"]!))).ToArray());
        });

        // 007 reads the activity snapshot from here when Program.cs sets UseCachedSnapshots.
        app.MapPost("/work/activity/hosts/cached-snapshot", async (HttpRequest request) =>
            Ok(ActivitySnapshot(state, await Body(request), Talredex.ReadModels.ReadModelDeliveryMode.Cached)));

        // The workers seeded for the session that the request's key names, under the request's
        // identity and key.
        app.MapPost("/work/activity/hosts/session-workers", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var key = body["sessionKey"]!;
            var seeded = state.Seed("sessionWorkers").FirstOrDefault(w =>
                Same(w!["sessionKey"]!["organisationCode"], (string?)key["organisationCode"]) && (int)w["sessionKey"]!["sessionId"]! == (int)key["sessionId"]!);
            if (seeded is null) return Fail("not found");
            var result = seeded.DeepClone().AsObject();
            result["sessionIdentity"] = body["sessionIdentity"]?.DeepClone();
            result["sessionKey"] = key.DeepClone();
            result["generatedAt"] = DateTimeOffset.UtcNow;
            return Ok(result);
        });
    }
}
