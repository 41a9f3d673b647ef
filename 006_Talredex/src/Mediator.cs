namespace Talredex
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Talredex.Logging;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Class Mediator.
    /// </summary>
    /// <seealso cref="IMediator" />
    public class Mediator : IMediator
    {
        private readonly ILogger? logger;

        /// <summary>
        /// The asynchronous consumers
        /// </summary>
        private ConcurrentDictionary<Type, List<dynamic>> asyncConsumers = new ConcurrentDictionary<Type, List<dynamic>>();

        /// <summary>
        /// The asynchronous lambda consumers
        /// </summary>
        private ConcurrentDictionary<Type, List<dynamic>> asyncLambdaConsumers = new ConcurrentDictionary<Type, List<dynamic>>();

        /// <summary>
        /// The synchronous actions
        /// </summary>
        private ConcurrentDictionary<Type, List<dynamic>> syncActions = new ConcurrentDictionary<Type, List<dynamic>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Mediator"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public Mediator(ILogger<Mediator> logger)
        {
            this.logger = logger;
            // -- Async consumers: identified by type:
            this.asyncConsumers = new ConcurrentDictionary<Type, List<dynamic>>();

            // -- Async lambda consumers: identified by type:
            this.asyncLambdaConsumers = new ConcurrentDictionary<Type, List<dynamic>>();

            // -- Sync actions: identified by type:
            this.syncActions = new ConcurrentDictionary<Type, List<dynamic>>();
        }

        /// <summary>
        /// Sends the asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="command">The command.</param>
        /// <returns>IResult.</returns>
        public async Task<IResult> SendAsync<T>(IPostcard<T> command)
           where T : IMessage
        {
            // Matches every key assignable from T, so a consumer subscribed for a base type or
            // interface also gets this message. For example, one subscribed for IMessage receives
            // every send.
            var typedConsumers = this.GetAsyncMessageConsumers(command);

            // -- Check consumers that execute async message handler:
            var consumers = typedConsumers
                .Select(a => ((dynamic)a).ConsumeAsync(command))
                .Cast<Task>()
                .ToArray();

            // -- Check consumers that execute async lambdas:
            var lambdaConsumers = this.GetAsyncLambdaConsumers(command);
            // ToArray calls every lambda here, before the await, so all handlers start together
            // rather than one after another.
            var lambdaConsumerTasks = lambdaConsumers
                .Select(a => ((dynamic)a)(command))
                .Cast<Task>()
                .ToArray();

            // -- Check consumers that execute synchronous actions:
            var actions = this.GetSyncActions(command);
            // Each synchronous action runs on the thread pool, so it runs alongside the async
            // consumers and does not block this method.
            var actionsTasks = actions
                .Select(a => Task.Run(() =>
                {
                    ((dynamic)a)(command);
                }))
                .Cast<Task>()
                .ToArray();

            var allTasks = typedConsumers.Concat(lambdaConsumers).Concat(actions).ToList();
            var allNames = string.Join("\r\n", allTasks.Select(a => ((dynamic)a).GetType().Name));
            try
            {
                // Waits for every handler even if one fails. If any fails, the await rethrows one
                // of the exceptions and the catch below handles it.
                await Task.WhenAll(consumers.Concat(lambdaConsumerTasks).Concat(actionsTasks));
                // Only the first typed consumer supplies the returned result. Results from lambda
                // consumers and the other typed consumers are awaited but discarded.
                if (consumers.FirstOrDefault() is Task<IResult> firstTask)
                {
                    return await firstTask;
                }
            }
            catch (System.Exception ex)
            {
                // Only typed consumer tasks are checked here; failed lambdas or actions show up
                // only through the logged exception.
                var failedtasks = consumers.Where(c => c.Exception != null).Select(a => a.GetType().Name);
                this.loginfo("Crashed tasks: " + string.Join(";", failedtasks));
                this.logerror(ex);
                // Appends the inner exception's message, so a failure wrapped once by a handler
                // still shows its cause.
                return Result.Fail(ex.InnerException == null ? ex.Message : ex.Message + "; [INNER] " + ex.InnerException.Message);
            }

            // Reached when no typed consumer is registered for the type, including when nothing is
            // subscribed at all.
            return Result.Succeed("ok");
        }

        /// <summary>
        /// Subscribes the specified consumer.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="consumer">The consumer.</param>
        public void Subscribe<T>(IAsyncConsumer<T> consumer)
            where T : IMessage
        {
            var type = typeof(T);
            var typeConsumers = new List<dynamic> { consumer as dynamic };
            // Runs when the type already has a list. It returns a copy of the existing list with the
            // consumer appended, so subscribing the same consumer twice makes it run twice per send.
            Func<Type, List<dynamic>, List<dynamic>> func = (Type type, List<dynamic> o) =>
            {
                return new List<dynamic>(o) { consumer as dynamic };
            };
            // Stores a new single-item list when the type has no entry yet; otherwise the function
            // above replaces it with an extended copy.
            this.asyncConsumers.AddOrUpdate(type, typeConsumers, func);
        }

        /// <summary>
        /// Subscribes the specified asynchronous consumer lambda.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="consumer">The consumer.</param>
        public void Subscribe<T>(Func<IPostcard<T>, Task<IResult>> consumer)
            where T : IMessage
        {
            var type = typeof(T);
            var typeConsumers = new List<dynamic> { consumer as dynamic };
            Func<Type, List<dynamic>, List<dynamic>> func = (Type type, List<dynamic> o) =>
            {
                return new List<dynamic>(o) { consumer as dynamic };
            };
            this.asyncLambdaConsumers.AddOrUpdate(type, typeConsumers, func);
        }

        /// <summary>
        /// Subscribes the specified synchronous action.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="consumer">The consumer.</param>
        public void Subscribe<T>(Action<IPostcard<T>> consumer)
            where T : IMessage
        {
            var type = typeof(T);
            var typeConsumers = new List<dynamic> { consumer as dynamic };
            Func<Type, List<dynamic>, List<dynamic>> func = (Type type, List<dynamic> o) =>
            {
                return new List<dynamic>(o) { consumer as dynamic };
            };
            this.syncActions.AddOrUpdate(type, typeConsumers, func);
        }

        /// <summary>
        /// Unsubscribes the specified consumer.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="consumer">The consumer.</param>
        public void Unsubscribe<T>(IAsyncConsumer<T> consumer)
            where T : IMessage
        {
            var type = typeof(T);
            var cons = new List<dynamic> { consumer as dynamic };
            if (this.asyncConsumers.ContainsKey(type))
            {
                var consumers = this.asyncConsumers[type];
                // Remove takes out one occurrence only. The key stays in the map even when its
                // list becomes empty. Only typed consumers can be unsubscribed.
                if (consumers.Contains(consumer))
                {
                    this.asyncConsumers.AddOrUpdate(type, new List<dynamic>(), (Type t, List<dynamic> o) =>
                    {
                        var remaining = new List<dynamic>(o);
                        remaining.Remove(consumer);
                        return remaining;
                    });
                }
            }
        }

        /// <summary>
        /// Retrieves async message consumers based on the type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="env">The Postcard payload.</param>
        /// <returns>IEnumerable&lt;dynamic&gt;.</returns>
        private IEnumerable<dynamic> GetAsyncMessageConsumers<T>(IPostcard<T> env)
            where T : IMessage
        {
            // The query is lazy: the dictionaries are read when the caller enumerates it, not when
            // this method returns.
            var sendType = typeof(T);
            var typeConsumers =
                    from key in this.asyncConsumers.Keys
                    where key.GetTypeInfo().IsAssignableFrom(sendType.GetTypeInfo())
                    select key into a
                    select this.asyncConsumers[a] into o
                    from a in o
                    select a;
            return typeConsumers;
        }

        /// <summary>
        /// Retrieves async lambda consumers based on the type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="env">The Postcard payload.</param>
        /// <returns>IEnumerable&lt;dynamic&gt;.</returns>
        private IEnumerable<dynamic> GetAsyncLambdaConsumers<T>(IPostcard<T> env)
            where T : IMessage
        {
            var sendType = typeof(T);
            var typeConsumers =
                    from key in this.asyncLambdaConsumers.Keys
                    where key.GetTypeInfo().IsAssignableFrom(sendType.GetTypeInfo())
                    select key into a
                    select this.asyncLambdaConsumers[a] into o
                    from a in o
                    select a;
            return typeConsumers;
        }

        /// <summary>
        /// Retrieves synchronous actions based on the type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="env">The Postcard payload.</param>
        /// <returns>IEnumerable&lt;dynamic&gt;.</returns>
        private IEnumerable<dynamic> GetSyncActions<T>(IPostcard<T> env)
            where T : IMessage
        {
            var sendType = typeof(T);
            var typeConsumers =
                    from key in this.syncActions.Keys
                    where key.GetTypeInfo().IsAssignableFrom(sendType.GetTypeInfo())
                    select key into a
                    select this.syncActions[a] into o
                    from a in o
                    select a;
            return typeConsumers;
        }

        private void logdebug(string message)
        {
            if (logger != null)
                logger.Debug(message);
        }

        private void loginfo(string message)
        {
            if (logger != null)
                logger.Info(message);
        }

        private void logerror(Exception ex)
        {
            if (logger != null)
                logger.Error(ex);
        }
    }
}
