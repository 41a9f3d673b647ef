// Stands in for the farm REST API (the agrapi base address) that 008's ApiClient, Commander and web
// queries call: the signed-in user, command posts, the command queue and its status and log, and
// the worker, workplace, work-activity, timesheet and report-bundle reads. It keeps what is posted
// and answers from that and from farmapi-seed.json. Bearer tokens are the SignInServer stand-in's
// ("base64url(user).expiryUnixSeconds.random.signature", signed with the TokenSigningKey both
// hold); a missing, unsigned, unknown or expired one gets 401.
// It also stands in for the paths of 001's YummyWebApiClient: the organisation's connections
// (connection/{org}), the app command and command-queue posts, the server time, and the
// location list and block cells that the sync slaves pull, and the customer list; the employee
// and pallet pulls of the trackable and timeframe syncs; and the picking stats, daily picking
// pay, punnet issue pay run state, PAYG count and weather reads; and the pay-bys, pick rates and
// weigh-ins that the Blazor dashboard reads. The other
// paths of the program's clients are in the FarmApiHost.*.cs files beside this one. A seeded date
// written "{today}" or "{today-N}" is the date today or N days ago, for the records a sync keeps
// only over its last days. Binds to 127.0.0.1 only.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace FarmApi;

public static partial class FarmApiHost
{
    public static void Main(string[] args) => Create(args).Run();

