using Microsoft.Extensions.DependencyInjection;
using Talredex;
using Talredex.Client;
using Talredex.Client.Login;
using Xunit;

namespace Program.Tests;

public class TalredexCommanderTests
{
    /// <summary>
    /// Any record implementing IQueuedCommand can be sent; its type name becomes the card's message
    /// type.
    /// </summary>
    record CountBins(Guid MessageGuid, int Bins) : IQueuedCommand;

    [Fact]
    public async Task Commander_PostsAndQueuesStampedCards_AndReadsTheQueue()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, session) = await standIns.ReadyAsync();
        using var _ = client;
        var commander = client.GetRequiredService<ITalredexCommanderFactory>().Create(session);

        var bins = new CountBins(Guid.NewGuid(), 4);
        var posted = await commander.Post(bins);
        Assert.True(posted.Success, posted.Message);
        Assert.True((await commander.GetQueueStatus(bins.MessageGuid)).Value.Handled);
        var card = standIns.Api.Posted.Last();
        Assert.Equal("CountBins", (string?)card["messageType"]);
        Assert.Equal("BERRY1", (string?)card["orgCode"]);
        Assert.Equal(session.Device.DeviceId, (Guid)card["deviceId"]!);
        Assert.Equal(4, (int)card["body"]!["bins"]!);

        var queued = new CountBins(Guid.NewGuid(), 9);
        Assert.True((await commander.Queue(queued)).Success);
        var status = await commander.GetQueueStatus(queued.MessageGuid);
        Assert.True(status.SuccessWithValue, status.Message);
        Assert.True(status.Value.Handled);

        var queries = new QueuedCommandWebQuery(commander.ApiClient);
        Assert.Empty((await queries.PeekProcessingAsync("BERRY1", "CountBins")).Value);
        // A queued command logs Queued then Handled, while a posted one logs only Handled.
        var log = await queries.GetLogAsync(queued.MessageGuid);
        Assert.Equal(["Queued", "Handled"], log.Value.Select(e => e.EventCode));
        Assert.Equal("Handled", Assert.Single((await queries.GetLogAsync(bins.MessageGuid)).Value).EventCode);
    }
}
