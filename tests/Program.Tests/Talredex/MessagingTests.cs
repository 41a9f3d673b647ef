/*
 * Checks the message path end to end: a command is stamped into a postcard with tenant, device and
 * time, written to JSON with the shared options, then rehydrated and sent through a Mediator to
 * its subscribed consumers, whose result becomes the send result. It also checks that an event
 * card built from a command card takes that card's tenant, device and creation time. A stored
 * event record must turn back into a typed card. Finally it checks how the mediator answers when
 * no consumer listens and when one throws.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using Talredex;
using Talredex.Worker;
using Xunit;

namespace Program.Tests;

public class MessagingTests
{
    /// <summary>
    /// Keeps the last card delivered so the test can inspect what the mediator routed; it
    /// subscribes through the IWorkerCommand interface, and the first test relies on
    /// UpgradeToWorkerCommand reaching it that way.
    /// </summary>
    public sealed class WorkerCommandConsumer : IAsyncConsumer<IWorkerCommand>
    {
        public IPostcard<IWorkerCommand>? Received;

        public Task<IResult> ConsumeAsync(IPostcard<IWorkerCommand> card)
        {
            Received = card;
            // The fixed message lets the test tell this consumer's answer apart from the
            // mediator's own "ok" result.
            return Task.FromResult<IResult>(Result.Succeed("consumed"));
        }
    }

    [Fact]
    public async Task Postcard_CarriesAStampedCommandAsJsonToTheConsumerOfItsKind()
    {
        // As the client stamps a command and the receiving side rehydrates and dispatches it.
        var device = Guid.NewGuid();
        var command = new UpgradeToWorkerCommand(Guid.NewGuid(), 42, CreateAnyway: true);
        var card = Postcard.Create(command, "ORG1", device, DateTimeOffset.Now);
        var json = JsonSerializer.Serialize(card, TalredexJsonSerializer.Options);

        var mediator = new Mediator(NullLogger<Mediator>.Instance);
        var consumer = new WorkerCommandConsumer();
        mediator.Subscribe(consumer);
        // The test expects the consumer's own result back, which proves the message read from the
        // JSON was dispatched to the subscribed consumer.
        var result = await PostcardUtil.RehydratePostcardAndSend(json, mediator, null);

        Assert.True(result.Success);
        Assert.Equal("consumed", result.Message);
        Assert.Equal("UpgradeToWorkerCommand", consumer.Received!.MessageType);
        // The message GUID must equal the command's own, so stamping keeps the command's identity
        // rather than minting a new one.
        Assert.Equal(("ORG1", device, command.MessageGuid), (consumer.Received.OrgCode, consumer.Received.DeviceId, consumer.Received.MessageGuid));
        Assert.Equal(command, consumer.Received.Body);

        // The event answering a command takes its tenant, device and time from the command's card.
        var eventCard = Postcard.Create(command.Accept(7, Guid.NewGuid()), card);
        Assert.Equal((card.OrgCode, card.DeviceId, card.CreatedAt, "WorkerUpgradedEvent"),
            (eventCard.OrgCode, eventCard.DeviceId, eventCard.CreatedAt, eventCard.MessageType));
        // The test expects an event body to be refused by WrapMessage, leaving the command-card
        // overload above as the way to stamp it.
        Assert.Throws<ArgumentException>(() => Postcard.WrapMessage(eventCard.Body, "ORG1"));
    }

    [Fact]
    public void RehydrateEventPostcard_GivesTheStoredEventBackAsItsCard()
    {
        var command = new UpgradeToWorkerCommand(Guid.NewGuid(), 42, CreateAnyway: true);
        var eventCard = Postcard.Create(command.Accept(7, Guid.NewGuid()), Postcard.Create(command, "ORG1", Guid.NewGuid(), DateTimeOffset.Now));

        // The record is read back as a non-generic card and cast to the event's card type; a card
        // of another type would throw InvalidCastException here.
        var back = (IPostcard<WorkerUpgradedEvent>)PostcardUtil.RehydrateEventPostcard(EventRecord.FromPostcard(eventCard));

        Assert.Equal((eventCard.MessageGuid, eventCard.OrgCode, eventCard.Body), (back.MessageGuid, back.OrgCode, back.Body));
    }

    [Fact]
    public async Task Mediator_ReturnsTheConsumersFailureAndOkWhenNoneListens()
    {
        var mediator = new Mediator(NullLogger<Mediator>.Instance);
        var card = Postcard.WrapMessage(new SendRegisterEmailCommand(Guid.NewGuid(), 5, Guid.NewGuid()), "ORG1");
        // With nothing subscribed, sending still succeeds with the message "ok".
        Assert.Equal(Result.Succeed("ok"), await mediator.SendAsync(card));

        var actionRan = false;
        mediator.Subscribe<ICommand>(c => { actionRan = true; });
        mediator.Subscribe<IWorkerCommand>(new FailingConsumer());
        // Both the action on ICommand and the consumer on IWorkerCommand receive the
        // register-email command; the action runs, and the consumer's exception comes back as a
        // failed result carrying its message instead of propagating.
        var result = await mediator.SendAsync(card);
        Assert.False(result.Success);
        Assert.Equal("no mail server", result.Message);
        Assert.True(actionRan);
    }

    public sealed class FailingConsumer : IAsyncConsumer<IWorkerCommand>
    {
        public async Task<IResult> ConsumeAsync(IPostcard<IWorkerCommand> card)
        {
            // Yielding first makes the exception fault an already-running task rather than throw
            // synchronously from the call, so the mediator's handling of faulted tasks is what
            // gets exercised.
            await Task.Yield();
            throw new InvalidOperationException("no mail server");
        }
    }
}
