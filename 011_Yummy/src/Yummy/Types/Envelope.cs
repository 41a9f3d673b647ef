/*
 * Wraps a message with the organisation, user, station, optional aggregate id and time it was
 * sent. It also resolves stored message type names back to CLR types, so command and event records
 * can be turned into typed envelopes again. EnvelopeUtil scans assemblies for IMessage
 * implementations and caches the result; a lookup that misses clears the cache and rescans once
 * before throwing. Each non-generic entry point finds the type by name, then calls its generic
 * twin through MakeGenericMethod and Invoke. The generic twin converts the record with ToEnvelope
 * and either sends it to an IMessageStream or re-encodes it in another SerializationMethod.
 */
using System;

namespace Yummy.Types
{
    public class Envelope<T> : IEnvelope<T> where T : IMessage
    {
        protected readonly T tbody;
        protected readonly string bodyType;
        protected readonly string orgCode;
        protected readonly string username;
        protected readonly string stationName;
        protected readonly Guid? aggregateId;
        /// <summary>
        /// Not readonly because SetEventTime can replace it after construction; every other piece
        /// of metadata is fixed once built.
        /// </summary>
        protected DateTimeOffset time;

        public Envelope(T tbody, string bodyType, string orgCode, string username, string stationName, Guid? aggregateId, DateTimeOffset time)
        {
            this.tbody = tbody;
            this.bodyType = bodyType;
            this.orgCode = orgCode;
            this.username = username;
            this.stationName = stationName;
            this.aggregateId = aggregateId;
            this.time = time;
        }

        /// <summary>
        /// Stamps the local clock, offset included, at the moment of the call, and names the body
        /// by its runtime type. A body of class OrderPlaced passed with T = IYummyEvent still gets
        /// BodyType "OrderPlaced".
        /// </summary>
        public static Envelope<T> Create(T body, string orgCode, string username, string stationName, Guid? aggregateId = null)
        {
            return new Envelope<T>(body, CreateDefaultBodyTypeFor(body.GetType()), orgCode, username, stationName, aggregateId, DateTimeOffset.Now);
        }

        /// <summary>
        /// Copies all metadata from old, time included, so a message derived from another keeps its
        /// source's org, user, station, aggregate id and timestamp; only the body and BodyType are
        /// new.
        /// </summary>
        public static Envelope<T> Create(T body, IEnvelope old)
        {
            return new Envelope<T>(body, CreateDefaultBodyTypeFor(body.GetType()), old.OrgCode, old.Username, old.StationName, old.AggregateId, old.Time);
        }

        #region IEnvelope Members

        public IMessage GetMessage() => tbody;

        public void SetEventTime(DateTimeOffset eventTime) => time = eventTime;

        #endregion

        #region IEnvelope<T> Members

        public T TBody => tbody;

        public string BodyType => bodyType;

        public string OrgCode => orgCode;

        public string Username => username;

        public string StationName => stationName;

        public Guid? AggregateId => aggregateId;
        public DateTimeOffset Time => time;

        #endregion

        /// <summary>
        /// Type.Name has no namespace, and generic types keep their arity suffix, e.g. List`1. The
        /// finders below compare against this same short name, ignoring case.
        /// </summary>
        public static string CreateDefaultBodyTypeFor(Type type) => type.Name;
    }

    public class EnvelopeUtil
    {
        /// <summary>
        /// Null means the assembly scan must run again; AddMessageAssembly and a missed lookup both
        /// set it back to null.
        /// </summary>
        static IEnumerable<Type> iMessageTypes;
        static IEnumerable<Type> IMessageTypes
        {
            get
            {
                if (iMessageTypes is null)
                {
                    iMessageTypes = getIMessageTypes();
                }
                return iMessageTypes;
            }
        }
        /// <summary>
        /// Filtered again from the cached array on each access. GetInterfaces includes inherited
        /// interfaces, so indirect implementers count too.
        /// </summary>
        static IEnumerable<Type> IYummyCommandTypes => IMessageTypes.Where(a => a.GetInterfaces().Contains(typeof(IYummyCommand)));
        static IEnumerable<Type> IYummyEventTypes => IMessageTypes.Where(a => a.GetInterfaces().Contains(typeof(IYummyEvent)));

