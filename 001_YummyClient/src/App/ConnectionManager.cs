/*
 * Decides which set of service endpoints the client uses for one organisation. It prefers the live
 * set fetched from the central API, then the set cached in local config, then the built-in set for
 * the current run mode. EnsureValidConnections fetches the current set, compares it with the cache
 * and saves it locally. If anything differs, it runs each registered update function in order and
 * signals ApiChanged whatever their outcome. The central client and its default token provider are
 * built from the built-in connections, so the check does not depend on cached endpoints.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Yummy.Client.Central;
using Yummy.Central;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;

namespace Yummy.Client.App
{
    public class ConnectionManager
    {
        /// <summary>
        /// Built on the ApiToken address of the cached set when one can be read, otherwise of the
        /// built-in set, and exposed through TokenService.
        /// </summary>
        private readonly UserTokenService tokenService;
        /// <summary>
        /// Built on the built-in ApiToken address, and used as the connection token provider when
        /// none is supplied.
        /// </summary>
        private readonly UserTokenService hardTokenService;
        private readonly IYummyApiTokenProvider connectionTokenProvider;
        Yummy.Central.Connections hardConnections;
        Yummy.Central.Connections savedConnections;
        /// <summary>
        /// Assigned only by a fetch from the central API, and while null, Connections falls back to
        /// the saved and then the built-in set.
        /// </summary>
        Yummy.Central.Connections? liveConnections = null;
        YummyWebApiClient connectApi;

        Yummy.Logging.ILoggerFacade logger;
        readonly string orgCode;
        readonly Yummy.App.IAppConfig localConfig;
        readonly IMessageStream messageStream;
        public DateTime? LastCheck { get; private set; }

        /// <summary>
        /// Callbacks that MakeTheSwitch runs in order. SetUpdateMethods replaces the whole list,
        /// and AddUpdateMethod appends to it.
        /// </summary>
        List<Func<Connections, Task<ResultMessage>>>? updateFunctions = new List<Func<Connections, Task<ResultMessage>>>();

        /// <summary>
        /// Suffix of the local config key: the full key is the org code followed by this text, so
        /// each organisation caches its own set.
        /// </summary>
        public const string CachedConnectionsKey = "CachedConnectionsKey";

        public ConnectionManager(string orgCode, Yummy.App.IAppConfig localConfig, Yummy.Logging.ILoggerFacade logger, Yummy.Types.IMessageStream messageStream)
            : this(orgCode, localConfig, logger, messageStream, null)
        {
        }

        /// <summary>
        /// Emits true after each switch attempt, and outside code sees it read-only through
        /// ApiChanged.
        /// </summary>
        Subject<bool> apiChangedSubject = new Subject<bool>();

        public ConnectionManager(string orgCode, Yummy.App.IAppConfig localConfig, Yummy.Logging.ILoggerFacade logger, Yummy.Types.IMessageStream messageStream, IYummyApiTokenProvider connectionTokenProvider)
        {
            this.orgCode = orgCode ?? throw new ArgumentNullException();
            tokenService = new UserTokenService(localConfig, new Uri(GetSavedOrHardConnections(localConfig, orgCode, logger).ApiToken), logger);
            this.localConfig = localConfig ?? throw new ArgumentNullException();
            this.logger = logger ?? throw new ArgumentNullException();
            this.messageStream = messageStream ?? throw new ArgumentNullException();
            LastCheck = null;
            hardConnections = GetHardConnections(orgCode);
            hardTokenService = new UserTokenService(localConfig, new Uri(hardConnections.ApiToken), logger);
            // A supplied provider wins, and null, as the short constructor passes, falls back to
            // the built-in token service.
            this.connectionTokenProvider = connectionTokenProvider ?? hardTokenService;
            connectApi = new YummyWebApiClient(new Uri(hardConnections.ApiCentral), logger, messageStream, this.connectionTokenProvider);
            updateFunctions = new List<Func<Connections, Task<ResultMessage>>>();
            // Null when nothing is cached or the cache can't be read, so Connections then skips
            // it.
            savedConnections = LoadConnectionsOffline(localConfig, orgCode, logger);
        }

        public Connections Connections
        {
            get
            {
                return liveConnections ?? savedConnections ?? hardConnections;
            }
        }

        public UserTokenService TokenService { get { return tokenService; } }
        public IObservable<bool> ApiChanged { get { return apiChangedSubject.AsObservable(); } }

        /// <summary>
        /// When the check fails or nothing changed, its result is returned as is, and success with
        /// true means the cache still matches. After a change the result is success with true only
        /// if every update function succeeded; otherwise it is a failure carrying the first failing
        /// message.
        /// </summary>
        public async Task<ResultMessage<bool>> EnsureValidConnections()
        {
            var check = await AreWeLive();
            if (check.Success && check.Result == false)
            {
                var result = await MakeTheSwitch();
                apiChangedSubject.OnNext(true);
                return result.Success ? ResultMessage.Succeed(true, "") : ResultMessage<bool>.Fail(result.Message);
            }
            return check;
        }

        private async Task<ResultMessage<bool>> AreWeLive()
        {
            // Reloads the cache so the comparison is against what is stored now, and a missing or
            // unreadable cache is compared against the built-in set.
            savedConnections = LoadConnectionsOffline(localConfig, orgCode, logger) ?? hardConnections;
            var cw = new ConnectionsWebQuery(connectApi);
            LastCheck = DateTime.Now;
            try
            {
                liveConnections = await cw.GetConnectionsAsync(orgCode);
                // The fetched set goes through the same hardening step for this org and run mode
                // as the cached set does on load, so both sides are compared alike.
                Yummy.Central.Connections.HardenConnections(orgCode, liveConnections, Talredex.RunModeApi.RunMode);
                logger.Debug("got live connections from {0}", hardConnections.ApiRoot);
                var moved = savedConnections.ApiRoot != liveConnections.ApiRoot;
                var changed = anythingChanged(savedConnections, liveConnections);
                if (moved)
                    logger.Info("we're moving from api: {0} to {1}", savedConnections.ApiRoot, liveConnections.ApiRoot);
                else
                    logger.Debug("we're staying at api: {0}", liveConnections.ApiRoot);

                savedConnections = liveConnections;

                // The fresh set overwrites the cache even when unchanged. The result is true when
                // nothing changed and false when something did.
                await SaveConnectionsOffline(savedConnections, localConfig, orgCode);
                return ResultMessage.Succeed(!changed, "");
            }
            catch (Exception x)
            {
                logger.Info("fuck the http");
                // Any fetch, hardening or save error becomes a failure, and liveConnections keeps
                // whatever it held when the error came up.
                return ResultMessage<bool>.Fail("request connections failed: " + x.Message);
            }
        }

        /// <summary>
        /// Checks both directions, so a key present in only one set counts as a change, as does any
        /// differing value; for example, {A:1} against {A:1, B:2} is caught only by the second
        /// loop.
        /// </summary>
        static bool anythingChanged(Connections conn1, Connections conn2)
        {
            var d1 = conn1.ToDic();
            var d2 = conn2.ToDic();

            foreach (var kvp in d1)
            {
                if (!d2.ContainsKey(kvp.Key))
                    return true;
                if (d2[kvp.Key] != kvp.Value)
                    return true;
            }
            foreach (var kvp in d2)
            {
                if (!d1.ContainsKey(kvp.Key))
                    return true;
                if (d1[kvp.Key] != kvp.Value)
                    return true;
            }
            return false; //everything's the same
        }

        /// <summary>
        /// Runs the update functions one at a time in registration order and returns the first
        /// failure. Functions after a failure are not run, and earlier ones are not undone.
        /// </summary>
        private async Task<ResultMessage> MakeTheSwitch()
        {
            if (liveConnections == null)
                throw new InvalidOperationException("you can't switch when your target is not set");

            foreach (var func in updateFunctions)
            {
                var r = await func(liveConnections);
                if (!r.Success)
                    return r;
            }
            return ResultMessage.EmptySuccess;
        }

        public void SetUpdateMethods(IEnumerable<Func<Connections, Task<ResultMessage>>> funcs)
        {
            updateFunctions = new List<Func<Connections, Task<ResultMessage>>>(funcs);
        }

        public void AddUpdateMethod(Func<Connections, Task<ResultMessage>> func)
        {
            if (updateFunctions == null)
                updateFunctions = new List<Func<Connections, Task<ResultMessage>>>();
            updateFunctions.Add(func);
        }



        /// <summary>
        /// Returns the cached set for the org when it can be read, otherwise the built-in set for
        /// the current run mode.
        /// </summary>
        public static Connections GetSavedOrHardConnections(Yummy.App.IAppConfig localConfig, string orgCode, Yummy.Logging.ILoggerFacade logger)
        {
            return LoadConnectionsOffline(localConfig, orgCode, logger) ?? GetHardConnections(orgCode);
        }

        public static Connections GetStartupCentralConnections()
        {
            return GetRunModeConnections("central");
        }
        public static Connections GetHardConnections(string orgCode)
        {
            return GetRunModeConnections(orgCode);
        }

        /// <summary>
        /// Picks the built-in set by the run mode string. "Production" and any unlisted mode share
        /// the default set.
        /// </summary>
        private static Connections GetRunModeConnections(string orgCode)
        {
            switch (Talredex.RunModeApi.RunMode)
            {
                case "DeadlyProduction":
                    return Yummy.Central.Connections.GetDeadly(orgCode);
                case "Testing":
                    return Yummy.Central.Connections.GetTesting(orgCode);
                case "Staging":
                    return Yummy.Central.Connections.GetStaging(orgCode);
                case "ProductionTransition":
                    return Yummy.Central.Connections.GetTransition(orgCode);
                case "Production":
                default:
                    return Yummy.Central.Connections.GetDefault(orgCode);
            }
        }

        /// <summary>
        /// Returns null for a missing or empty entry, and also for any deserialisation or hardening
        /// error, which it logs.
        /// </summary>
        public static Yummy.Central.Connections? LoadConnectionsOffline(Yummy.App.IAppConfig localConfig, string orgCode, Yummy.Logging.ILoggerFacade logger)
        {
            var key = orgCode + CachedConnectionsKey;
            var savedState = localConfig.Get(key);
            if (string.IsNullOrEmpty(savedState))
                return null;

            //deserialisze
            Yummy.Serialisation.IYummySerializer serializer = new Yummy.Serialisation.ProtobufSerializer();
            try
            {
                var dic = serializer.Deserialize<Dictionary<string, string>>(savedState);
                var conn = new Yummy.Central.Connections(dic);
                Yummy.Central.Connections.HardenConnections(orgCode, conn, Talredex.RunModeApi.RunMode);
                return conn;
            }
            catch (Exception)
            {
                logger.LogError("error deserializing local connections");
                return null;
            }
        }

        /// <summary>
        /// Writes the set as a Protobuf string under the same org-specific key that
        /// LoadConnectionsOffline reads, then returns the config's save task so callers can await
        /// persistence.
        /// </summary>
        public static Task SaveConnectionsOffline(Connections connections, Yummy.App.IAppConfig localConfig, string orgCode)
        {
            var key = orgCode + CachedConnectionsKey;

            //serialise
            var connectioniDic = connections.ToDic();
            var savedState = ((Yummy.Serialisation.IYummySerializer)new Yummy.Serialisation.ProtobufSerializer()).SerializeToString(connectioniDic);

            localConfig.Set(key, savedState);

            return localConfig.Save();
        }
    }
}
