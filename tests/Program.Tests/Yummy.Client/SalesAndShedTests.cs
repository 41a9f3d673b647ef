using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Xunit;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Client.Central;
using Yummy.Client.EventStore;
using Yummy.Client.Lists;
using Yummy.Client.Packing;
using Yummy.Client.Sales;
using Yummy.List;
using Yummy.List.Messages;
using Yummy.Packing;
using Yummy.Reporter;
using Yummy.Sales;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;
using ZensaRix.Sales;

namespace Program.Tests;

/// <summary>
/// The Shed and Sales jobs as 004's FarmAppService composes them against the farm API stand-in: the
/// farm's message stream with its command client, event store and event syncer on the Service Bus
/// namespace its connections name (MessageConfig), the pallet factory's local query, sync and central
/// number store, the sale and customer queries, the sale office's edits, and 010's pallet label and
/// delivery note.
/// </summary>
public class SalesAndShedTests
{
    sealed record Farm(Mediator Stream, PalletLocalQuery Pallets, IClientCentralPalletNumberStore Numbers, SaleLocalQuery Sales, Organisation Org, ISyncSlave PalletSync, AzureEventStoreSyncer Events);

    static async Task<Farm> Compose(FarmApiSession api)
    {
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        var user = new YummyUser(1, "grower@farm.test", "Grower", "grower@farm.test", [], [], []);
        var farmApp = new FarmAppSettings(org, user, null!, "office", "", null!, null!, "", api.Logger, null!, null!);
        var stream = new Mediator(org.Code, user.Username, farmApp.StationName, api.Logger);
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync(org.Code);
        var bus = new ServiceBusClient(connections.FieldBusSender, new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets });
        var eventStore = new ClientEventStore(api.DbPath, api.Logger);
        var syncer = new AzureEventStoreSyncer(new AzureServiceBusClientV2(Utils.GetSerializer(), bus.CreateSender(connections.FieldAppQueueName), api.Logger), "2.1.0",
            eventStore, stream, api.Logger, 1, org.Code, user.Username, farmApp.StationName, null!);
        ZensaRix.MessageConfig.RegisterMainStreamConsumers(stream, eventStore, syncer, org, new CommandWebClient(api.Client), api.Logger);
        var factory = new PalletDataFactory(api.DbPath, api.Client, api.Logger, TimeSpan.FromDays(7), TimeSpan.FromMinutes(10), TimeSpan.FromDays(730), TimeSpan.FromDays(730), org.Code);
        var (pallets, palletSync) = factory.Create(stream, farmApp, () => syncer);
        factory.RegisterEvents(stream);
        return new Farm(stream, pallets, factory.CentralNumberStore, new SaleLocalQuery(new CentralSaleWebQuery(api.Client), new MemorySaleStore(), new CustomerWebQuery(api.Client)), org, palletSync, syncer);
    }

    [Fact]
    public async Task PalletIsBuiltOnTheShownNumberFixedAndKeptBySyncAndItsNumberIsNotHandedOutAgain()
    {
        await using var api = await FarmApiSession.StartAsync();
        var farm = await Compose(api);

        // The station has no numbers yet: it claims the user's limit from the farm's range.
        Assert.True((await farm.Numbers.EnsurePlenty()).Success);
        Assert.Equal(Enumerable.Range(90011, FarmAppSettings.UserClaimLimit), await farm.Pallets.GetClaimedUnusedAsync("BERRY1", "grower@farm.test", "office"));
        var number = farm.Numbers.GrabNextCentralPalletNumber()!.Value;

        var preset = (await farm.Pallets.GetTrayPresetsAsync()).First();
        var types = (await farm.Pallets.GetPalletTypesAsync()).Result.ToArray();
        var tray = new PalletTray(null, Guid.NewGuid(), preset.PunnetTypeId, preset.CultivarGuid!.Value, preset.Size, preset.Grade, preset.Quantity!.Value, null, 12m);
        var packed = new PalletPackedEvent(Guid.NewGuid(), Guid.NewGuid(), number, DateTimeOffset.Now, DateTime.Today, [tray], "grower@farm.test", null, 2);
        Assert.True((await farm.Stream.SendAsync(packed)).Success);

        var pallet = Assert.Single(await farm.Pallets.SearchAsync(number.ToString()));
        var label = await ShedPalletReporter.ProducePalletLabelXaml(PalletDisplayViewModel.FromPallet(pallet, farm.Org, await new PunnetTypeWebQuery(api.Client).GetAllAsync(), [], types, PackageType.GetDefaultPackageTypes()), api.Logger);
        Assert.Contains(number.ToString(), label);

        // Shed shows the next number after the pack; the next build is built on that number.
        var shown = farm.Numbers.GrabNextCentralPalletNumber();
        Assert.Equal((number + 1, shown), (shown, farm.Numbers.GrabNextCentralPalletNumber()));

        var fix = new PalletFixedEvent(Guid.NewGuid(), pallet.PalletGuid, null, [new PalletTray(null, tray.Guid, 4, tray.CultivarId, "Medium", "Seconds", 60, null, 12m)], "", null, 1);
        await farm.Stream.SendAsync(fix);
        var fixedPallet = await farm.Pallets.GetAsync(pallet.PalletGuid);
        Assert.Equal((1, 60), (fixedPallet.PalletTypeId, Assert.Single(fixedPallet.Trays).TrayCount));

        // A tray preset saved on the build screen, as it publishes it.
        var saved = new PalletTrayPreset("Large premium 96", preset.PunnetTypeId, "Premium", "Large", preset.CultivarGuid, 96);
        Assert.True((await farm.Stream.SendAsync(new SaveATrayPresetCommand(Guid.NewGuid(), saved).Accept())).Success);

        // Once the events are on the bus, a pallet sync round keeps the fixed pallet, the preset is
        // read back, and Shed opened again does not hand its number out.
        Assert.True((await farm.Events.SyncAllNow()).Success);
        Assert.Contains(await farm.Pallets.GetTrayPresetsAsync(), p => p.PresetName == saved.PresetName && p.Quantity == 96);
        Assert.True((await farm.PalletSync.PullAll()).Success);
        var synced = (await farm.Pallets.GetSinceAsync(DateTime.Today)).Single(p => p.PalletGuid == pallet.PalletGuid);
        Assert.Equal((60, "office"), (synced.Trays.Single().TrayCount, synced.StationName));
        var reopened = await Compose(api);
        Assert.True((await reopened.Numbers.EnsurePlenty()).Success);
        Assert.Equal(shown, reopened.Numbers.GrabNextCentralPalletNumber());

        // A pallet this station does not hold is searched for on the server.
        Assert.Equal(2, Assert.Single(await farm.Pallets.SearchAsync("90002")).PalletTypeId);

        // The fix screen moves the packing date back a day; the pallet takes the corrected time.
        var packedAt = pallet.PackedAt.AddDays(-1);
        Assert.True((await farm.Stream.SendAsync(new PalletFixedEvent(Guid.NewGuid(), pallet.PalletGuid, null, fixedPallet.Trays, "", packedAt, 1))).Success);
        Assert.Equal(packedAt, (await farm.Pallets.GetAsync(pallet.PalletGuid)).PackedAt);
    }

    [Fact]
    public async Task StationMadePalletMasterClaimsNumbersUnderItsStationName()
    {
        await using var api = await FarmApiSession.StartAsync();
        var farm = await Compose(api);
        // The farm user row as the seed gives it (no user name of its own); the station is "office".
        var user = new YummyUser(1, "grower@farm.test", "Grower", "grower@farm.test", [], [], [new OrgUser("BERRY1", null!, "Grower", [], [])]);
        var config = new LocalConfig(Path.GetDirectoryName(api.DbPath)!, "shedConfig", api.Logger);
        await config.LoadAsync();
        var farmApp = new FarmAppSettings(farm.Org, user, user.Organisations.Single(), "office", "", null!, config, "", api.Logger, null!, null!);
        var sheet = new ZensaRix.Shed.ShedConfigViewModel(farm.Stream, farm.Pallets, farmApp, 10000, 50, false);

        sheet.MakeMeMasterCommand.Execute();
        for (var i = 0; i < 50 && !sheet.IsPalletMaster; i++) await Task.Delay(100);
        Assert.True(sheet.ClaimUserRangeCommand.CanExecute());
        sheet.ClaimUserRangeCommand.Execute();
        IEnumerable<int> claimed = [];
        for (var i = 0; i < 50 && !claimed.Any(); i++)
        {
            await Task.Delay(100);
            claimed = await farm.Pallets.GetClaimedUnusedAsync("BERRY1", "grower@farm.test", "office");
        }
        Assert.Equal(50, claimed.Count());
    }

    [Fact]
    public async Task SaleGetsAPalletItsDeliveryNoteChargesPaymentsACommentAndTrayPricesThatAReloadKeeps()
    {
        await using var api = await FarmApiSession.StartAsync();
        var farm = await Compose(api);
        var saleGuid = Guid.NewGuid();

        var info = new SalePrimeInfo(-1, saleGuid, 2, "grower@farm.test", 2, null, "PO-88", DateTime.Today, null, DateTime.Today.AddDays(1));
        Assert.True((await farm.Stream.SendAsync(new CreateSaleCommand(saleGuid, info))).Success);
        Assert.Equal(5002, (await farm.Sales.GetSaleIdAsync(saleGuid)).Result);
        var sale = Assert.Single(await farm.Sales.SearchAsync("5002"));
        Assert.Equal("Coast Wholesale", sale.CustomerName);

        var pallet = await farm.Pallets.GetAsync(Guid.Parse("6f1c1f0e-3d39-4b5e-9a43-0d8a7c6c1a02"));
        Assert.True((await farm.Stream.SendAsync(new PalletAddedToSaleEvent(Guid.NewGuid(), pallet.PalletGuid, saleGuid, sale.GrowerSaleId))).Success);
        Assert.Equal(5002, (await farm.Pallets.GetAsync(pallet.PalletGuid)).SaleId);

        // The sale office opens the sale with its pallet; its pending charge and payment, comment and a tray price, as its commands publish them.
        Assert.True((await farm.Events.SyncAllNow()).Success);
        await farm.Sales.RefreshAsync();
        sale = Assert.Single(await farm.Sales.SearchAsync("5002"));
        var charge = new SaleChargeVM(new SaleCharge(Guid.NewGuid(), null, sale.GrowerSaleId, 1, "", 0m, false), saleGuid, SaleChargeType.GetDefaultList()) { ChargeTypeId = 1, Description = "Freight", Amount = 80m };
        var payment = new SalePaymentVM(new SalePayment(null, sale.GrowerSaleId, DateTime.Today, 0m, "", DateTimeOffset.Now), saleGuid) { Amount = 50m };
        var pricing = Assert.Single(TrayPricingVM.FromRecords(sale.GetTrayPricings([], []), saleGuid));
        var priced = new List<SaleTraysPricedEvent>();
        using (pricing.PriceChanged.Subscribe(priced.Add)) pricing.TrayPrice = 20m;
        foreach (var edit in new IYummyEvent[] { charge.Save(), payment.Save(), new SaleCommentChangedEvent(Guid.NewGuid(), saleGuid, "Cold room 2"), priced.Single() })
            Assert.True((await farm.Stream.SendAsync(edit)).Success);

        // A sales reload opens the sale again with its pallet, charge, payment, comment and prices.
        Assert.True((await farm.Events.SyncAllNow()).Success);
        await farm.Sales.RefreshAsync();
        var reloaded = Assert.Single(await farm.Sales.SearchAsync("5002"));
        Assert.Equal((pallet.PalletGuid, 1200m, 80m, 50m, "Cold room 2"), (Assert.Single(reloaded.Pallets).PalletGuid, reloaded.SalesGross, reloaded.TotalCharges, reloaded.AmountPaid, reloaded.Comment));
    }

    [Fact]
    public async Task SavedCustomerIsListedWithANewIdAndADeletedOneIsNot()
    {
        await using var api = await FarmApiSession.StartAsync();
        var farm = await Compose(api);
        var customers = new CustomerWebQuery(api.Client);
        var added = (await customers.GetAllAsync()).First() with { CustomerId = null, Name = "Hill Grocers" };

        Assert.True((await farm.Stream.SendAsync(new AddOrUpdateCustomerCommand(Guid.NewGuid(), added))).Success);
        Assert.Equal(3, (await customers.GetAllAsync()).Single(a => a.Name == "Hill Grocers").CustomerId);

        Assert.True((await farm.Stream.SendAsync(new DeleteCustomerCommand(Guid.NewGuid(), 1))).Success);
        Assert.Equal(["Coast Wholesale", "Hill Grocers"], (await customers.GetAllAsync()).Select(a => a.Name));
    }
}
