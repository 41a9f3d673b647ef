/*
 * Keeps an in-memory list of device states built from device events, and turns device commands
 * into those events. Commands arriving on the write mediator are checked, converted with Accept,
 * wrapped in a postcard that carries the original card, and sent back through that mediator.
 * Events arriving on the read mediator add or update a DeviceState and pass the event's version to
 * Position.Apply. RegisterWrite must be called for commands to be forwarded: without a write
 * mediator they still report success, but nothing is sent.
 */
using Talredex.EventSource;
using Microsoft.Extensions.Logging;

namespace Talredex;

public class DeviceProjector : IAggregateProjection, IAsyncConsumer<RegisterDevice>, IAsyncConsumer<TrackDeviceCommand>,
    IAsyncConsumer<SendHeartBeatCommand>, IAsyncConsumer<DeviceRegisteredEvent>,
    IAsyncConsumer<DeviceTrackedEvent>, IAsyncConsumer<DeviceHeartBeatEvent> {
    public static DeviceProjector CreateNew()
        => new DeviceProjector(new DomainVersion(0, 0), new List<DeviceState>());

    public DeviceProjector(DomainVersion position, IEnumerable<DeviceState> devices) {
        Position = position;
        Devices = new List<DeviceState>(devices);
    }

    private IMediator? writeStream;

    public DomainVersion Position { get; private set; }
    public List<DeviceState> Devices { get; private set; }

    public string GetAggregateType() => "device";

    /// <summary>
    /// Stores the mediator that the command handlers send their resulting events to.
    /// </summary>
    public DeviceProjector RegisterWrite(IMediator writeStream) {
        this.writeStream = writeStream;

        writeStream.Subscribe<RegisterDevice>(this);
        writeStream.Subscribe<TrackDeviceCommand>(this);
        writeStream.Subscribe<SendHeartBeatCommand>(this);

        return this;
    }

    public DeviceProjector RegisterRead(IMediator readStream) {
        readStream.Subscribe<DeviceRegisteredEvent>(this);
        readStream.Subscribe<DeviceTrackedEvent>(this);
        readStream.Subscribe<DeviceHeartBeatEvent>(this);

        return this;
    }

    public async Task<IResult> ConsumeAsync(IPostcard<RegisterDevice> card) {
        var domainEvent = card.Body.Accept();

        var postcard = Postcard.Create(domainEvent, card);
        if (writeStream == null)
            return Result.Succeed("ok");
        return await writeStream.SendAsync(postcard);
    }

    public async Task<IResult> ConsumeAsync(IPostcard<TrackDeviceCommand> card) {
        var cmd = card.Body;
        // Tracking commands and heartbeats are refused for a device whose registration event has
        // not yet been applied to this projection.
        if (Devices.FirstOrDefault(a => a.DeviceId == cmd.DeviceId) == null)
            return Result.Fail($"device not registered {cmd.DeviceId}");

        var domainEvent = card.Body.Accept();

        var postcard = Postcard.Create(domainEvent, card);
        if (writeStream == null)
            return Result.Succeed("ok");
        return await writeStream.SendAsync(postcard);
    }

    public async Task<IResult> ConsumeAsync(IPostcard<SendHeartBeatCommand> card) {
        var cmd = card.Body;
        if (Devices.FirstOrDefault(a => a.DeviceId == cmd.DeviceId) == null)
            return CommandResult.Fail($"device not registered {cmd.DeviceId}");

        // The current time is captured here, on the write side, and put into the heartbeat event
        // rather than being taken when the event is replayed.
        var domainEvent = card.Body.Accept(DateTimeOffset.Now);

        var postcard = Postcard.Create(domainEvent, card);
        if (writeStream == null)
            return Result.Succeed("ok");
        return await writeStream.SendAsync(postcard);
    }

    public async Task<IResult> ConsumeAsync(IPostcard<DeviceRegisteredEvent> card) {
        // Every event handler needs the version to advance Position, so a missing one throws
        // instead of returning a failed result.
        if (card.Version is null) throw new ArgumentNullException("Domain event handlers needs an event version");

        var cmd = card.Body;
        var existing = Devices.FirstOrDefault(a => a.DeviceId == cmd.DeviceId);

        var state = new DeviceState(
            AggregateVersion.Begin(card),
            cmd.DeviceId,

            cmd.DeviceName,
            cmd.IpAddress,
            cmd.Username,
            cmd.AppName,
            cmd.AppVersion,
            cmd.HardwarePlatform,
            
            card.CreatedAt,
            DateTimeOffset.Now,

            cmd.LocationName ?? DeviceState.LocationUnknown,
            existing?.PathHistory
        );
        // A repeated registration replaces the old entry but keeps its path history, while the
        // name, address, app details and sync times come from the new event. The old instance is
        // removed by reference after the new one is added.
        Devices.Add(state);

        if (existing != null) Devices.Remove(existing);

        Position.Apply(card.Version);
        return Result.Succeed("ok");
    }

    public async Task<IResult> ConsumeAsync(IPostcard<DeviceTrackedEvent> card) {
        if (card.Version is null) throw new ArgumentNullException("Domain event handlers needs an event version");

        var cmd = card.Body;
        var existing = Devices.FirstOrDefault(a => a.DeviceId == cmd.DeviceId);
        // A tracked event for an unknown device returns a failure and leaves Position unchanged.
        if (existing == null)
            return Result.Fail("can't happen");

        existing.Apply(card);

        Position.Apply(card.Version);
        return Result.Succeed("ok");
    }

    public async Task<IResult> ConsumeAsync(IPostcard<DeviceHeartBeatEvent> card) {
        if (card.Version is null) throw new ArgumentNullException("Domain event handlers needs an event version");

        var cmd = card.Body;
        var existing = Devices.FirstOrDefault(a => a.DeviceId == cmd.DeviceId);
        if (existing == null)
            return Result.Fail("can't happen");

        existing.Apply(card);

        Position.Apply(card.Version);
        return Result.Succeed("ok");
    }
}
