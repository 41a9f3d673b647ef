// Stands in for the farm REST API's sales and shed paths that 001's pallet queries read for 004's
// Shed and Sales screens: the pallet types, the farm's tray presets, a search of the pallets by
// number and one pallet by its guid; and the central pallet numbers: the range reserved for an
// organisation, whether it is running out (less than a tenth of it left to claim), and the numbers
// a user and station claimed that no pallet carries yet. It applies the commands whose effect
// these screens read back: a created sale (then in "sale/"), a saved or deleted customer (then in
// "customer/"), a reserved range (after the highest range reserved for any organisation) and a
// claim (topping the user's and station's unused numbers up to the limit, from the range).
// Pallets are packed, fixed and added to sales by events, which go to the Service Bus and not
// here, so the pallets are the seeded ones. Each answers from farmapi-seed.json and seed/sales.json
// in the JSON ResultMessage shape that its 001 query reads.
using System.Text.Json.Nodes;

namespace FarmApi;

public static partial class FarmApiHost
{
    static void MapSalesRoutes(WebApplication app, FarmApiState state)
    {
        app.MapGet("/pallet/types", () => Result(state.Seed("palletTypes")));

        app.MapGet("/pallet/traypresets", (HttpContext context) =>
            Result(state.Seed("trayPresets").Where(p => (string?)p!["orgCode"] == FarmOf(context)).ToArray()));

        app.MapGet("/pallet/search/{text}", (HttpContext context, string text) =>
            Result(Rows(state, context, "pallets").Where(p => ((int?)p["centralNumber"])?.ToString().Contains(text) == true).ToArray()));

        app.MapGet("/pallet/{guid:guid}", (HttpContext context, Guid guid) =>
            Rows(state, context, "pallets").FirstOrDefault(p => (Guid)p["palletGuid"]! == guid) is JsonNode pallet ? Result(pallet) : Fail("not found"));

        app.MapGet("/centralpallet/claimed/{org}/{user}/{station}", (string org, string user, string station) =>
            Result(ClaimedUnused(state, org, user, station)));

        app.MapGet("/centralpallet/range/{org}", (string org) =>
            CurrentRange(state, org) is JsonNode range ? Result(range) : Fail($"{org} has no reserved pallet number range"));

        app.MapGet("/centralpallet/maxingout/{org}", (string org) =>
            CurrentRange(state, org) is JsonNode range
                ? Result((int)range["rangeEnd"]! - NextUnclaimed(state, range) + 1 < ((int)range["rangeEnd"]! - (int)range["rangeStart"]! + 1) / 10)
                : Fail($"{org} has no reserved pallet number range"));

        // A new sale gets the organisation's next sale id and the customers' names.
        state.Appliers["CreateSaleCommand"] = (command, orgCode) =>
        {
            var info = command["info"]!;
            var sales = state.Seed("sales");
            var saleId = sales.Where(s => (string?)s!["orgCode"] == orgCode).Select(s => (int)s!["growerSaleId"]!).DefaultIfEmpty(0).Max() + 1;
            string? NameOf(JsonNode? customerId) => (string?)state.Seed("customers").FirstOrDefault(c => (int?)c!["customerId"] == (int?)customerId)?["name"];
            sales.Add(new JsonObject
            {
                ["orgCode"] = orgCode, ["growerSaleId"] = saleId, ["saleGuid"] = command["saleGuid"]!.DeepClone(), ["createdAt"] = DateTimeOffset.Now, ["modifiedAt"] = DateTimeOffset.Now,
                ["creator"] = info["creator"]?.DeepClone(), ["modifier"] = info["creator"]?.DeepClone(), ["saleTypeId"] = info["saleTypeIndex"]!.DeepClone(), ["customerId"] = info["customerId"]!.DeepClone(),
                ["purchaseOrder"] = info["purchaseOrder"]?.DeepClone(), ["saleDate"] = info["saleDate"]!.DeepClone(), ["deliverToCustomer"] = info["deliveryCustomerId"]?.DeepClone(),
                ["invoiceNumber"] = null, ["pallets"] = new JsonArray(), ["deliveryCustomerName"] = NameOf(info["deliveryCustomerId"]), ["deliveryDate"] = info["deliveryDate"]!.DeepClone(),
                ["dateShipped"] = null, ["dateReceived"] = null, ["datePosted"] = null, ["isFinalised"] = false, ["charges"] = new JsonArray(), ["comment"] = info["comment"]?.DeepClone(),
                ["customerName"] = NameOf(info["customerId"]), ["saleId"] = saleId, ["payments"] = new JsonArray()
            });
            return null;
        };

        // A customer without an id is new and gets the next one; one with an id replaces its row.
        state.Appliers["AddOrUpdateCustomerCommand"] = (command, orgCode) =>
        {
            var customer = command["customerInfo"]!.DeepClone().AsObject();
            var customers = state.Seed("customers");
            customer["customerId"] ??= customers.Select(c => (int)c!["customerId"]!).DefaultIfEmpty(0).Max() + 1;
            if (customers.FirstOrDefault(c => (int)c!["customerId"]! == (int)customer["customerId"]!) is JsonNode saved) customers.Remove(saved);
            customers.Add(customer);
            return null;
        };

        state.Appliers["DeleteCustomerCommand"] = (command, orgCode) =>
        {
            var customers = state.Seed("customers");
            customers.Remove(customers.FirstOrDefault(c => (int)c!["customerId"]! == (int)command["customerId"]!)
                ?? throw new InvalidOperationException($"No customer {command["customerId"]}"));
            return null;
        };

        state.Appliers["ReserveCentralPalletNumbersForOrgCommand"] = (command, orgCode) =>
        {
            var ranges = state.Seed("centralPalletRanges");
            var start = ranges.Select(r => (int)r!["rangeEnd"]!).DefaultIfEmpty(0).Max() + 1;
            ranges.Add(new JsonObject { ["orgCode"] = command["orgCode"]!.DeepClone(), ["rangeStart"] = start, ["rangeEnd"] = start + (int)command["rangeLimit"]! - 1 });
            return null;
        };

        state.Appliers["ClaimCentralPalletNumbersForClientAppCommand"] = (command, orgCode) =>
        {
            var (org, user, station) = ((string)command["orgCode"]!, (string)command["username"]!, (string)command["stationName"]!);
            var range = CurrentRange(state, org) ?? throw new InvalidOperationException($"{org} has no reserved pallet number range");
            var count = (int)command["limit"]! - ClaimedUnused(state, org, user, station).Length;
            if (count <= 0) return null;
            var first = NextUnclaimed(state, range);
            if (first > (int)range["rangeEnd"]!) throw new InvalidOperationException($"The pallet number range of {org} is used up");
            state.Seed("centralPalletClaims").Add(new JsonObject
            {
                ["orgCode"] = org, ["username"] = user, ["stationName"] = station, ["first"] = first, ["last"] = Math.Min(first + count - 1, (int)range["rangeEnd"]!)
            });
            return null;
        };
    }

