/*
 * Declares messages identified by a Guid, and events that also name their aggregate id.
 */
using System;

namespace Talredex;

public interface IMessage
{
    Guid MessageGuid { get; }
}

public interface IEvent : IMessage
{
    Guid GetAggregateId();
}
