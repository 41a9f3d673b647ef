/*
 * Turns stored event records or serialized postcards back into typed Postcard<T> values and sends
 * them through an IMediator. A type name from the record or the JSON is looked up among message
 * types found by reflection. The matching Type closes one of the public generic methods with
 * MakeGenericMethod, and that method rebuilds the card and calls SendAsync, so the mediator
 * matches consumers by the real message type. The type list is built on first access and kept in a
 * static field.
 */
namespace Talredex;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Talredex.EventSource;

/// <summary>
/// To reconnect Postcards from the event store back to their runtime versions & route them into mediator again
/// </summary>
public class PostcardUtil
{
    /// <summary>
    /// The same options object is used for every deserialization in this class.
    /// </summary>
    private static JsonSerializerOptions options = TalredexJsonSerializer.Options;

    private static IEnumerable<Type> messageTypes = null;

    private static IEnumerable<Type> MessageTypes
    {
        get
        {
            // The scan runs once; assemblies loaded after the first access are never added to the
            // cached list.
            if (messageTypes == null)
                messageTypes = getMessageTypes();
            return messageTypes;
        }
    }

    private static IEnumerable<Type> CommandTypes
    {
        get
        {
            var commandType = typeof(ICommand);
            // Recomputed on each access by filtering the cached list; GetInterfaces also returns
            // inherited interfaces, so indirect implementers count.
            return MessageTypes.Where(a => a.GetInterfaces().Contains(commandType));
        }
    }

    private static IEnumerable<Type> EventTypes
    {
        get
        {
            var eventType = typeof(IEvent);
            return MessageTypes.Where(a => a.GetInterfaces().Contains(eventType));
        }
    }

    private static IEnumerable<Type> getMessageTypes()
    {
        var msgType = typeof(IMessage);
        // Scans only assemblies already loaded whose names start with "Talredex". Types in any
        // other assembly cannot be rehydrated.
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.FullName!.StartsWith("Talredex"))
            .ToArray()
            .SelectMany(s => s.GetTypes())
            .ToArray()
            .Where(a => a.GetInterfaces().Contains(msgType))
            .ToArray();
        return types;
    }

    public static Type? GetMessageType(string name)
    {
        // The match is exact and case-sensitive on the short name, so if two namespaces hold
        // classes with the same name, the first one found wins.
        return MessageTypes.FirstOrDefault(a => a.Name == name);
    }

    public static Task<IResult> RehydrateDomainEventPostcardAndSend(EventRecord record, IMediator ms)
    {
        // Only types implementing IEvent are searched, so a record naming a command type fails
        // with the exception below.
        var type = EventTypes.FirstOrDefault(a => a.Name == record.MessageType);
        if (type == null)
        {
            throw new System.Exception("target type not found:" + record.MessageType);
        }
        // The lookup is by string name and GetMethod(string) finds only public methods, so the
        // generic method must stay public and keep this exact name. An exception thrown inside it
        // reaches the caller wrapped in TargetInvocationException.
        var methodinfo = typeof(PostcardUtil).GetMethod("RehydrateEventPostcardAndSendGeneric");
        var method = methodinfo.MakeGenericMethod(type);
        var any = method.Invoke(null, new object[] { record, ms });
        return (Task<IResult>)any;
    }

    public static Task<IResult> RehydrateEventPostcardAndSendGeneric<T>(EventRecord record, IMediator ms) where T : IEvent
    {
        var card = RehydrateEventPostcardGeneric<T>(record);
        return ms.SendAsync(card);
    }

    public static Postcard<T> RehydrateEventPostcardGeneric<T>(EventRecord record) where T : IEvent
    {
        return record.ToPostcard<T>();
    }

    public static IPostcard RehydrateEventPostcard(EventRecord record)
    {
        var type = EventTypes.FirstOrDefault(a => a.Name == record.MessageType);
        if (type == null)
        {
            throw new System.Exception("target type not found:" + record.MessageType);
        }
        var methodinfo = typeof(PostcardUtil).GetMethod("RehydrateEventPostcardGeneric");
        var method = methodinfo.MakeGenericMethod(type);
        var any = method.Invoke(null, new object[] { record });
        return (IPostcard)any;
    }

    public static Task<IResult> RehydratePostcardAndSend(string json, IMediator ms, Postcard? card)
    {
        // If a card is supplied, the untyped deserialization is skipped and the card only supplies
        // the type name.
        if (card == null)
        {
            card = JsonSerializer.Deserialize<Postcard>(json, options);
        }
        // Unlike the event lookups, this comparison ignores case, so a stored name in any casing
        // still finds its type.
        var type = MessageTypes.FirstOrDefault(a => a.Name.ToLower() == card.MessageType.ToLower());
        if (type == null)
        {
            throw new System.Exception("target type not found:" + card.MessageType);
        }
        var methodinfo = typeof(PostcardUtil).GetMethod("RehydratePostcardAndSendGeneric");
        var method = methodinfo.MakeGenericMethod(type);
        // The raw json is passed on and deserialized a second time into the typed card. Fields
        // from a supplied card, other than its type name, are not used.
        var any = method.Invoke(null, new object[] { json, ms });
        return (Task<IResult>)any;
    }

    public static Task<IResult> RehydratePostcardAndSendGeneric<T>(string json, IMediator ms) where T : IMessage
    {
        var card = RehydratePostcardGeneric<T>(json);
        return ms.SendAsync(card);
    }

    public static Postcard<T> RehydratePostcardGeneric<T>(string json) where T : IMessage
    {
        return JsonSerializer.Deserialize<Postcard<T>>(json, options);
    }
}