    /// <summary>
    /// Builds the server; "--urls http://127.0.0.1:0" picks a free port. The state it keeps is the
    /// FarmApiState singleton.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
            ApplicationName = typeof(FarmApiHost).Assembly.GetName().Name
        });
        var seedFile = Path.Combine(AppContext.BaseDirectory, "farmapi-seed.json");
        builder.Configuration.AddJsonFile(seedFile, optional: false);
        builder.Configuration.AddCommandLine(args);
        builder.Logging.ClearProviders();
        var seedText = Regex.Replace(File.ReadAllText(seedFile), @"\{today(-\d+)?\}", m => DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy-MM-dd"));
        var seed = JsonNode.Parse(seedText, documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!["Seed"]!.AsObject();
        builder.Services.AddSingleton(new FarmApiState(seed, builder.Configuration["TokenSigningKey"]!));

        var app = builder.Build();
        var state = app.Services.GetRequiredService<FarmApiState>();

        // Every path needs a bearer token of a seeded user that has not expired.
        app.Use(async (context, next) =>
        {
            var user = state.UserOf(context.Request.Headers.Authorization.ToString());
            if (user is null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            context.Items["user"] = user;
            await next(context);
        });

        app.MapGet("/user", (HttpContext context) => Ok(context.Items["user"]));

        app.MapPost("/command", async (HttpRequest request) =>
        {
            var card = await Body(request);
            state.Posted.Enqueue(card);
            var guid = card["messageGuid"]!.GetValue<Guid>();
            state.Log.Enqueue(new JsonObject
            {
                ["id"] = (long)state.Log.Count + 1, ["messageGuid"] = guid, ["createdAt"] = DateTimeOffset.UtcNow,
                ["level"] = 0, ["phase"] = "Command", ["eventCode"] = "Handled", ["message"] = "Handled " + card["messageType"],
                ["subjectType"] = card["messageType"]?.DeepClone(), ["subjectKey"] = guid.ToString(), ["payloadVersion"] = 1
            });
            return Results.Json(new { success = true, message = "ok", responsePayload = (object?)null, responseType = (string?)null });
        });

        app.MapPost("/command/queue", async (HttpRequest request) =>
        {
            var card = await Body(request);
            var guid = card["messageGuid"]!.GetValue<Guid>();
            state.Queued[guid] = card;
            state.Log.Enqueue(new JsonObject
            {
                ["id"] = (long)state.Log.Count + 1, ["messageGuid"] = guid, ["createdAt"] = DateTimeOffset.UtcNow,
                ["level"] = 0, ["phase"] = "Queue", ["eventCode"] = "Queued", ["message"] = "Queued " + card["messageType"],
                ["subjectType"] = card["messageType"]?.DeepClone(), ["subjectKey"] = guid.ToString(), ["payloadVersion"] = 1
            });
            return Ok(null);
        });

        app.MapGet("/command/status/{guid:guid}", (Guid guid) =>
            state.Queued.ContainsKey(guid)
                ? Ok(new { handled = false, failed = false, message = "queued" })
                : state.Posted.Any(c => (Guid?)c["messageGuid"] == guid)
                    ? Ok(new { handled = true, failed = false, message = "handled" })
                    : Fail("not found"));

        app.MapGet("/command/processing", (string? orgCode, string? commandType) =>
            Ok(state.Queued.Values
                .Where(c => orgCode is null || (string?)c["orgCode"] == orgCode)
                .Where(c => commandType is null || (string?)c["messageType"] == commandType)
                .Select(c => new { messageGuid = (Guid)c["messageGuid"]!, commandType = (string?)c["messageType"], statusMessage = "queued", orgCode = (string?)c["orgCode"], createdAt = (DateTimeOffset)c["createdAt"]! })
                .ToArray()));

        app.MapGet("/command/{guid:guid}/log", (Guid guid, long? afterId, int? take) =>
            Ok(state.Log.Where(e => (Guid)e["messageGuid"]! == guid && (long)e["id"]! > (afterId ?? 0)).Take(take ?? 200).ToArray()));

        app.MapGet("/worker/identity", (string? email, string? passportNumber, string? tfn) =>
            Found(state.Seed("workers").FirstOrDefault(w =>
                Same(w!["email"], email) || Same(w["passportNumber"], passportNumber) || Same(w["taxFileNumber"], tfn))));

        app.MapGet("/worker/identity/by-id/{id:long}", (long id) =>
            Found(state.Seed("workers").FirstOrDefault(w => (long)w!["workerId"]! == id)));

        app.MapGet("/worker/employers", () => Ok(state.Seed("employers")));

        app.MapPost("/worker/employers/by-ids", (int[] ids) =>
            Ok(state.Seed("employers").Where(e => ids.Contains((int)e!["employerId"]!)).ToArray()));

        app.MapGet("/workplace/{org}/employees/{id:int}", (string org, int id) =>
            Found((state.SeedObject("employees")[org] as JsonArray ?? []).FirstOrDefault(e => (int)e!["employeeId"]! == id)));

        app.MapPost("/work/activity/hosts/snapshot", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Ok(new { startDate = body["startDate"]?.DeepClone(), endDate = body["endDate"]?.DeepClone(), organisations = state.Organisations(body) });
        });

        app.MapPost("/work/timesheets/snapshot", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Ok(new
            {
                startDate = body["startDate"]?.DeepClone(), endDate = body["endDate"]?.DeepClone(),
                hosts = state.Organisations(body).Select(o => new { organisation = o, status = 0 }).ToArray()
            });
        });

        // 001's connection discovery: the organisation's connections as protobuf bytes in a JSON
        // string; "{self}" in the seeded values becomes this server's own address.
        app.MapGet("/connection/{org}", (string org, HttpRequest request) =>
        {
            if (state.SeedObject("connections")[org] is not JsonObject seeded) return Results.NotFound();
            var self = $"{request.Scheme}://{request.Host}/";
            var connections = seeded.ToDictionary(kv => kv.Key, kv => ((string)kv.Value!).Replace("{self}", self));
            using var bytes = new MemoryStream();
            ProtoBuf.Serializer.Serialize(bytes, connections);
            return Results.Json(Convert.ToBase64String(bytes.ToArray()));
        });

        // 001's CommandWebClient: command records run at once or queued, kept as posted.
        app.MapPost("/app/command", async (HttpRequest request) =>
        {
            state.AppCommands.Enqueue(await Body(request));
            return Ok(null);
        });

        app.MapPost("/app/commandQueue", async (HttpRequest request) =>
        {
            state.AppCommandQueue.Enqueue(await Body(request));
            return Ok(null);
        });

        app.MapGet("/app/serverTime", () => Results.Json(DateTimeOffset.Now));

        // A basic list (the whole list, plain JSON) and the block cells active since a time
        // (a JSON ResultMessage), as the 001 sync slaves pull them.
        app.MapGet("/location", () => Results.Json(state.Seed("locations")));

        app.MapGet("/customer/", () => Results.Json(state.Seed("customers")));

        app.MapGet("/block/cell/since/{since}", (DateTime since) =>
            Result(state.Seed("blockCells").Where(c => (DateTime?)c!["expiryDate"] is not DateTime expiry || expiry > since).ToArray()));

        // 001's employee queries and the employee (change-tracking) sync: the summaries as plain
        // JSON, or all of them as inserts at the seeded version, protobuf in a ResultMessage.
        app.MapGet("/employee/", () => Results.Json(state.Seed("employeeSummaries")));

        app.MapGet("/employee/pullall/proto", () =>
        {
            var version = state.SeedObject("changeTracking")["employeeVersion"]!.GetValue<long>();
            var records = state.Seed("employeeSummaries")
                .Select(e => new Yummy.Sync.ChangeTrackingRecord<Yummy.Employees.EmployeeSummary>(
                    new Yummy.Employees.EmployeeSummary((int)e!["employeeId"]!, (string)e["firstName"]!, (string)e["lastName"]!, (string)e["knownAs"]!, (bool)e["isActive"]!, (int)e["contractorId"]!),
                    'I', version))
                .ToList();
            return Result(Yummy.Serialisation.Utils.GetSerializer(Yummy.Serialisation.SerializationMethod.Protobuf).Serialize(records));
        });

        // 001's pallet sync (a timeframe pull): the pallets packed since a time.
        app.MapGet("/pallet/since/{since}/{offset}", (DateTime since, double offset) =>
            Result(Since(state.Seed("pallets"), "packedAt", new DateTimeOffset(since, TimeSpan.FromHours(offset)))));

        // 001's picking, payroll and weather reads.
        app.MapGet("/pickstats/dailystats/{start}/{end}", (DateTime start, DateTime end) =>
            Results.Json(state.Seed("dailyPickingStats").Where(d => (DateTime)d!["workDate"]! >= start && (DateTime)d["workDate"]! <= end).ToArray()));

        app.MapGet("/finance/dailypickingpay/{season:int}/{refresh:bool}", (int season, bool refresh) =>
            Results.Json(state.Seed("dailyPickingPay").Where(d => (int)d!["season"]! == season).ToArray()));

        app.MapGet("/punnetissue/payrunstate/{weekStart}", (DateTime weekStart) =>
            (state.SeedObject("punnetPayRunStates")[weekStart.ToString("yyyy-MM-dd")] is JsonNode runState)
                ? Results.Json(runState.GetValue<int>())
                : Results.NotFound());

        app.MapGet("/payg/count/{year:int}", (int year) =>
            Results.Json(state.Seed("paygSummaries").Count(p => (int)p!["financialYearEnd"]! == year)));

        app.MapGet("/weather/allformonth/{year:int}/{month:int}", (int year, int month) =>
            Results.Json(state.Seed("weather").Where(w => (DateTime)w!["timestamp"]! is var t && t.Year == year && t.Month == month).ToArray()));

        // 001's picking reads that the Blazor dashboard makes (its sessions and pickers are the
        // performance sessions of FarmApiHost.Queries.cs): the pay-bys, the daily pick rates of a
        // period and a day's weigh-ins.
        app.MapGet("/picking/paybys", () => Results.Json(state.Seed("payBys")));

        app.MapGet("/picking/rate/{start}/{end}", (DateTime start, DateTime end) =>
            Results.Json(state.Seed("pickRates").Where(r => (DateTime)r!["date"]! >= start && (DateTime)r["date"]! <= end).ToArray()));

        app.MapGet("/picking/weighins/{day}", (DateTime day) =>
            Results.Json(state.Seed("weighIns").Where(w => ((DateTime)w!["weighedAt"]!).Date == day.Date).ToArray()));

        app.MapPost("/work/reports/artifacts/bundle", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var zip = state.ReportBundle(body);
            return Results.File(zip, "application/zip", $"work-report-{body["startDate"]}.zip");
        });

        MapWorkerAndWorkplaceRoutes(app, state);
        MapListAndSyncRoutes(app, state);
        MapQueryRoutes(app, state);
        app.MapPaydaySuper(state);

        return app;
    }

    static async Task<JsonObject> Body(HttpRequest request) =>
        (await JsonNode.ParseAsync(request.Body))!.AsObject();

    static bool Same(JsonNode? node, string? value) =>
        !string.IsNullOrEmpty(value) && string.Equals((string?)node, value, StringComparison.OrdinalIgnoreCase);

    static IResult Ok(object? value) => Results.Json(new { success = true, message = "ok", value });

    /// <summary>
    /// A success in the shape of 001's ResultMessage (success, message, result).
    /// </summary>
    static IResult Result(object? result) => Results.Json(new { success = true, message = "", result });

    static JsonNode?[] Since(JsonArray seeded, string timeName, DateTimeOffset since) =>
        seeded.Where(a => DateTimeOffset.Parse((string)a![timeName]!) >= since).ToArray();

    static IResult Fail(string message) => Results.Json(new { success = false, message, value = (object?)null });

    static IResult Found(JsonNode? value) => value is null ? Fail("not found") : Ok(value);
}

