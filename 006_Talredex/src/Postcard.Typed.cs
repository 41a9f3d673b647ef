namespace Talredex;

using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Text.Json;
using Talredex.EventSource;

/// <summary>
/// Postcard carrying a typed message body.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Postcard<T> : IPostcard<T>
    where T : IMessage
{
    /// <summary>
    /// Version is optional; when left out it stays null.
    /// </summary>
    public Postcard(Guid messageGuid, string messageType, string orgCode, Guid deviceId, DateTimeOffset createdAt, T body, EventStreamVersion? version = null)
    {
        this.MessageGuid = messageGuid;
        this.MessageType = messageType;
        this.OrgCode = orgCode;
        this.DeviceId = deviceId;
        this.CreatedAt = createdAt;
        this.Body = body;
        this.Version = version;
    }

    /// <summary>
    /// Gets or sets the message guid.
    /// </summary>
    public Guid MessageGuid { get; private set; }

    /// <summary>
    /// Gets the type of the message.
    /// </summary>
    public string MessageType { get; private set; }

    /// <summary>
    /// Gets the org code.
    /// </summary>
    public string OrgCode { get; private set; }

    /// <summary>
    /// Gets or sets the device identifier.
    /// </summary>
    public Guid DeviceId { get; private set; }

    /// <summary>
    /// Gets the created at.
    /// </summary>
    public DateTimeOffset CreatedAt { get; private set; }

    /// <summary>
    /// Gets the body.
    /// </summary>
    public T Body { get; private set; }

    /// <summary>
    /// Gets the event stream version.
    /// Is NULL for the random midnight reminder events.
    /// Otherwise it should have a value to recognize properly and be uniqly handled & recorded.
    /// </summary>
    public EventStreamVersion Version { get; private set; }

    /// <summary>
    /// Drops Body and Version and keeps only the envelope fields.
    /// </summary>
    public IPostcard ToPlainCard()
    {
        return new Postcard(MessageGuid, MessageType, OrgCode, DeviceId, CreatedAt);
    }
}
