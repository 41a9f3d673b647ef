// Stands in for the farm REST API's central paths and the shared farm reads that most of 004's screens make
// first: the signed-in user with the organisations and permissions of its central account (user/current, as
// 001's AccountWebRepository reads it), an organisation's record and summaries (001's OrganisationWebQuery),
// the farm's contractors (all, one, those that paid anyone in a period, the farm's own company), the
// organisation config in force on a date, the FMS and global app settings in force on a date (protobuf
// dictionaries), and the status of the app commands kept as posted (app/commandstatus, app/commandprocessing).
// Each answers from the seed (farmapi-seed.json and seed/central.json) and what was posted, filtered by the
// request and the farm (FarmOf) where rows carry one.
using System.Text.Json.Nodes;
using Yummy.App;
using Yummy.Serialisation;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapCentralRoutes(WebApplication app, FarmApiState state)
    {
        app.MapGet("/user/current", (HttpContext context) =>
        {
            var user = (JsonNode)context.Items["user"]!;
            var central = user["central"]!;
            return Results.Json(new
            {
                id = (int)central["id"]!, username = (string?)user["username"], displayName = (string?)central["displayName"], email = (string?)user["email"],
                roles = central["roles"], permissions = central["permissions"],
                organisations = central["organisations"]!.AsArray().Select(o => new
                {
                    orgCode = (string?)o!["orgCode"], username = (string?)user["username"], displayName = (string?)central["displayName"], roles = o["roles"], permissions = o["permissions"]
                })
            });
        });

        app.MapGet("/organisation/summs/{codes}", (string codes) =>
            Results.Json(codes.Split(',').Select(code => OrganisationOf(state, code)).OfType<JsonNode>()
                .Select(o => new { code = (string?)o["code"], name = (string?)o["name"], shortCode = (string?)o["shortCode"], dbType = (string?)o["dbType"] })));

        app.MapGet("/organisation/{code}", (string code, HttpRequest request) =>
        {
            if (OrganisationOf(state, code)?.DeepClone() is not JsonObject organisation) return Results.NotFound();
            organisation["serverUrl"] = ((string?)organisation["serverUrl"])?.Replace("{self}", $"{request.Scheme}://{request.Host}/");
            return Results.Json(organisation);
        });

        // The farm's contractors in 001's Contractor shape; "paid" are those with a payslip paid in the period.
        app.MapGet("/contractor/", (HttpContext context) => Results.Json(Contractors(state, context)));

        app.MapGet("/contractor/primary", (HttpContext context) =>
            Contractors(state, context).FirstOrDefault(c => (bool?)c!["primary"] == true) is JsonNode primary ? Results.Json(primary) : Results.NotFound());

        app.MapGet("/contractor/paid/{start:datetime}/{end:datetime}", (HttpContext context, DateTime start, DateTime end) =>
        {
            var paid = Payslips(state, context).Where(p => (DateTime)p["paymentDate"]! >= start && (DateTime)p["paymentDate"]! <= end)
                .Select(p => (int)p["contractorId"]!).ToHashSet();
            return Results.Json(Contractors(state, context).Where(c => paid.Contains((int)c!["id"]!)).ToArray());
        });

        app.MapGet("/contractor/{id:int}", (HttpContext context, int id) =>
            Contractors(state, context).FirstOrDefault(c => (int)c!["id"]! == id) is JsonNode contractor ? Results.Json(contractor) : Results.NotFound());

        // The config row of the farm with the latest effective date on or before the date.
        app.MapGet("/orgconfig/{date:datetime}", (HttpContext context, DateTime date) =>
            state.Seed("orgConfigs").Where(c => (string?)c!["orgCode"] == FarmOf(context) && (DateTime)c["effectiveDate"]! <= date)
                .MaxBy(c => (DateTime)c!["effectiveDate"]!) is JsonNode config ? Results.Json(config) : Results.NotFound());

        // The settings in force on the date, a protobuf Dictionary<string,string> in a ResultMessage: the FMS
        // settings carry the global ones too, as FMSAppSettings reads both from one dictionary.
        app.MapGet("/app/fmsAppSettings/{date:datetime}", (HttpContext context, DateTime date) => Result(Settings(state, context, date, "fms", "global")));

        app.MapGet("/app/globalAppSettings/{date:datetime}", (HttpContext context, DateTime date) => Result(Settings(state, context, date, "global")));

        // 001's CommandWebQuery: a kept app command's (succeeded, completed, log) as a plain JSON tuple; a command
        // of a type that no applier handles stays queued, so it is still processing.
        app.MapGet("/app/commandstatus/{guid:guid}", (Guid guid) =>
        {
            if (state.AppCommands.Concat(state.AppCommandQueue).FirstOrDefault(r => (Guid?)r["commandId"] == guid) is not JsonObject record) return Results.NotFound();
            var failed = state.Failures.TryGetValue(guid, out var failure);
            var completed = failed || state.Appliers.ContainsKey((string?)record["commandType"] ?? "");
            return Results.Json(new { item1 = !failed, item2 = completed, item3 = failure ?? (completed ? "Handled " + record["commandType"] : "Command queued...") });
        });

        app.MapGet("/app/commandprocessing/{commandType}", (HttpContext context, string commandType) =>
            Results.Json(state.AppCommandQueue
                .Where(r => (string?)r["commandType"] == commandType && (string?)r["orgCode"] == FarmOf(context))
                .Where(r => !state.Appliers.ContainsKey(commandType) && !state.Failures.ContainsKey((Guid)r["commandId"]!))
                .Select(r => { var record = (JsonObject)r.DeepClone(); record["statusMessage"] = "Command queued..."; return record; })
                .ToArray()));
    }

    static JsonNode? OrganisationOf(FarmApiState state, string code) =>
        state.Seed("organisations").FirstOrDefault(o => string.Equals((string?)o!["code"], code, StringComparison.OrdinalIgnoreCase));

    static JsonArray Contractors(FarmApiState state, HttpContext context) =>
        state.SeedObject("farmContractors")[FarmOf(context)] as JsonArray ?? [];

    /// <summary>
    /// The farm's settings of the domains, each key's value the one with the latest effective date on or before
    /// the date. An object value is turned into its setting type (the FMSAppSettings or GlobalAppSettings property
    /// of that name) and stored as the program stores it.
    /// </summary>
    static byte[] Settings(FarmApiState state, HttpContext context, DateTime date, params string[] domains)
    {
        var settings = state.Seed("appSettings")
            .Where(s => (string?)s!["orgCode"] == FarmOf(context) && domains.Contains((string?)s["domain"]) && (DateTime)s["effectiveDate"]! <= date)
            .GroupBy(s => (string)s!["key"]!)
            .ToDictionary(g => g.Key, g => g.MaxBy(s => (DateTime)s!["effectiveDate"]!)!["value"] switch
            {
                JsonObject value => SettingTool.ToSettingString(Newtonsoft.Json.JsonConvert.DeserializeObject(value.ToJsonString(),
                    (typeof(FMSAppSettings).GetProperty(g.Key) ?? typeof(GlobalAppSettings).GetProperty(g.Key))!.PropertyType, Utils.JsonSettings)!),
                var value => (string)value!
            });
        return Utils.GetSerializer(SerializationMethod.Protobuf).Serialize(settings);
    }
}
