/*
 * Wraps a message in an envelope: the untyped part carries id, type, organisation, device and
 * time, and the typed part adds body and version.
 */
using Talredex.EventSource;

using System;

namespace Talredex
{
    public interface IPostcard
    {
        Guid MessageGuid { get; }

        string MessageType { get; }

        string OrgCode { get; }

        Guid DeviceId { get; }

        DateTimeOffset CreatedAt { get; }
    }

    public interface IPostcard<out T> : IPostcard where T : IMessage
    {
        T Body { get; }

        EventStreamVersion Version { get; }
    }
}
