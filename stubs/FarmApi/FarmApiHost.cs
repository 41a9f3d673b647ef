// Stands in for the farm REST API (the agrapi base address) that 008's ApiClient, Commander and web
// queries call: the signed-in user, command posts, the command queue and its status and log, and
// the worker, workplace and work-activity reads. It keeps what is posted
// and answers from that and from farmapi-seed.json. Bearer tokens are the SignInServer stand-in's
// ("base64url(user).expiryUnixSeconds.random.signature", signed with the TokenSigningKey both
// hold); a missing, unsigned, unknown or expired one gets 401.
// It also stands in for the paths of 001's YummyWebApiClient: the organisation's connections
// (connection/{org}), the app command and command-queue posts, the server time, the location
// and customer lists; the employee and pallet pulls of the trackable and timeframe syncs; the
// picking stats, punnet issue pay run state and PAYG count reads; and the pay-bys, pick rates and
// weigh-ins that the Blazor dashboard reads. The other
// paths of the program's clients are in the FarmApiHost.*.cs files beside this one. A seeded date
// written "{today}" or "{today-N}" is the date today or N days ago, for the records a sync keeps
// only over its last days. Binds to 127.0.0.1 only. The Service Bus namespace that the connections
// name (stubs/ServiceBusQueue) listens on the same port; the records that reach it are applied here.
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
        // The seed is farmapi-seed.json's "Seed" and those of the area files in seed/, each name in one file only.
        var seed = new JsonObject();
        var seedFolder = Path.Combine(AppContext.BaseDirectory, "seed");
        foreach (var file in (Directory.Exists(seedFolder) ? Directory.GetFiles(seedFolder, "*.json") : []).Order().Prepend(seedFile))
        {
            var seedText = Regex.Replace(File.ReadAllText(file), @"\{today(-\d+)?\}", m => DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy-MM-dd"));
            foreach (var (name, value) in JsonNode.Parse(seedText, documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!["Seed"]!.AsObject().ToArray())
                seed.Add(name, value?.DeepClone());
        }
        builder.Services.AddSingleton(new FarmApiState(seed, builder.Configuration["TokenSigningKey"]!));

        var app = builder.Build();
        var state = app.Services.GetRequiredService<FarmApiState>();

        // The Service Bus namespace that the connections' FieldBusSender names: its web socket on
        // this server's port, the events and commands that arrive kept and applied as app commands are.
        var bus = new ServiceBusQueue.ServiceBusNamespace((queue, body, contentType, subject) => state.ApplyBusMessage(body, contentType, subject));
        app.Lifetime.ApplicationStopping.Register(bus.Dispose);
        app.UseWebSockets();
        app.Map("/$servicebus/websocket", branch => branch.Run(async context =>
            await bus.Accept(await context.WebSockets.AcceptWebSocketAsync("amqp"))));

        // Every path needs a bearer token of a seeded user that has not expired. A farm's own paths
        // may stand under "farm/{org}/" (that farm's ApiFarm address in its seeded connections);
        // FarmOf gives the farm, BERRY1 for the paths at the root.
        app.Use(async (context, next) =>
        {
            if (Regex.Match(context.Request.Path.Value ?? "", "^/farm/([^/]+)(/.*)$") is { Success: true } farm)
            {
                context.Items["farm"] = farm.Groups[1].Value;
                context.Request.Path = farm.Groups[2].Value;
            }
            var user = state.UserOf(context.Request.Headers.Authorization.ToString());
            if (user is null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            context.Items["user"] = user;
            await next(context);
        });
        app.UseRouting();

        app.MapGet("/user", (HttpContext context) => Ok(context.Items["user"]));

        // 008's Commander: a posted command is applied at once and answers its outcome; a queued one
        // is applied as it arrives and reaches handled, its outcome in the command log.
        app.MapPost("/command", async (HttpRequest request) =>
        {
            var card = await Body(request);
            state.Posted.Enqueue(card);
            var (outcome, failure) = state.ApplyCard(card, "Command");
            return Results.Json(new { success = failure is null, message = failure ?? "ok", responsePayload = outcome?.Payload, responseType = outcome?.PayloadType });
        });

        app.MapPost("/command/queue", async (HttpRequest request) =>
        {
            var card = await Body(request);
            var guid = card["messageGuid"]!.GetValue<Guid>();
            state.Queued[guid] = card;
            state.AddLog(guid, card, "Queue", "Queued", "Queued " + card["messageType"]);
            state.ApplyCard(card, "Queue");
            return Ok(null);
        });

        app.MapGet("/command/status/{guid:guid}", (Guid guid) =>
            state.Queued.ContainsKey(guid) || state.Posted.Any(c => (Guid?)c["messageGuid"] == guid)
                ? Ok(state.Failures.TryGetValue(guid, out var failure)
                    ? new { handled = false, failed = true, message = failure }
                    : new { handled = true, failed = false, message = "handled" })
                : Fail("not found"));

        app.MapGet("/command/processing", (string? orgCode, string? commandType) =>
            Ok(state.Queued.Values
                .Where(c => !state.Handled((Guid)c["messageGuid"]!))
                .Where(c => orgCode is null || (string?)c["orgCode"] == orgCode)
                .Where(c => commandType is null || (string?)c["messageType"] == commandType)
                .Select(c => new { messageGuid = (Guid)c["messageGuid"]!, commandType = (string?)c["messageType"], statusMessage = "queued", orgCode = (string?)c["orgCode"], createdAt = (DateTimeOffset)c["createdAt"]! })
                .ToArray()));

        app.MapGet("/command/{guid:guid}/log", (Guid guid, long? afterId, int? take) =>
            Ok(state.Log.Where(e => (Guid)e["messageGuid"]! == guid && (long)e["id"]! > (afterId ?? 0)).Take(take ?? 200).ToArray()));

        app.MapGet("/worker/employers", () => Ok(state.Seed("employers")));

        app.MapPost("/worker/employers/by-ids", (int[] ids) =>
            Ok(state.Seed("employers").Where(e => ids.Contains((int)e!["employerId"]!)).ToArray()));

        app.MapPost("/work/activity/hosts/snapshot", async (HttpRequest request) =>
            Ok(ActivitySnapshot(state, await Body(request), Talredex.ReadModels.ReadModelDeliveryMode.Live)));

        // 001's connection discovery: the organisation's connections as protobuf bytes in a JSON
        // string; "{self}" in the seeded values becomes this server's own address.
        app.MapGet("/connection/{org}", (string org, HttpRequest request) =>
        {
            if (state.SeedObject("connections")[org] is not JsonObject seeded) return Results.NotFound();
            var self = $"{request.Scheme}://{request.Host}/";
            var connections = seeded.ToDictionary(kv => kv.Key, kv => ((string)kv.Value!).Replace("{self}", self).Replace("{host}", request.Host.ToString()));
            using var bytes = new MemoryStream();
            ProtoBuf.Serializer.Serialize(bytes, connections);
            return Results.Json(Convert.ToBase64String(bytes.ToArray()));
        });

        // 001's CommandWebClient: command records run at once or queued, kept as posted and applied.
        app.MapPost("/app/command", async (HttpRequest request) =>
        {
            var record = await Body(request);
            state.AppCommands.Enqueue(record);
            var failure = state.ApplyRecord(record);
            // A failed command answers 500 with the serialized exception, which the client reads for its message.
            return failure is null ? Ok(null) : Results.Content(Newtonsoft.Json.JsonConvert.SerializeObject(new InvalidOperationException(failure)), "application/json", statusCode: 500);
        });

        app.MapPost("/app/commandQueue", async (HttpRequest request) =>
        {
            var record = await Body(request);
            state.AppCommandQueue.Enqueue(record);
            state.ApplyRecord(record);
            return Ok(null);
        });

        app.MapGet("/app/serverTime", () => Results.Json(DateTimeOffset.Now));

        // The basic lists (the farm's whole list, plain JSON).
        app.MapGet("/location", (HttpContext context) => Results.Json(Rows(state, context, "locations").ToArray()));

        app.MapGet("/customer/", (HttpContext context) => Results.Json(Rows(state, context, "customers").ToArray()));

        // 001's employee (change-tracking) sync: all the summaries as inserts at the seeded version,
        // protobuf in a ResultMessage.
        app.MapGet("/employee/pullall/proto", (HttpContext context) =>
        {
            var version = state.SeedObject("changeTracking")["employeeVersion"]!.GetValue<long>();
            var records = Rows(state, context, "employeeSummaries")
                .Select(e => new Yummy.Sync.ChangeTrackingRecord<Yummy.Employees.EmployeeSummary>(
                    new Yummy.Employees.EmployeeSummary((int)e!["employeeId"]!, (string)e["firstName"]!, (string)e["lastName"]!, (string)e["knownAs"]!, (bool)e["isActive"]!, (int)e["contractorId"]!),
                    'I', version))
                .ToList();
            return Result(Yummy.Serialisation.Utils.GetSerializer(Yummy.Serialisation.SerializationMethod.Protobuf).Serialize(records));
        });

        // 001's pallet sync (a timeframe pull): the pallets packed since a time.
        app.MapGet("/pallet/since/{since}/{offset}", (HttpContext context, DateTime since, double offset) =>
            Result(Since(Rows(state, context, "pallets"), "packedAt", new DateTimeOffset(since, TimeSpan.FromHours(offset)))));

        // 001's picking, payroll and weather reads.
        // The farm's daily picking stats of the period; the stand-in keeps no stats cache, so a refresh reads the same.
        foreach (var path in new[] { "/pickstats/dailystats/{start}/{end}", "/pickstats/dailystats/{start}/{end}/refresh" })
            app.MapGet(path, (HttpContext context, DateTime start, DateTime end) =>
                Results.Json(Rows(state, context, "dailyPickingStats").Where(d => (DateTime)d["workDate"]! >= start && (DateTime)d["workDate"]! <= end).ToArray()));

        app.MapGet("/punnetissue/payrunstate/{weekStart}", (HttpContext context, DateTime weekStart) =>
            (state.SeedObject("punnetPayRunStates")[FarmOf(context)]?[weekStart.ToString("yyyy-MM-dd")] is JsonNode runState)
                ? Results.Json(runState.GetValue<int>())
                : Results.NotFound());

        app.MapGet("/payg/count/{year:int}", (HttpContext context, int year) =>
            Results.Json(state.Seed("paygSummaries").Count(p => (int)p!["financialYearEnd"]! == year && (string?)p["orgCode"] == FarmOf(context))));

        // 001's picking reads that the Blazor dashboard makes (its sessions and pickers are the
        // performance sessions of FarmApiHost.Queries.cs): the pay-bys, the daily pick rates of a
        // period and a day's weigh-ins.
        app.MapGet("/picking/paybys", (HttpContext context) => Results.Json(Rows(state, context, "payBys").ToArray()));

        app.MapGet("/picking/rate/{start}/{end}", (HttpContext context, DateTime start, DateTime end) =>
            Results.Json(Rows(state, context, "pickRates").Where(r => (DateTime)r["date"]! >= start && (DateTime)r["date"]! <= end).ToArray()));

        app.MapGet("/picking/weighins/{day}", (HttpContext context, DateTime day) =>
            Results.Json(Rows(state, context, "weighIns").Where(w => ((DateTime)w["weighedAt"]!).Date == day.Date).ToArray()));

        MapWorkerAndWorkplaceRoutes(app, state);
        MapListAndSyncRoutes(app, state);
        MapQueryRoutes(app, state);
        MapWorkRoutes(app, state);
        MapSalesRoutes(app, state);
        MapPerformanceRoutes(app, state);
        MapHarvestRoutes(app, state);
        MapDashboardRoutes(app, state);
        MapPeopleRoutes(app, state);
        MapCentralRoutes(app, state);
        MapPayrollRoutes(app, state);
        MapFinanceRoutes(app, state);
        app.MapPaydaySuper(state);

        return app;
    }

    static async Task<JsonObject> Body(HttpRequest request) =>
        (await JsonNode.ParseAsync(request.Body))!.AsObject();

    /// <summary>The farm whose data a farm path asks for.</summary>
    static string FarmOf(HttpContext context) => context.Items["farm"] as string ?? "BERRY1";

    static bool Same(JsonNode? node, string? value) =>
        !string.IsNullOrEmpty(value) && string.Equals((string?)node, value, StringComparison.OrdinalIgnoreCase);

    static IResult Ok(object? value) => Results.Json(new { success = true, message = "ok", value });

    /// <summary>
    /// A success in the shape of 001's ResultMessage (success, message, result).
    /// </summary>
    static IResult Result(object? result) => Results.Json(new { success = true, message = "", result });

    static JsonNode?[] Since(IEnumerable<JsonNode?> seeded, string timeName, DateTimeOffset since) =>
        seeded.Where(a => (DateTimeOffset)a![timeName]! >= since).ToArray();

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
    public ConcurrentQueue<JsonObject> BusRecords { get; } = new();

    /// <summary>
    /// What a posted command does here, by its type's short name: it changes what the state holds
    /// and gives the outcome its caller reads back (null when it reads none). The command is the
    /// card's body (008) or the record's JSON data (001); the organisation is the card's or record's.
    /// </summary>
    public ConcurrentDictionary<string, Func<JsonObject, string, CommandOutcome?>> Appliers { get; } = new();

    /// <summary>The failure message of each command whose applying threw, by its guid.</summary>
    public ConcurrentDictionary<Guid, string> Failures { get; } = new();

    readonly Lock applying = new();

    /// <summary>
    /// Applies a 008 card and logs it handled (its outcome as the entry's payload) or failed.
    /// </summary>
    public (CommandOutcome? Outcome, string? Failure) ApplyCard(JsonObject card, string phase)
    {
        var guid = card["messageGuid"]!.GetValue<Guid>();
        var (outcome, failure) = Apply((string?)card["messageType"], card["body"] as JsonObject ?? [], (string?)card["orgCode"] ?? "");
        if (failure is not null) Failures[guid] = failure;
        AddLog(guid, card, phase, failure is null ? "Handled" : "Failed", failure ?? "Handled " + card["messageType"], outcome);
        return (outcome, failure);
    }

    /// <summary>
    /// Applies a 001 command or event record whose data is JSON, with the record's station where the data names
    /// none; the result is the failure message, or null.
    /// </summary>
    public string? ApplyRecord(JsonObject record)
    {
        var data = (int?)record["serializationMethod"] == 1 && (string?)record["data"] is string json ? JsonNode.Parse(json) as JsonObject : null;
        data?.TryAdd("stationName", record["stationName"]?.DeepClone());
        var (_, failure) = data is null ? (null, null) : Apply((string?)(record["commandType"] ?? record["eventType"]), data, (string?)record["orgCode"] ?? "");
        if (failure is not null && (Guid?)(record["commandId"] ?? record["eventId"]) is Guid guid) Failures[guid] = failure;
        return failure;
    }

    /// <summary>
    /// A message that came over the Service Bus: an EventRecord or CommandRecord (its subject) in the
    /// serializer its content type names, kept in order and applied.
    /// </summary>
    public void ApplyBusMessage(byte[] body, string? contentType, string? subject)
    {
        var serializer = Yummy.Serialisation.Utils.GetSerializer(contentType);
        object? record = subject == nameof(Yummy.Central.EventRecord) ? serializer.Deserialize<Yummy.Central.EventRecord>(body) : serializer.Deserialize<Yummy.Central.CommandRecord>(body);
        var json = System.Text.Json.JsonSerializer.SerializeToNode(record, JsonSerializerOptions.Web)!.AsObject();
        BusRecords.Enqueue(json);
        ApplyRecord(json);
    }

    (CommandOutcome?, string?) Apply(string? type, JsonObject command, string orgCode)
    {
        if (type is null || !Appliers.TryGetValue(type, out var apply)) return (null, null);
        try
        {
            lock (applying) return (apply(command, orgCode), null);
        }
        catch (Exception e) when (e is InvalidOperationException or ArgumentException or FormatException or NullReferenceException)
        {
            return (null, e.Message);
        }
    }

    public bool Handled(Guid guid) => Log.Any(e => (Guid)e["messageGuid"]! == guid && (string?)e["eventCode"] != "Queued");

    public void AddLog(Guid guid, JsonObject card, string phase, string eventCode, string message, CommandOutcome? outcome = null) =>
        Log.Enqueue(new JsonObject
        {
            ["id"] = (long)Log.Count + 1, ["messageGuid"] = guid, ["createdAt"] = DateTimeOffset.UtcNow,
            ["level"] = eventCode == "Failed" ? 2 : 0, ["phase"] = phase, ["eventCode"] = outcome?.EventCode ?? eventCode, ["message"] = message,
            ["subjectType"] = card["messageType"]?.DeepClone(), ["subjectKey"] = guid.ToString(), ["payloadVersion"] = 1,
            ["payloadType"] = outcome?.PayloadType, ["payloadJson"] = outcome?.Payload?.ToJsonString()
        });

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
    /// The seeded organisations named by a request's homeOrgCode and organisationCodes; with no
    /// organisationCodes, the home one and the hosts linked to its employers.
    /// </summary>
    public JsonNode[] Organisations(JsonObject request)
    {
        var home = (string?)request["homeOrgCode"];
        var named = (request["organisationCodes"] as JsonArray ?? []).Select(c => (string?)c).ToArray();
        var codes = (named.Length > 0 || home is null ? named : FarmApiHost.Hosts(this, home).Select(h => h.Code)).Append(home).ToHashSet();
        return Seed("organisations").Where(o => codes.Contains((string?)o!["code"])).Select(o => o!.DeepClone()).ToArray();
    }

    static byte[] FromBase64Url(string text) => Convert.FromBase64String(Pad(text.Replace('-', '+').Replace('_', '/')));

    static string Pad(string base64) => base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
}

/// <summary>
/// A command's outcome as its caller reads it: the payload, its type's short name, and the log's
/// event code where the caller looks for one.
/// </summary>
public sealed record CommandOutcome(JsonNode? Payload, string PayloadType, string? EventCode = null);
