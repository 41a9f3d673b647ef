/*
 * Tests the program's core types: farm weeks and seasons, typed year parsing, command and event
 * envelopes through serialisation and the mediator, barcode encoders and decoders, and punnet
 * issue counting. Each class builds its values directly and checks that they round-trip or give
 * the expected figures. The messaging tests stamp envelopes with an org code, user and station
 * name and check that these survive. The punnet tests check how issue records add up against
 * opening balances, and how an override turns into an applied event.
 */
using Xunit;
using Yummy.Central;
using Yummy.Hardware;
using Yummy.Hardware.Barcodes;
using Yummy.List;
using Yummy.Packing;
using Yummy.Packing.PunnetIssue;
using Yummy.Packing.PunnetScanning;
using Yummy.Serialisation;
using Yummy.Types;

namespace Program.Tests;

public class YummyDateTests
{
    [Fact]
    public void WeekOfEarlyJanuaryBelongsToLastYearsFinalWeek()
    {
        // 30 Dec 2024 is a Monday and 5 Jan 2025 a Sunday, so weeks run Monday to Sunday. The week
        // holding 3 Jan 2025 is counted as 2024's week 53, and the next week starts week 1 of
        // 2025.
        var week = YummyWeek.FromDate(new DateTime(2025, 1, 3));

        Assert.Equal((2024, 53), (week.Year, week.Week));
        Assert.Equal(new DateTime(2024, 12, 30), week.StartDate);
        Assert.Equal(new DateTime(2025, 1, 5), week.EndDate);
        var next = week.GetNextWeek();
        Assert.Equal((2025, 1, new DateTime(2025, 1, 6)), (next.Year, next.Week, next.StartDate));
    }

    [Fact]
    public void SeasonRunsFromItsStartMonthToTheNextYear()
    {
        // With July as the start month, a March 2024 date falls in the season from 1 Jul 2023 to
        // 30 Jun 2024. A month of 13 throws.
        var season = YummySeason.FromDate(new DateTime(2024, 3, 10), 7);

        Assert.Equal(new DateTime(2023, 7, 1), season.StartDate);
        Assert.Equal(new DateTime(2024, 6, 30), season.EndDate);
        Assert.Equal("2023/2024", season.ToString());
        Assert.Throws<ArgumentOutOfRangeException>(() => YummySeason.FromDate(DateTime.Today, 13));
    }

    [Fact]
    public void TypedYearOfTheNextCenturyIsRejectedNotThrown()
    {
        // As the payment summary screen parses the year a user types.
        Assert.True(YummyYear.TryParse("24", out var year));
        Assert.Equal("2024", year.ToString());
        // A year that is out of range gives false and a null out value, not an exception, for both
        // the year and the financial year.
        Assert.False(YummyYear.TryParse("2100", out year));
        Assert.Null(year);
        Assert.False(YummyFinYear.TryParse("2100", out var finYear));
        Assert.Null(finYear);
    }
}

public class YummyMessagingTests
{
    /// <summary>
    /// A punnet type used as the body of the commands below.
    /// </summary>
    static PunnetType Punnet() => new(3, "250g Lidded", "250L", 250, 15, false, 1, 2m, "T15", "250L", false, "Punnet", "Tray", "S");

    [Theory]
    [InlineData(SerializationMethod.JSON)]
    [InlineData(SerializationMethod.SystemTextJson)]
    public void CommandRoundTripsInItsEnvelope(SerializationMethod method)
    {
        var command = new CreatePunnetTypeCommand(Guid.NewGuid(), Punnet(), 0.35m);
        // Envelop stamps the body with the org code, user name and station name that the record
        // must carry.
        var envelope = command.Envelop("NV", "sam", "shed1");

        // The record holds the serialised body and its type name, and ReEncode with ToEnvelope
        // rebuilds a typed envelope from it.
        var record = CommandRecord.FromEnvelope(envelope, method);
        var back = EnvelopeUtil.ReEncode(record, method).ToEnvelope<CreatePunnetTypeCommand>();

        Assert.Equal(nameof(CreatePunnetTypeCommand), record.CommandType);
        // Envelope metadata, including the aggregate id and time, must survive the round trip as
        // well as the body.
        Assert.Equal((envelope.OrgCode, envelope.Username, envelope.StationName, envelope.AggregateId, envelope.Time),
            (back.OrgCode, back.Username, back.StationName, back.AggregateId, back.Time));
        Assert.Equal(command.Id, back.TBody.Id);
        Assert.Equal(command.PunnetType, back.TBody.PunnetType);
        Assert.Equal(0.35m, back.TBody.PunnetPayRate);
    }

