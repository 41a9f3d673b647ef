/*
 * Builds envelopes around message bodies and checks a card's type name. The record holds the
 * envelope fields without a body. Its static factories copy the body's MessageGuid and runtime
 * class name into a typed Postcard<T>, taking tenant, device and time either from explicit
 * arguments or from a command's card.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Text.Json;
using Talredex.EventSource;

namespace Talredex;

/// <summary>
/// "Postcard" - Server Driven Request Level Envelope for passing all messages & events
/// </summary>
/// <param name="MessageGuid"></param>
/// <param name="MessageType">Class Name</param>
/// <param name="OrgCode">Tenant Code or 24 x 0</param>
/// <param name="DeviceId">DeviceId (IoT device), UserId or 32 x 0</param>
/// <param name="CreatedAt">Time created</param>
public record Postcard(Guid MessageGuid,
    string MessageType,
    string OrgCode,
    Guid DeviceId,
    DateTimeOffset CreatedAt) : IPostcard
{
    public static Postcard<T1> Create<T1, T2>(T1 eventBody, IPostcard<T2> cardCmd)
        where T1 : IEvent
        where T2 : ICommand
    {
        if(eventBody == null)
        {
            throw new ArgumentNullException(nameof(eventBody));
        }
        // The event keeps its own MessageGuid but takes OrgCode, DeviceId and CreatedAt from the
        // command card, so it carries the command's timestamp rather than the current time;
        // Version stays null.
        return new Postcard<T1>(eventBody.MessageGuid, eventBody.GetType().Name, cardCmd.OrgCode, cardCmd.DeviceId, cardCmd.CreatedAt, eventBody); 
    }

    public static Postcard<T> Create<T>(T msgBody, string orgCode, Guid deviceId, DateTimeOffset time)
        where T : IMessage
    {
        if (msgBody == null)
        {
            throw new ArgumentNullException(nameof(msgBody));
        }
        return new Postcard<T>(msgBody.MessageGuid, msgBody.GetType().Name, orgCode, deviceId, time, msgBody); 
    }

    public static Postcard<T> WrapMessage<T>(T msgBody, string orgCode) where T : IMessage
    {
        if (msgBody == null)
        {
            throw new ArgumentNullException(nameof(msgBody));
        }
        // T may be declared as a general message type, so only the runtime check can reject an
        // event body here.
        if (msgBody is IEvent)
        {
            throw new ArgumentException("WrapMessage is only for messages, not events");
        }
        // No device is known when wrapping, so DeviceId is Guid.Empty and the timestamp is the
        // local time of the call.
        return new Postcard<T>(msgBody.MessageGuid, msgBody.GetType().Name, orgCode, Guid.Empty, DateTimeOffset.Now, msgBody); 
    }
    
    /// <summary>
    /// The factories store GetType().Name, which the first comparison matches; a card whose
    /// MessageType holds a namespace-qualified name matches only through the FullName comparison.
    /// </summary>
    public bool IsType<T>()
    {
        if (MessageType == typeof(T).Name)
        {
            return true;
        }
        return MessageType == typeof(T).FullName;
    }
}
