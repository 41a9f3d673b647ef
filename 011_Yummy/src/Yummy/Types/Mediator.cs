/*
 * Dispatches messages in process to handlers registered per message type, in three kinds: consumer
 * objects with ConsumeAsync, async delegates and synchronous actions. A send wraps a bare message
 * in an envelope stamped with this mediator's org, user and station. It then gathers every handler
 * whose registered type is the message's static type or a type it derives from or implements. All
 * handlers start together and are awaited as a group. Any handler failure is logged and returned
 * as a failed ResultMessage; otherwise the shared success result comes back.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Yummy.Logging;

namespace Yummy.Types
{
    public class Mediator : IMessageStream
    {
        // state for this
        readonly string orgCode;
        readonly string username;
        readonly string stationName;
        /// <summary>
        /// May be null; the log helpers at the bottom then do nothing.
        /// </summary>
        readonly ILoggerFacade logger;

        // factory that returns invocations
        ConcurrentDictionary<Type, List<object>> asyncConsumers = new ConcurrentDictionary<Type, List<object>>();
        ConcurrentDictionary<Type, List<object>> asyncLambdaConsumers = new ConcurrentDictionary<Type, List<object>>();
        ConcurrentDictionary<Type, List<object>> syncActions = new ConcurrentDictionary<Type, List<object>>();


        public Mediator(string orgCode, string username, string stationName, ILoggerFacade? logger = null)
        {
            this.orgCode = orgCode;
            this.username = username;
            this.stationName = stationName;
            this.logger = logger;
            this.asyncConsumers = new ConcurrentDictionary<Type, List<object>>();
            this.asyncLambdaConsumers = new ConcurrentDictionary<Type, List<object>>();
            this.syncActions = new ConcurrentDictionary<Type, List<object>>();
        }

        /// <summary>
        /// The envelope's org, user and station come from this mediator, not from the caller.
        /// </summary>
        public Task<ResultMessage> SendAsync<T>(T command) where T : IMessage
        {
            var env = command.Envelop(orgCode, username, stationName);
            return SendAsync((IEnvelope<T>)env);
        }

        public async Task<ResultMessage> SendAsync<T>(IEnvelope<T> command) where T : IMessage
        {
            // Handlers are called through dynamic, so their ConsumeAsync or Invoke must return a
            // Task or the Cast fails. ToArray starts every handler here, before the try. Each sync
            // action runs on the thread pool, so a slow action does not hold up the others.
            var consumers = GetAsyncMessageConsumers(command).Select(a => ((dynamic)a).ConsumeAsync(command)).Cast<Task>().ToArray();
            var lambdaConsumers = GetAsyncLambdaConsumers(command).Select(a => ((dynamic)a).Invoke(command)).Cast<Task>().ToArray();
            var actionTasks = GetSyncActions(command).Select(a => Task.Run(() => { ((dynamic)a).Invoke(command); })).Cast<Task>().ToArray();

            try
            {
                // WhenAll waits for every task even after one faults, then rethrows the first
                // failure.
                await Task.WhenAll(consumers.Concat(lambdaConsumers).Concat(actionTasks));
            }
            catch (Exception ex)
            {
                var crashed = string.Join(";", consumers.Where(c => c.Exception != null)
                    .Select(a => a.GetType().Name));
                loginfo($"Crashed tasks: {crashed}");
                logerror(ex);
                // Example: an exception "bad state" wrapping one with "disk full" yields "bad
                // state; [INNER] disk full".
                var message = ex.InnerException == null ? ex.Message : ex.Message + "; [INNER] " + ex.InnerException?.Message;
                return new ResultMessage(false, message);
            }
            return ResultMessage.EmptySuccess;
        }

        public void Subscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
        {

            var types = typeof(T);
            var conslist = new List<object> { consumer };

            // AddOrUpdate creates the list on the first subscription for T and appends to it
            // afterwards. Subscribing the same consumer twice makes it run twice per message.
            var update = new Func<Type, List<object> /*old val*/, List<object>>((type, o) => { o.Add(consumer); return o; });
            asyncConsumers.AddOrUpdate(types, conslist, update);
        }

        public void Subscribe<T>(Func<IEnvelope<T>, Task> consumer) where T : IMessage
        {
            var types = typeof(T);
            var conslist = new List<object> { consumer };
            var update = new Func<Type, List<object> /*old val*/, List<object>>((type, o) => { o.Add(consumer); return o; });
            asyncLambdaConsumers.AddOrUpdate(types, conslist, update);
        }

        public void Subscribe<T>(Action<IEnvelope<T>> consumer) where T : IMessage
        {
            var types = typeof(T);
            var conslist = new List<object> { consumer };
            var update = new Func<Type, List<object> /*old val*/, List<object>>((type, o) => { o.Add(consumer); return o; });
            syncActions.AddOrUpdate(types, conslist, update);
        }

        /// <summary>
        /// Removes one registration from the consumer-object registry only; delegates and actions
        /// subscribed through the other overloads stay registered.
        /// </summary>
        public void Unsubscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
        {
            var type = typeof(T);
            var conslist = new List<object>();
            conslist.Add(consumer);
            if (asyncConsumers.ContainsKey(type))
            {
                var list = asyncConsumers[type];
                if (list.Contains(consumer))
                    list.Remove(consumer);
            }
        }

        IEnumerable<object> GetAsyncMessageConsumers<T>(IEnvelope<T> env) where T : IMessage
        {
            var t = typeof(T);
            // Matching uses T as known at compile time. Handlers for IMessage and for OrderPlaced
            // both receive an IEnvelope<OrderPlaced>, but one sent as IEnvelope<IMessage> reaches
            // only the IMessage handlers.
            var sel1 = asyncConsumers.Keys.Where(key => (key.GetTypeInfo()).IsAssignableFrom(t.GetTypeInfo())).Select(key => asyncConsumers[key]); // will get dupe listeners for base and derived
            return sel1.SelectMany(a => a);
        }
        IEnumerable<object> GetAsyncLambdaConsumers<T>(IEnvelope<T> env) where T : IMessage
        {
            var t = typeof(T);
            var sel1 = asyncLambdaConsumers.Keys.Where(key => (key.GetTypeInfo()).IsAssignableFrom(t.GetTypeInfo())).Select(key => asyncLambdaConsumers[key]); // will get dupe listeners for base and derived
            return sel1.SelectMany(a => a);
        }

        IEnumerable<object> GetSyncActions<T>(IEnvelope<T> env) where T : IMessage
        {
            var t = typeof(T);
            var sel1 = syncActions.Keys.Where(key => (key.GetTypeInfo()).IsAssignableFrom(t.GetTypeInfo())).Select(key => syncActions[key]); // will get dupe listeners for base and derived
            return sel1.SelectMany(a => a);
        }

        void logdebug(string message) => logger?.Debug(message);
        void loginfo(string message) => logger?.Info(message);
        void logerror(Exception ex) => logger?.LogError(ex);
    }
}
