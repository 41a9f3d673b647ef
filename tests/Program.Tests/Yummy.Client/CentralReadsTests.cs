/*
 * Runs the program's first reads against a farm API session. It loads the signed-in user with
 * per-farm permissions and each farm's organisation, connections and screen settings. It then
 * reads contractors, org config rates and app settings for given dates. Reads made after
 * UpdateBaseAddress go to the farm API named in the connections, so the connections must be
 * fetched and applied before farm-scoped queries. Each test starts its own session and disposes it
 * at the end.
 */
using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Xunit;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Client.Central;
using Yummy.Client.Contractors;
using Yummy.Serialisation;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The start of the program against the stand-ins (the signed-in user, a farm's organisation, its
/// connections and settings as AppComposer and FarmAppService.Compose read them) and the reads most
/// screens make first (contractors, org config, settings by date).
/// </summary>
public class CentralReadsTests
{
    [Fact]
    public async Task SignInLoadsTheUserWithEachFarmsPermissions()
    {
        await using var api = await FarmApiSession.StartAsync();

        var user = await new AccountWebRepository(api.Client, api.Logger).GetCurrentUserAsync();

        Assert.True(user.Success, user.Message);
        Assert.Equal(("grower@farm.test", "Gail Grower"), (user.Result.Username, user.Result.DisplayName));
        var berry = user.Result.Organisations.Single(o => o.OrgCode == "BERRY1");
        var hill = user.Result.Organisations.Single(o => o.OrgCode == "HILL2");
        // Permissions are per organisation: BERRY1 grants payroll, customer setup and timeclock,
        // HILL2 lacks shed and customer setup, yet the user-level shed check passes, so it does
        // not require every farm to grant it.
        Assert.True(berry.HasPermission("payroll") && berry.HasPermission("setup.customers") && berry.HasPermission("work.timeclock"));
        Assert.False(hill.HasPermission("shed") || hill.HasPermission("setup.customers"));
        Assert.True(hill.HasPermission("setup.farm") && user.Result.HasPermission("shed"));
    }

    [Theory]
    [InlineData("BERRY1", "Berry Farm", true)]
    [InlineData("HILL2", "Hill Farm", false)]
    public async Task OpeningAFarmReadsItsRecordConnectionsAndScreenSettings(string org, string name, bool startWithOverview)
    {
        await using var api = await FarmApiSession.StartAsync();

        var organisation = await new OrganisationWebQuery(api.Client).GetAsync(org);
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync(org);
        // The settings read below follows the base address set here from the farm's connections.
        await api.Client.UpdateBaseAddress(connections);
        var settings = await new AppSettingsWebQuery(api.Client, null!, api.Logger).GetFMSSettings(DateTime.Today);

        Assert.Equal((name, 7), (organisation.Name, organisation.SeasonStartMonth));
        // BERRY1's farm API is the session's own base port, while HILL2's ends in a per-farm path.
        Assert.EndsWith(org == "BERRY1" ? ":" + api.StandIns.ApiBase.Port + "/" : "/farm/HILL2/", connections.ApiFarm);
        Assert.True(settings.SuccessWithValue, settings.Message);
        // The screens read the flags of the configuration's Base.
        Assert.Equal((startWithOverview, startWithOverview), (settings.Result.PerformanceScreens.Base.StartWithOverview, settings.Result.PerformanceScreens.Base.ShowTimeline));
        Assert.Equal(new[] { ("BERRY1", "Berry Farm"), ("HILL2", "Hill Farm") },
            (await new OrganisationWebQuery(api.Client).GetSummsAsync(["BERRY1", "HILL2"])).Select(a => (a.Code, a.Name)));

        // Compose's event sender, built from the farm's connections, reaches the farm server's Service Bus namespace.
        var options = new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets, RetryOptions = new ServiceBusRetryOptions { MaxRetries = 0 } };
        await using var bus = new ServiceBusClient(connections.FieldBusSender, options);
        var sender = new AzureServiceBusClientV2(Utils.GetSerializer(), bus.CreateSender(connections.FieldAppQueueName), api.Logger);
        // Success shows the connections' sender string and queue name work together on that
        // namespace.
        Assert.True((await sender.SendMessageAsync(new CommandRecord { CommandId = Guid.NewGuid(), CommandType = "MarkStationAsSyncedCommand", OrgCode = org, Data = "{}" })).Success);
        // An unknown org code gives null rather than a failed result or exception.
        Assert.Null(await new OrganisationWebQuery(api.Client).GetAsync("NOFARM"));
    }

    [Fact]
    public async Task ContractorsConfigAndSettingsAreTheFarmsInForceOnTheDate()
    {
        await using var api = await FarmApiSession.StartAsync();
        var contractors = new ContractorWebQuery(api.Client);

        // Before any base-address change the client reads the farm at the session's base port,
        // whose contractors are 7 and 8.
        Assert.Equal(new[] { 7, 8 }, (await contractors.GetAllAsync()).Select(c => c.Id));
        // The Super tab opens on the week of seven days ago and offers the employers active since its start.
        var superWeek = YummyWeek.FromDate(DateTime.Today.AddDays(-7));
        Assert.All(await contractors.GetAllAsync(), c => Assert.True(c.LastActive >= superWeek.StartDate));
        Assert.Equal(7, (await contractors.GetPrimaryCompanyAsync())!.Id);
        Assert.Equal(new[] { 7, 8 }, (await contractors.GetPaidAsync(new YummyYear(2026))).Select(c => c.Id));
        // Narrowing the paid query from a whole year to one week leaves only contractor 7.
        Assert.Equal(7, Assert.Single(await contractors.GetPaidAsync(YummyWeek.FromDate(new DateTime(2026, 11, 30)))).Id);

        var config = new OrgConfigWebQuery(api.Client);
        // The super rate comes from the config in force on each date, 0.115 on the earlier date
        // and 0.12 on the later, and a date before any config gives null.
        Assert.Equal((0.115m, 0.12m), (await config.GetSuperRateAsync(new DateTime(2025, 3, 1)), await config.GetSuperRateAsync(new DateTime(2026, 1, 5))));
        Assert.Equal(0.1m, await config.GetGSTRateAsync(new DateTime(2026, 1, 5)));
        Assert.Null(await config.GetCurrentConfig(new DateTime(2020, 1, 1)));

        var settings = new AppSettingsWebQuery(api.Client, null!, api.Logger);
        // The app settings carry the same dated super rate as the org config read above.
        Assert.Equal(0.115m, (await settings.GetGlobalAppSettings(new DateTime(2025, 3, 1))).Result.SuperRate);
        var fms = (await settings.GetFMSSettings(new DateTime(2026, 1, 5))).Result;
        Assert.Equal(("B", 0.12m), (Assert.Single(fms.FinancialFilterDefault.DivisionCodes), fms.GlobalAppSettings.SuperRate));
        // The sale office's Royalty (per kilo of the cultivar) and Loan (a share of gross sales) charges.
        Assert.Equal((0.2m, 0.05m), (fms.GlobalAppSettings.GetRoyalty("Eureka"), fms.SalesLoanRepaymentDefault));

        // After switching to HILL2's farm API, the same query object returns that farm's only
        // contractor, id 3, so queries follow the client's current base address.
        await api.Client.UpdateBaseAddress(await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("HILL2"));
        Assert.Equal((3, true), (Assert.Single(await contractors.GetAllAsync()).Id, (await contractors.GetAsync(3))!.LastActive >= superWeek.StartDate));
    }
}
