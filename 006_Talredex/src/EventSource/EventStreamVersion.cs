using System;
using System.Linq;

namespace Talredex.EventSource;

/// <summary>
/// Describes the version of a stream.
/// </summary>
/// <param name="GlobalPosition">
/// The global position,
/// the stream version relative to all events globally.
///
/// Used by projections to know which events have already been read.
/// </param>
/// <param name="DomainPosition">
/// The domain position is the stream version relative to all events in the domain.
/// </param>
/// <param name="AggregatePosition">
/// The aggregate position is the stream version relative to all events of a specific aggregate.
/// </param>
/// <param name="MessagePosition">
/// The message position is the stream version relative to specific message type.
/// </param>
/// <remarks>
/// Aggregate/message types in the commit won't equal the GlobalPosition (normal operation).
/// Situation where global may equal aggregate/message type:
/// when a commit contains only one message, e.g. a parked inbox message to be retried.
/// </remarks>
public record EventStreamVersion(
    long GlobalPosition,
    long DomainPosition,
    long AggregatePosition,
    long MessagePosition
);

/// <summary>
/// Position is settable after construction, so two records that compared equal can differ once
/// either is updated.
/// </summary>
public record MessageVersion(string MessageType, long Position)
{
    public long Position { get; private set; } = Position;

    public void SetPosition(long position)
        => Position = position;
}

public record AggregateVersion(long AggregatePosition, MessageVersion[] MessagePositions)
{
    public long AggregatePosition { get; private set; } = AggregatePosition;

    public MessageVersion[] MessagePositions { get; private set; } = MessagePositions;

    public void ApplyVersion<T>(IPostcard<T> card)
        where T : IEvent
    {
        var version = card.Version;
        var messageType = card.MessageType;

        // The aggregate position is overwritten, not compared, so applying an older card moves it
        // backwards.
        AggregatePosition = version.AggregatePosition;
        // Message types are matched by exact, case-sensitive name; a type not seen before gets a
        // new entry instead of an update.
        var message = MessagePositions.FirstOrDefault(a => a.MessageType == messageType);

        if (message == null)
        {
            // The array is replaced, not resized, so a caller holding the old MessagePositions
            // array keeps its earlier contents.
            MessagePositions = MessagePositions
                .Concat([new(messageType, version.MessagePosition)])
                .ToArray();
            return;
        }

        message.SetPosition(version.MessagePosition);
    }

    /// <summary>
    /// Returns the last applied aggregate message version.
    /// </summary>
    /// <param name="messageType">The message type we want to get the version for,
    ///   use the types that involve a projection (optimistic concurrency check)</param>
    public long GetVersion(Type messageType)
        => MessagePositions.FirstOrDefault(a => a.MessageType == messageType.Name)?.Position ?? 0;

    public static AggregateVersion Empty()
        => new(0, []);

    public static AggregateVersion Begin<T>(IPostcard<T> card) where T : IEvent
    {
        var aggregate = Empty();

        // A card without a version leaves the result equal to Empty(), positions 0 and no message
        // entries.
        if (card.Version != null)
            aggregate.ApplyVersion(card);

        return aggregate;
    }
}

public record DomainVersion(long GlobalPosition, long DomainPosition)
{
    public long GlobalPosition { get; private set; } = GlobalPosition;

    public long DomainPosition { get; private set; } = DomainPosition;

    public void Apply(EventStreamVersion version)
    {
        // Both positions are taken as given with no ordering check; the last applied version wins.
        GlobalPosition = version.GlobalPosition;
        DomainPosition = version.DomainPosition;
    }
}