        static IEnumerable<Type> getIMessageTypes()
        {
            var iMessageType = typeof(IMessage);
            // Covers assemblies already loaded whose full name starts with "Yummy", plus those
            // registered through AddMessageAssembly; Distinct drops a registered one that is also
            // loaded. An assembly not yet loaded into the domain is not scanned.
            var assems = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith("Yummy"))
                .Concat(extraAssemblies)
                .Distinct()
                .ToArray();
            // GetTypes throws ReflectionTypeLoadException if any type in a scanned assembly fails
            // to load, which aborts the whole scan.
            var mtypes = assems.SelectMany(s => s.GetTypes())
                .Where(a => a.GetInterfaces().Contains(iMessageType))
                .ToArray();

            return mtypes;
        }

        // any additional assemblies not in this current domain that will be scanned
        private readonly static List<System.Reflection.Assembly> extraAssemblies = new List<System.Reflection.Assembly>();

        static Yummy.Serialisation.ProtobufSerializer protobufSerializer = new Yummy.Serialisation.ProtobufSerializer();

        /// <summary>
        /// A duplicate registration is ignored, but the cache is cleared either way, so the next
        /// lookup rescans.
        /// </summary>
        public static void AddMessageAssembly(System.Reflection.Assembly assembly)
        {
            if (!extraAssemblies.Contains(assembly))
            {
                extraAssemblies.Add(assembly);
            }
            iMessageTypes = null; // reset the types that are loaded
        }

        #region TYPE FINDING

        /// <summary>
        /// tries to find the Event type that represents the given string "eventType". Is used by serialiser.
        /// </summary>
        /// <param name="eventType"></param>
        /// <exception cref="Exception">when no corresponding class is found</exception>
        /// <returns></returns>
        private static Type FindEventType(string eventType)
        {
            // Case-insensitive match on the short name: "orderplaced" finds OrderPlaced. If two
            // event types share a name in different namespaces, the first in scan order wins.
            var targetEventType = IYummyEventTypes.FirstOrDefault(a => a.Name.ToLower() == eventType.ToLower());
            if (targetEventType == null)
            {
                // not found. Invalidate cache and try again
                iMessageTypes = null;
                // The retry picks up assemblies loaded since the last scan; a name that stays
                // missing costs a full rescan on every call.
                targetEventType = IYummyEventTypes.FirstOrDefault(a => a.Name.ToLower() == eventType.ToLower());
            }
            if (targetEventType == null)
            {
                throw new Exception($"target type not found:" + eventType);
            }
            return targetEventType;
        }

        /// <summary>
        /// tries to find the Command type that represents the given string "commandType". Is used by serialiser.
        /// </summary>
        /// <param name="commandType"></param>
        /// <exception cref="Exception">when no corresponding class is found</exception>
        /// <returns></returns>
        private static Type FindCommandType(string commandType)
        {
            var targetCommandType = IYummyCommandTypes.FirstOrDefault(a => a.Name.ToLower() == commandType.ToLower());
            if (targetCommandType == null)
            {
                // not found. Invalidate cache and try again
                iMessageTypes = null;
                targetCommandType = IYummyCommandTypes.FirstOrDefault(a => a.Name.ToLower() == commandType.ToLower());
            }
            if (targetCommandType == null)
            {
                throw new Exception($"target type not found:" + commandType);
            }
            return targetCommandType;
        }

        #endregion TYPE FINDING

        #region COMMAND ENVELOPE UTILS

        public static Type GetCommandType(string commandType) => FindCommandType(commandType);

        /// <summary>
        /// Looked up by name from RehydrateCommandEnvelopeAndSend, so renaming it breaks that
        /// lookup at run time. Decode and send failures come back as a failed result carrying the
        /// serialisation method and the raw data.
        /// </summary>
        public static async Task<ResultMessage> RehydrateCommandEnvelopeAndSendGeneric<T>(Yummy.Central.CommandRecord record, IMessageStream ms) where T : IYummyCommand
        {
            try
            {
                IEnvelope<T> env = record.ToEnvelope<T>();
                var msg = await ms.SendAsync<T>(env);
                return msg;
            }
            catch (Exception e)
            {
                return ResultMessage.Fail($"Serialisation error.\r\n{e.Message}\r\nmethod:{(record.SerializationMethod)}\r\ncommand.Data:\r\n{record.Data}");
            }
        }

        public static Task<ResultMessage> RehydrateCommandEnvelopeAndSend(Yummy.Central.CommandRecord record, IMessageStream ms)
        {
            try
            {
                // An unknown name or a reflection failure is caught below. Because the generic
                // method is async, its own errors arrive inside the returned task rather than
                // through Invoke.
                Type type = FindCommandType(record.CommandType);
                var generic = typeof(EnvelopeUtil).GetMethod("RehydrateCommandEnvelopeAndSendGeneric").MakeGenericMethod(type);
                return (Task<ResultMessage>)generic.Invoke(null, new object[] { record, ms });
            }
            catch (Exception e)
            {
                return Task.FromResult(ResultMessage.Fail(e.Message));
            }
        }