/// <summary>
/// What the stand-in holds: the seed, and the command cards posted and queued since it started.
/// </summary>
public sealed class FarmApiState(JsonObject seed, string signingKey)
{
    public ConcurrentQueue<JsonObject> Posted { get; } = new();
    public ConcurrentDictionary<Guid, JsonObject> Queued { get; } = new();
    public ConcurrentQueue<JsonObject> Log { get; } = new();
    public ConcurrentQueue<JsonObject> AppCommands { get; } = new();
    public ConcurrentQueue<JsonObject> AppCommandQueue { get; } = new();

    public JsonArray Seed(string name) => seed[name]!.AsArray();

    public JsonObject SeedObject(string name) => seed[name]!.AsObject();

    public JsonNode? UserOf(string authorization)
    {
        const string prefix = "Bearer ";
        if (!authorization.StartsWith(prefix, StringComparison.Ordinal)) return null;
        var parts = authorization[prefix.Length..].Split('.');
        if (parts.Length != 4 || !long.TryParse(parts[1], out var expires)) return null;
        if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= expires) return null;
        try
        {
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(signingKey), Encoding.UTF8.GetBytes(string.Join('.', parts[..3])));
            if (!CryptographicOperations.FixedTimeEquals(signature, FromBase64Url(parts[3]))) return null;
            var name = Encoding.UTF8.GetString(FromBase64Url(parts[0]));
            return SeedObject("users").FirstOrDefault(u => string.Equals(u.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    /// <summary>
    /// The seeded organisations named by a request's homeOrgCode and organisationCodes.
    /// </summary>
    public JsonNode[] Organisations(JsonObject request)
    {
        var codes = (request["organisationCodes"] as JsonArray ?? []).Select(c => (string?)c).Append((string?)request["homeOrgCode"]).ToHashSet();
        return Seed("organisations").Where(o => codes.Contains((string?)o!["code"])).Select(o => o!.DeepClone()).ToArray();
    }

    /// <summary>
    /// A ZIP of one CSV per requested organisation with report rows, and a manifest.json naming
    /// each host's file, row count and length.
    /// </summary>
    public byte[] ReportBundle(JsonObject request)
    {
        var rows = SeedObject("reportRows");
        var hosts = new JsonArray();
        using var output = new MemoryStream();
        using (var zip = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var organisation in Organisations(request))
            {
                var code = (string)organisation["code"]!;
                if (rows[code] is not JsonArray lines) continue;
                var csv = Encoding.UTF8.GetBytes(string.Join("\n", lines.Select(l => (string?)l)) + "\n");
                var fileName = code + ".csv";
                using (var entry = zip.CreateEntry(fileName).Open()) entry.Write(csv);
                hosts.Add(new JsonObject
                {
                    ["organisation"] = organisation, ["visibility"] = 1, ["employerCount"] = 1, ["status"] = 0,
                    ["artifactVersion"] = "v1", ["fileName"] = fileName, ["rowCount"] = lines.Count - 1, ["contentLength"] = csv.Length, ["message"] = ""
                });
            }
            var manifest = new JsonObject
            {
                ["contractVersion"] = "work-report-bundle-v1", ["startDate"] = request["startDate"]?.DeepClone(), ["endDate"] = request["endDate"]?.DeepClone(),
                ["artifactKind"] = request["artifactKind"]?.DeepClone(), ["generatedAt"] = DateTimeOffset.UtcNow, ["hosts"] = hosts
            };
            using var manifestEntry = zip.CreateEntry("manifest.json").Open();
            manifestEntry.Write(Encoding.UTF8.GetBytes(manifest.ToJsonString()));
        }
        return output.ToArray();
    }

    static byte[] FromBase64Url(string text) => Convert.FromBase64String(Pad(text.Replace('-', '+').Replace('_', '/')));

    static string Pad(string base64) => base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
}
