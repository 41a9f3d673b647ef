// Stands in for the farm REST API's paths that the sync of 001 pulls, as 004's FarmAppService
// composes it: the reference lists (divisions, cultivars, punnet types, fruit grades and sizes,
// tray definitions, activities, current field summaries) whole; the employee summaries as a
// snapshot or the changes since a time (protobuf SyncBatch); the raw timesheets and packed trays
// recorded since a time or after a sequence number; the blocks active since a time, changed since a
// time or deleted since a time; and the farm's sales. For 001's sync tests (FarmAppService does not
// pull it) it also answers the employees' change-tracking status. Each answers from
// farmapi-seed.json in the shape its 001 web query reads.
using System.Text;
using System.Text.Json.Nodes;
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Sync;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapListAndSyncRoutes(WebApplication app, FarmApiState state)
    {
        // The farm's lists (a row that names no farm is every farm's) as plain JSON, as their PullAllAsync and GetAllAsync read them.
        foreach (var (path, name) in new[] { ("division", "divisions"), ("cultivar", "cultivars"), ("punnettype", "punnetTypes"), ("fruitgrade", "fruitGrades"), ("fruitsize", "fruitSizes"), ("traydefinition", "trayDefinitions"), ("field/all/current-summary", "fieldSummaries") })
            app.MapGet("/" + path, (HttpContext context) => Results.Json(Rows(state, context, name).ToArray()));

        // The activities as System.Text.Json bytes, which the client reads as a JSON byte array.
        app.MapGet("/work/activityp", () => Results.Json(Encoding.UTF8.GetBytes(state.Seed("activities").ToJsonString())));

        app.MapGet("/sync/employees/snapshot", (HttpContext context) => Result(EmployeeBatch(state, context, DateTimeOffset.MinValue)));

        app.MapGet("/sync/employees/changes/{since}/{offset:double}", (HttpContext context, DateTime since, double offset) =>
            Result(EmployeeBatch(state, context, new DateTimeOffset(since, TimeSpan.FromHours(offset)))));

        app.MapGet("/employee/trackingstatus", () =>
        {
            var tracking = state.SeedObject("changeTracking");
            var status = new ChangeTrackingStatus(TimeSpan.FromHours((int)tracking["retentionHours"]!), (long)tracking["employeeVersion"]!);
            return Result(Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(status));
        });

        // Sequence pulls: the records since a time, or after a sequence number (and since a date
        // when one is given), as a plain JSON list.
        foreach (var (path, name, timeName, sequenceName) in new[] { ("work/timesheet/raw", "rawTimesheets", "timestamp", "sequenceId"), ("packing/trays", "packedTrays", "packedAt", "sequenceNumber") })
        {
            app.MapGet($"/{path}/since/{{since}}", (HttpContext context, DateTimeOffset since) => Results.Json(Since(Rows(state, context, name), timeName, since)));
            app.MapGet($"/{path}/after/{{afterId:int}}", (HttpContext context, int afterId, DateTime? since) =>
                Results.Json(Rows(state, context, name).Where(r => (int)r[sequenceName]! > afterId && (since is not DateTime day || (DateTimeOffset)r[timeName]! >= day)).ToArray()));
        }

        // Blocks as JSON ResultMessages: those not expired by a time; those changed since a time
        // and not expired by the window start; the ids deleted since a time.
        app.MapGet("/block/since/{since}", (HttpContext context, DateTime since) => Result(NotExpired(Rows(state, context, "blocks"), since)));
        app.MapGet("/block/pullchanges/{since}/{offset:double}/{windowStart}/{windowOffset:double}", (HttpContext context, DateTime since, double offset, DateTime windowStart, double windowOffset) =>
            Result(NotExpired(Rows(state, context, "blocks"), windowStart).Where(r => DateTimeOffset.Parse((string)r!["modifiedAt"]!) >= new DateTimeOffset(since, TimeSpan.FromHours(offset))).ToArray()));
        app.MapGet("/block/deleted/{since}/{offset:double}", (HttpContext context, DateTime since, double offset) =>
            Result(Rows(state, context, "blockDeletions")
                .Where(d => (DateTimeOffset)d["deletedAt"]! >= new DateTimeOffset(since, TimeSpan.FromHours(offset)))
                .Select(d => (int)d!["id"]!).ToArray()));

        app.MapGet("/sale/", (HttpContext context) => Results.Json(state.Seed("sales").Where(s => (string?)s!["orgCode"] == FarmOf(context)).ToArray()));
    }

    /// <summary>
    /// The employee summaries changed after a time as upserts of one SyncBatch, protobuf bytes.
    /// </summary>
    static byte[] EmployeeBatch(FarmApiState state, HttpContext context, DateTimeOffset since)
    {
        var now = DateTimeOffset.UtcNow;
        var changes = Rows(state, context, "employeeSummaries")
            .Select(e => (Employee: e, ModifiedAt: (DateTimeOffset)e["modifiedAt"]!))
            .Where(e => e.ModifiedAt > since)
            .Select(e => new SyncChange<EmployeeSummary, int>((int)e.Employee["employeeId"]!, SyncChangeOperation.Upsert,
                new EmployeeSummary((int)e.Employee["employeeId"]!, (string)e.Employee["firstName"]!, (string)e.Employee["lastName"]!, (string)e.Employee["knownAs"]!, (bool)e.Employee["isActive"]!, (int)e.Employee["contractorId"]!),
                e.ModifiedAt));
        var batch = new SyncBatch<EmployeeSummary, int>("employee", now, now, SyncResponseFreshness.Normal, false, changes);
        return Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(batch);
    }

    static JsonNode?[] NotExpired(IEnumerable<JsonNode?> seeded, DateTime time) =>
        seeded.Where(r => (DateTime?)r!["expiryDate"] is not DateTime expiry || expiry > time).ToArray();
}