    /// <summary>The range last reserved for the organisation, or null.</summary>
    static JsonNode? CurrentRange(FarmApiState state, string org) =>
        state.Seed("centralPalletRanges").LastOrDefault(r => Same(r!["orgCode"], org));

    /// <summary>The first number of the range after every number claimed from it.</summary>
    static int NextUnclaimed(FarmApiState state, JsonNode range) =>
        state.Seed("centralPalletClaims").Select(c => (int)c!["last"]!)
            .Where(n => n >= (int)range["rangeStart"]! && n <= (int)range["rangeEnd"]!)
            .DefaultIfEmpty((int)range["rangeStart"]! - 1).Max() + 1;

    /// <summary>The numbers the user and station claimed that no pallet carries, lowest first.</summary>
    static int[] ClaimedUnused(FarmApiState state, string org, string user, string station)
    {
        var used = state.Seed("pallets").Select(p => (int?)p!["centralNumber"]).ToHashSet();
        return state.Seed("centralPalletClaims")
            .Where(c => Same(c!["orgCode"], org) && Same(c["username"], user) && Same(c["stationName"], station))
            .SelectMany(c => Enumerable.Range((int)c!["first"]!, (int)c["last"]! - (int)c["first"]! + 1))
            .Where(n => !used.Contains(n)).Order().ToArray();
    }
}