        /// <summary>
        /// Unlike the send path, nothing is caught here. Lookup errors propagate directly, and
        /// decode errors arrive wrapped in TargetInvocationException by Invoke.
        /// </summary>
        public static Yummy.Central.CommandRecord ReEncode(Yummy.Central.CommandRecord record, Yummy.Serialisation.SerializationMethod targetMethod)
        {
            var type = FindCommandType(record.CommandType);
            var generic = typeof(EnvelopeUtil).GetMethod("ReEncodeCommandGeneric").MakeGenericMethod(type);
            return (Yummy.Central.CommandRecord)generic.Invoke(null, new object[] { record, targetMethod });
        }
        public static Yummy.Central.CommandRecord ReEncodeCommandGeneric<T>(Yummy.Central.CommandRecord record, Yummy.Serialisation.SerializationMethod targetMethod) where T : IYummyCommand
        {
            var envelope = record.ToEnvelope<T>();
            return Yummy.Central.CommandRecord.FromEnvelope(envelope, targetMethod);
        }
        #endregion COMMAND ENVELOPE UTILS

        #region DOMAINEVENT ENVELOPE UTILS

        /*
         * Serialiser used by the Client to populate DomainEvents into their corresponding Envelopes,
         * sent out over on-of-the-many eve & event streams. EventRecord
         */

        /// <summary>
        /// DOMAIN EVENTS send and receive Event's Envelopes, which requires specific typing.
        /// This method allows dynamic specific typing for sending & receiving (e.g. for testing) of these domain events.
        /// </summary>

        public static Task<ResultMessage> RehydrateDomainEventEnvelopeAndSend(Yummy.Central.EventRecord record, IMessageStream ms)
        {
            // An unknown event name throws from here to the caller, rather than becoming a failed
            // result as on the command path.
            var type = FindEventType(record.EventType);
            return (Task<ResultMessage>)typeof(EnvelopeUtil)
                .GetMethod("RehydrateDomainEventEnvelopeAndSendGeneric")
                .MakeGenericMethod(type)
                .Invoke(null, new object[] { record, ms });
        }

        /// <summary>
        /// Decode errors are thrown synchronously from this call, before any task exists; only send
        /// failures travel in the returned task.
        /// </summary>
        public static Task<ResultMessage> RehydrateDomainEventEnvelopeAndSendGeneric<T>(Yummy.Central.EventRecord record, IMessageStream ms) where T : IYummyEvent
        {
            var env = RehydrateDomainEventEnvelopeGeneric<T>(record);
            return ms.SendAsync(env);
        }

        public static IEnvelope<T> RehydrateDomainEventEnvelopeGeneric<T>(Yummy.Central.EventRecord record) where T : IYummyEvent
        {
            return record.ToEnvelope<T>();
        }
        /// <summary>
        /// For callers that hold only the stored type name. The returned object is an envelope of
        /// the resolved event type, usable through the non-generic IEnvelope.
        /// </summary>
        public static IEnvelope RehydrateDomainEventEnvelope(Yummy.Central.EventRecord record)
        {
            var type = FindEventType(record.EventType);
            return (IEnvelope)typeof(EnvelopeUtil)
                .GetMethod("RehydrateDomainEventEnvelopeGeneric")
                .MakeGenericMethod(type)
                .Invoke(null, new object[] { record });
        }


        /// <summary>
        /// Same re-encoding as the command overload, but the name is resolved among event types and
        /// the call goes to ReEncodeGeneric.
        /// </summary>
        public static Yummy.Central.EventRecord ReEncode(Yummy.Central.EventRecord record, Yummy.Serialisation.SerializationMethod targetMethod)
        {
            var type = FindEventType(record.EventType);
            var generic = typeof(EnvelopeUtil).GetMethod("ReEncodeGeneric").MakeGenericMethod(type);
            return (Central.EventRecord)generic.Invoke(null, new object[] { record, targetMethod });
        }
        public static Yummy.Central.EventRecord ReEncodeGeneric<T>(Yummy.Central.EventRecord record, Yummy.Serialisation.SerializationMethod targetMethod) where T : IYummyEvent
        {
            var envelope = record.ToEnvelope<T>();
            return Yummy.Central.EventRecord.FromEnvelope(envelope, targetMethod);
        }
        #endregion DOMAINEVENT ENVELOPE UTILS
    }
}
