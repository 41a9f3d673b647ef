// Stands in for the farm REST API's sales and shed paths that 001's pallet queries read for 004's
// Shed and Sales screens: the pallet types, the farm's tray presets, a search of the pallets by
// number and one pallet by its guid; and the central pallet numbers: the range reserved for an
// organisation, whether it is running out (less than a tenth of it left to claim), and the numbers
// a user and station claimed that no pallet carries yet. It applies the commands whose effect
// these screens read back: a created sale (then in "sale/"), a saved or deleted customer (then in
// "customer/"), a reserved range (after the highest range reserved for any organisation) and a
// claim (topping the user's and station's unused numbers up to the limit, from the range).
// It applies the Shed and Sales events that arrive over the Service Bus, each read into its 011
// type and changed by the domain's own Apply: a packed, fixed or deleted pallet (then in the pallet
// reads, its number used, at its record's station), a pallet added to a sale, the sale office's charges,
// payments, comment and tray prices (then in "sale/" and the sale's pallets), and a saved tray
// preset (replacing the farm's preset of that name). Each answers from farmapi-seed.json and
// seed/sales.json in the JSON ResultMessage shape that its 001 query reads.
using System.Text.Json.Nodes;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;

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

        // The pallet is at the station the record names, as 001's PalletLocalQuery stores it.
        state.Appliers["PalletPackedEvent"] = (packed, orgCode) =>
        {
            var e = FromJson<PalletPackedEvent>(packed);
            return SavePallet(state, orgCode, e.PalletGuid, new Pallet(e.CentralNumber, null, e.PalletGuid, e.PackedAt, (string?)packed["stationName"], e.Packer, null, null, null,
                e.EstimatedDeliveryDate, null, null, null, null, e.Trays, e.PalletTypeId));
        };

        state.Appliers["PalletFixedEvent"] = (fix, orgCode) =>
            ChangePallet(state, orgCode, (Guid)fix["palletGuid"]!, p => p.Apply(Envelope<PalletFixedEvent>.Create(FromJson<PalletFixedEvent>(fix), orgCode, "", "")));

        state.Appliers["PalletDeletedEvent"] = (deleted, orgCode) => SavePallet(state, orgCode, (Guid)deleted["palletGuid"]!, null);

        // The pallet takes the sale, and the sale lists the pallet.
        state.Appliers["PalletAddedToSaleEvent"] = (added, orgCode) =>
        {
            var e = FromJson<PalletAddedToSaleEvent>(added);
            return ChangePallet(state, orgCode, e.PalletGuid, p => p.Apply(Envelope<PalletAddedToSaleEvent>.Create(e, orgCode, "", "")));
        };

        // The sale office's edits, applied by Sale.Apply; priced trays are priced on the pallets too.
        foreach (var type in new[] { typeof(SaleChargeAddedEvent), typeof(SaleChargeDeletedEvent), typeof(SalePaymentAddedEvent), typeof(SalePaymentDeletedEvent), typeof(SaleCommentChangedEvent), typeof(SaleTraysPricedEvent) })
            state.Appliers[type.Name] = (edit, orgCode) =>
            {
                var row = SaleRow(state, orgCode, (Guid)edit["saleGuid"]!);
                var sale = FromJson<Sale>(row);
                sale.Apply(((IYummyEvent)Newtonsoft.Json.JsonConvert.DeserializeObject(edit.ToJsonString(), type, Yummy.Serialisation.Utils.JsonSettings)!).Envelop(orgCode, "", ""));
                (row["charges"], row["payments"], row["comment"]) = (ToJson(sale.Charges), ToJson(sale.Payments), sale.Comment);
                foreach (var pallet in sale.Pallets) SavePallet(state, orgCode, pallet.PalletGuid, pallet);
                return null;
            };

        state.Appliers["TrayPresetSavedEvent"] = (saved, orgCode) =>
        {
            var preset = ToJson(FromJson<TrayPresetSavedEvent>(saved).Preset).AsObject();
            preset["orgCode"] = orgCode;
            var presets = state.Seed("trayPresets");
            presets.Remove(Rows(state, "trayPresets", orgCode).FirstOrDefault(p => (string?)p["presetName"] == (string?)preset["presetName"]));
            presets.Add(preset);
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

    static JsonNode SaleRow(FarmApiState state, string orgCode, Guid saleGuid) =>
        Rows(state, "sales", orgCode).FirstOrDefault(s => (Guid?)s["saleGuid"] == saleGuid) ?? throw new InvalidOperationException($"No sale {saleGuid}");

    /// <summary>The farm's pallet read as a 011 Pallet, changed by its Apply, and saved.</summary>
    static CommandOutcome? ChangePallet(FarmApiState state, string orgCode, Guid palletGuid, Action<Pallet> apply)
    {
        var pallet = FromJson<Pallet>(Rows(state, "pallets", orgCode).FirstOrDefault(p => (Guid?)p["palletGuid"] == palletGuid) ?? throw new InvalidOperationException($"No pallet {palletGuid}"));
        apply(pallet);
        return SavePallet(state, orgCode, palletGuid, pallet);
    }

    /// <summary>
    /// Puts the pallet (none when deleted) in place of the farm's pallet with its guid, in the
    /// farm's pallets and in the pallets of the farm's sales: of the sale it is on, and of no other.
    /// </summary>
    static CommandOutcome? SavePallet(FarmApiState state, string orgCode, Guid palletGuid, Pallet? pallet)
    {
        var row = pallet is null ? null : ToJson(pallet).AsObject();
        if (row is not null) row["orgCode"] = orgCode;
        var pallets = state.Seed("pallets");
        pallets.Remove(Rows(state, "pallets", orgCode).FirstOrDefault(p => (Guid?)p["palletGuid"] == palletGuid));
        if (row is not null) pallets.Add(row.DeepClone());
        foreach (var sale in Rows(state, "sales", orgCode))
        {
            var listed = sale["pallets"]!.AsArray();
            listed.Remove(listed.FirstOrDefault(p => (Guid?)p!["palletGuid"] == palletGuid));
            if (row is not null && (Guid?)sale["saleGuid"] == pallet!.SaleGuid) listed.Add(row.DeepClone());
        }
        return null;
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