    [Fact]
    public void EventRoundTripsThroughProtobufAndBack()
    {
        // The issue time has a +10:00 offset, so the round trip must keep the offset as well as
        // the instant.
        var issued = new PunnetsIssuedEvent(Guid.NewGuid(), 14999, new DateTimeOffset(2024, 3, 11, 9, 30, 0, TimeSpan.FromHours(10)), 3, 40, 2);
        var record = EventRecord.FromEnvelope(issued.Envelop("NV", "sam", "shed1"), SerializationMethod.Protobuf);

        // Rehydration goes by the record alone and returns an untyped envelope, so it is cast to
        // the event's envelope type.
        var back = (IEnvelope<PunnetsIssuedEvent>)EnvelopeUtil.RehydrateDomainEventEnvelope(record);

        Assert.Equal(issued.Id, record.EventId);
        Assert.Equal(53, record.EventStream);
        Assert.Equal((issued.EmployeeId, issued.IssuedAt, issued.Quantity, issued.LocationId),
            (back.TBody.EmployeeId, back.TBody.IssuedAt, back.TBody.Quantity, back.TBody.LocationId));
    }

    /// <summary>
    /// A consumer of every command that records each envelope it is handed.
    /// </summary>
    public class Recorder : IAsyncMessageConsumer<IYummyCommand>
    {
        public List<IEnvelope<IYummyCommand>> Seen { get; } = new();
        public Task ConsumeAsync(IEnvelope<IYummyCommand> message)
        {
            Seen.Add(message);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task MediatorHandsCommandToHandlersOfItsTypes()
    {
        // The mediator stamps each envelope it sends with these three values.
        var mediator = new Mediator("NV", "sam", "shed1");
        var recorder = new Recorder();
        // A consumer of all commands and a handler typed to one command are both subscribed, and
        // both must receive the send.
        mediator.Subscribe(recorder);
        CreatePunnetTypeCommand? handled = null;
        mediator.Subscribe<CreatePunnetTypeCommand>(env => { handled = env.TBody; return Task.CompletedTask; });
        var command = new CreatePunnetTypeCommand(Guid.NewGuid(), Punnet(), 0.35m);

        var result = await mediator.SendAsync(command);

        Assert.True(result.Success);
        // The typed handler is given the very instance that was sent.
        Assert.Same(command, handled);
        var seen = Assert.Single(recorder.Seen);
        Assert.Equal(("NV", "sam", "shed1", command.Id), (seen.OrgCode, seen.Username, seen.StationName, seen.AggregateId));
    }

    [Fact]
    public async Task MediatorReportsAFailingHandler()
    {
        var mediator = new Mediator("NV", "sam", "shed1");
        // The handler fails after yielding, so the exception comes out of an asynchronous
        // continuation.
        mediator.Subscribe<CreatePunnetTypeCommand>(async _ => { await Task.Yield(); throw new InvalidOperationException("no room"); });

        var result = await mediator.SendAsync(new CreatePunnetTypeCommand(Guid.NewGuid(), Punnet(), 0.35m));

        // SendAsync reports the handler's failure, carrying the exception message, in its result
        // rather than throwing.
        Assert.False(result.Success);
        Assert.Contains("no room", result.Message);
    }
}

public class ScanCodeTests
{
    [Fact]
    public void PunnetTagQrCodeDecodesToTheSameScanCode()
    {
        var tag = new PunnetTag(1024, 3, 15).GetBarcode();

        // The QR text is the scan code written through the URL encoder and then the straight
        // encoder, and the QR decoder must recognise it.
        var text = new QRStraightEncoder(new QRUrlEncoder()).Encode(tag);
        var decoder = new QRDecoder();
        var back = decoder.Decode(text);

        Assert.True(decoder.CanDecode(text));
        Assert.Equal(BarcodeType.PunnetTag, back.Type);
        Assert.Equal(tag.Value, back.Value);
        // A second argument of 62 × 62 does not fit the label and throws OverflowException.
        Assert.Throws<OverflowException>(() => PunnetTag.MakeLabel(1024, 62 * 62, 15));
    }

    [Fact]
    public void Code128CarriesAChecksumTheDecoderChecks()
    {
        var code = new Scancode(BarcodeType.Tray, "123");
        var withStartStop = Code128BEncoder.EncodeTo128BWithStartAndStop(code.Type, code.Value);
        // The first and last characters added by the encoder are stripped, and what remains is
        // handed to the decoder.
        var scanned = withStartStop[1..^1];
        var decoder = new Code128BDecoder();

        var back = decoder.Decode(scanned);

        Assert.Equal((code.Type, code.Value), (back.Type, back.Value));
        // Changing the last character, the check character that Code 128 places before the stop,
        // makes Decode throw.
        Assert.Throws<ArgumentException>(() => decoder.Decode(scanned[..^1] + (char)(scanned[^1] + 1)));
    }

    [Fact]
    public void RetroCodeWithALowercaseTypeLetterDecodesToItsOwnType()
    {
        // A punnet box tag is 'b', the punnet box 'B'.
        var decoder = new RetroDecoder();

        var tag = decoder.Decode(RetroEncoder.Encode(BarcodeType.PunnetBoxTag, "12"));
        var box = decoder.Decode(RetroEncoder.Encode(BarcodeType.PunnetBox, "12"));

        Assert.Equal((BarcodeType.PunnetBoxTag, "12"), (tag.Type, tag.Value));
        Assert.Equal((BarcodeType.PunnetBox, "12"), (box.Type, box.Value));
    }
}

public class PunnetIssueTests
{
    static readonly PunnetType Punnet = new(3, "250g Lidded", "250L", 250, 15, false, 1, null, null, null, false, "Punnet", "Tray", "S");

    [Fact]
    public void IssuesAddUpWhileTheLatestBalanceCounts()
    {
        var day = new DateTime(2024, 3, 12);
        // Issues sum the plain records, 30 − 5 = 25, while the record flagged true/true is left
        // out of the issues.
        var issues = PunnetCountViewModel.GetIssues([
            new PackingPunnet(Guid.NewGuid(), 14999, day.AddHours(9), "dev", 3, 30, false, false, null),
            new PackingPunnet(Guid.NewGuid(), 14999, day.AddHours(12), "dev", 3, -5, false, false, null),
            new PackingPunnet(Guid.NewGuid(), 14999, day.AddHours(1), "dev", 3, 10, true, true, null)], [Punnet]);
        // For openings the later flagged record wins: the count is 12, not 10 + 12 = 22.
        var openings = PunnetCountViewModel.GetOpenings([
            new PackingPunnet(Guid.NewGuid(), 14999, day.AddHours(1), "dev", 3, 10, true, true, null),
            new PackingPunnet(Guid.NewGuid(), 14999, day.AddHours(2), "dev", 3, 12, true, true, null)], [Punnet]);

        Assert.Equal(25, Assert.Single(issues).Count);
        Assert.Equal(12, Assert.Single(openings).Count);
    }

    [Fact]
    public void OverrideIsAnnouncedAndTheResultingEventApplied()
    {
        var count = PunnetCountViewModel.GetEmptyCounts([Punnet]).Single();
        var asked = new List<int>();
        // Overridden announces the count view model each time an override is set.
        count.Overridden.Subscribe(vm => asked.Add(vm.Override));

        count.Override = 25;
        // The event quantity is the gap between the override and the current count: 25 − 0 = 25 on
        // an empty count.
        var issued = new PunnetsIssuedEvent(Guid.NewGuid(), 14999, new DateTimeOffset(2024, 3, 12, 12, 0, 0, TimeSpan.Zero), 3, 25 - count.Count, null);
        count.Apply(PackingPunnet.From(issued.Envelop("NV", "sam", "shed1")));

        // The override is announced once, and applying its event brings the count to 25 with one
        // issue recorded.
        Assert.Equal([25], asked);
        Assert.Equal(25, count.Count);
        Assert.True(Assert.Single(count.Events).IsIssue());
    }
}
