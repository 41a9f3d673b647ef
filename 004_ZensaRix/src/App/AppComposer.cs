/*
 * Builds the application's startup objects in a fixed order. The constructor derives the user,
 * machine, version and folder paths from the environment and the executing assembly.
 * CreateAppDependencies must run next, because every later step uses the logger and local user
 * config it creates. CreateCentralDependencies then resolves the login services and builds the
 * login view model. SetTalredexSession must be called before ComposeFarmUI, which replaces any
 * open farm, builds the farm connection, checks the organisation and user, and composes the main
 * view model. DisposeFarmUI tears that farm down again.
 */
using Talredex;
using Talredex.Client.Login;
using Talredex.Worker;
using Talredex.Workplace;
using Prism.Events;
using Punfai.Report.Ibex;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Central;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Logging;
using Yummy.Types;
using ZensaRix.Blazor;
using ZensaRix.Logging;
using ZensaRix.Shell;
using Microsoft.Extensions.DependencyInjection;


namespace ZensaRix.App
{
    public class AppComposer
    {

        /// <summary>
        /// Null until CreateAppDependencies runs; DisposeFarmUI tolerates that with a
        /// null-conditional call.
        /// </summary>
        private ILoggerFacade logger;
        private IAppConfig localUserConfig;
        private string localAppFolder;
        /// <summary>
        /// Filled by CreateCentralDependencies from the stored palletmaster flag and handed to
        /// FarmAppService when a farm is composed.
        /// </summary>
        private string[] pcPermissions;
        private SemVersion currentVersion;
        private string windowsuser;
        private string stationName;
        private string userAppDataFolder;

        // read from assembly
        private string productVersion;
        private string manufacturer;
        private string appName;
        private string hardwarePlatform;

        // constructed
        private string logfilepath;

        // stream for central api client
        private IMessageStream loginMessageStream;

        // query for organisations
        private IOrganisationQuery orgQuery;

        // talredex user access
        private TalredexReadySession? talredexSession;
        /// <summary>
        /// Resolved during CreateCentralDependencies and kept so ComposeFarmUI can pass them to the
        /// farm service.
        /// </summary>
        private IWorkerQuery workerQuery;
        private IWorkplaceQueryFactory workplaceQueryFactory;


        private LoginViewModel loginVM;
        /// <summary>
        /// Rebuilt for each farm opened by ComposeFarmUI; null before the first farm is composed.
        /// </summary>
        private ConnectionManager conman;
        private FmsBlazorHostState blazorHostState;
        /// <summary>
        /// Non-null only while a farm UI is open; ComposeFarmUI and DisposeFarmUI use it to decide
        /// whether there is something to dispose.
        /// </summary>
        private FarmAppService farmAppService;




        public AppComposer()
        {
            // Domain and user joined by a hyphen; it goes into the log file name so each OS
            // account writes its own log.
            this.windowsuser = Environment.UserDomainName + "-" + Environment.UserName;
            this.stationName = Environment.MachineName;
            this.userAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            var asm = Assembly.GetExecutingAssembly();
            var ver = SemVersion.From(asm.GetName().Version!);
            this.currentVersion = ver;
            // Only major and minor are kept, so the local folder changes with each minor release.
            // For example, version 3.4.2 gives "3.4" and the folder
            // <LocalAppData>/<Company>/<Product>3.4.
            this.productVersion = $"{ver.Major}.{ver.Minor}";
            // The null-forgiving operators require the assembly to carry company and product
            // attributes; without them, reading Company or Product throws.
            this.manufacturer = asm.GetCustomAttribute<AssemblyCompanyAttribute>()!.Company;
            this.appName = asm.GetCustomAttribute<AssemblyProductAttribute>()!.Product;
            this.hardwarePlatform = Environment.OSVersion.ToString();

            this.localAppFolder = Path.Combine(this.userAppDataFolder, manufacturer, this.appName + productVersion);
            // The log file sits inside the versioned local folder and is named after the OS
            // account, for example app.DOMAIN-user.log.
            this.logfilepath = Path.Combine(this.localAppFolder, "app." + this.windowsuser + ".log");
        }


        public string LocalAppFolder
        {
            get { return localAppFolder; }
        }

        public SemVersion Version
        {
            get { return currentVersion; }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
        }

        public string AppName
        {
            get { return appName; }
        }

        public string HardwarePlatform
        {
            get { return hardwarePlatform; }
        }

        public string LogFilePath
        {
            get { return logfilepath; }
        }

        public ILoggerFacade Logger
        {
            get { return logger; }
        }

        public IAppConfig LocalUserConfig
        {
            get { return localUserConfig; }
        }

        public ConnectionManager ConnectionManager
        {
            get { return conman; }
        }



        /// <summary>
        /// Must run before any other composing method, because it assigns logger and
        /// localUserConfig, which everything else dereferences.
        /// </summary>
        public async Task CreateAppDependencies()
        {

            var traceSource = new TraceSource("fms");
            // The "fms" source passes every level to a single text listener that writes to
            // logfilepath.
            traceSource.Switch.Level = System.Diagnostics.SourceLevels.All;
            var txtfiler = new TextWriterTraceListener(logfilepath, "programdatalogfile");
            txtfiler.TraceOutputOptions = TraceOptions.None;
            traceSource.Listeners.Add(txtfiler);

            this.logger = new TraceLogger(traceSource);
            logger.LogInfo("FMS paths: local app folder {0}", this.localAppFolder);
            logger.LogInfo("FMS paths: log file {0}", this.logfilepath);

            var localConfigFile = this.localAppFolder + "/userConfig.json";
            logger.LogInfo("FMS paths: local user config {0}", localConfigFile);
            logger.LogInfo("FMS paths: Talredex login settings {0}", Path.Combine(this.localAppFolder, "settings.json"));
            // On the first start of a new minor version, the config from the previous minor
            // version's folder is copied forward. For example, version 3.4 looks in the
            // <Product>3.3 folder.
            if (!File.Exists(localConfigFile))
            {
                var previousVersion = $"{this.currentVersion.Major}.{this.currentVersion.Minor - 1}";
                var oldCfgFile = Path.Combine(this.userAppDataFolder, manufacturer, this.appName + previousVersion) + "/userConfig.json";
                if (File.Exists(oldCfgFile))
                {
                    logger.LogInfo("FMS startup: copying previous user config from {0}", oldCfgFile);
                    // The versioned folder may not exist yet on a first start, and File.Copy needs
                    // the target directory to exist; the copy never overwrites because it runs
                    // only when the new file is absent.
                    Directory.CreateDirectory(localAppFolder);
                    File.Copy(oldCfgFile, localConfigFile);
                }
            }

            this.localUserConfig = new LocalConfig(localAppFolder, "userConfig", logger);
            // A false result means neither the config nor its .bak could be read. Startup then
            // renames both aside and retries once with fresh settings, and throws only if that
            // also fails.
            if (!await this.localUserConfig.LoadAsync())
            {
                // go for automatic reset on local user config because we may have changed it since last release
                logger.Warn("FMS startup: local user config and backup are unreadable; quarantining and starting with fresh user settings");
                if (!await QuarantineUnreadableLocalConfigAsync(localConfigFile))
                {
                    throw new LocalConfigStartupException(localConfigFile, localConfigFile + ".bak");
                }
            }
        }

        /// <summary>
        /// Renames the unreadable config and its .bak out of the way, then replaces localUserConfig
        /// with a new LocalConfig and loads it. It returns that load result. Any exception is
        /// logged and reported as false, so the caller raises the startup exception.
        /// </summary>
        private async Task<bool> QuarantineUnreadableLocalConfigAsync(string localConfigFile)
        {
            try
            {
                // Local time formatted as yyyyMMdd-HHmmss, so quarantines in different seconds
                // produce different names.
                var suffix = DateTimeOffset.Now.ToString("yyyyMMdd-HHmmss");
                MoveIfExists(localConfigFile, GetAvailableQuarantinePath(localConfigFile + ".corrupt-" + suffix));
                MoveIfExists(localConfigFile + ".bak", GetAvailableQuarantinePath(localConfigFile + ".bak.corrupt-" + suffix));

                this.localUserConfig = new LocalConfig(localAppFolder, "userConfig", logger);
                var reloaded = await this.localUserConfig.LoadAsync();
                if (reloaded)
                {
                    logger.Warn("FMS startup: continuing with fresh local user settings after quarantining unreadable config files");
                }

                return reloaded;
            }
            catch (Exception ex)
            {
                logger.Warn("FMS startup: could not quarantine unreadable local user config");
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Missing files are skipped silently. File.Move throws when the target exists, which is
        /// why callers pass a path from GetAvailableQuarantinePath.
        /// </summary>
        private void MoveIfExists(string sourcePath, string targetPath)
        {
            if (!File.Exists(sourcePath))
            {
                return;
            }

            logger.Warn("FMS startup: moving unreadable local user config file from {0} to {1}", sourcePath, targetPath);
            File.Move(sourcePath, targetPath);
        }

        /// <summary>
        /// Returns the candidate if it is free. Otherwise it tries suffixes -1 to -99, and as a
        /// last resort a GUID suffix. For example, if "x.corrupt-T" and "x.corrupt-T-1" both exist,
        /// it returns "x.corrupt-T-2".
        /// </summary>
        private string GetAvailableQuarantinePath(string candidatePath)
        {
            if (!File.Exists(candidatePath))
            {
                return candidatePath;
            }

            for (var index = 1; index < 100; index++)
            {
                var path = $"{candidatePath}-{index}";
                if (!File.Exists(path))
                {
                    return path;
                }
            }

            return $"{candidatePath}-{Guid.NewGuid():N}";
        }

        /// <summary>
        /// Needs CreateAppDependencies to have run, since it reads stored login fields from
        /// localUserConfig. The token service is built on the same config and the central token
        /// endpoint.
        /// </summary>
        public LoginViewModel CreateCentralDependencies(IServiceProvider services, ShellLifecycleTracker shellLifecycle)
        {
            logger.LogInfo("FMS startup: resolving central login dependencies");
            var loginCoordinator = services.GetRequiredService<ITalredexLoginCoordinator>();
            var frontendTokenProvider = services.GetRequiredService<ITalredexAccessTokenProvider>();
            this.workerQuery = services.GetRequiredService<IWorkerQuery>();
            this.workplaceQueryFactory = services.GetRequiredService<IWorkplaceQueryFactory>();


            var cxc = Yummy.Client.App.ConnectionManager.GetStartupCentralConnections();
            logger.LogInfo("FMS startup: central login API {0}; token endpoint {1}", cxc.ApiCentral, cxc.ApiToken);
            var tokenservice = new UserTokenService(this.localUserConfig, new Uri(cxc.ApiToken), this.logger);
            var username = localUserConfig.Get("username");
            var pwd = localUserConfig.Get("password");
            var rem = localUserConfig.GetBoolean("rememberMe");
            var pallet_master = localUserConfig.GetBoolean("palletmaster");
            // A stored palletmaster of true grants "shed.pallets"; false or a missing value grants
            // no PC permissions.
            this.pcPermissions = pallet_master is true ? ["shed.pallets"] : Array.Empty<string>();

            // The login mediator is labelled "startup" and is separate from the per-farm mediator
            // that ComposeFarmUI creates.
            this.loginMessageStream = new Yummy.Types.Mediator("startup", Environment.UserName, Environment.MachineName, logger);
            var ysc = new YummyWebApiClient(new Uri(cxc.ApiCentral), this.logger, this.loginMessageStream, tokenservice);
            var acctRep = new Yummy.Client.Central.AccountWebRepository(ysc, logger);

            this.orgQuery = new Yummy.Client.Central.OrganisationWebQuery(ysc);
            // Null or empty stored username and password become empty strings, and a missing
            // rememberMe becomes false.
            this.loginVM = new LoginViewModel(tokenservice, acctRep,
                string.IsNullOrEmpty(username) ? "" : username,
                rem ?? false, string.IsNullOrEmpty(pwd) ? "" : pwd, frontendTokenProvider,
                loginCoordinator, localUserConfig, shellLifecycle);

            return loginVM;
        }

        public void SetTalredexSession(TalredexReadySession session)
        {
            this.talredexSession = session ?? throw new ArgumentNullException(nameof(session));
        }

        /// <summary>
        /// Any open farm is disposed first. The Talredex session must already be set, or this
        /// throws before building anything.
        /// </summary>
        public async Task<MainViewModel> ComposeFarmUI(
            YummyUser yu,
            string organisationCode,
            IServiceProvider services,
            Action<string>? organisationNameLoaded = null)
        {
            logger.LogInfo("FMS farm open: composing farm UI for {0}", organisationCode);

            if (this.farmAppService is not null)
            {
                DisposeFarmUI();
            }

            var session = this.talredexSession ?? throw new InvalidOperationException("Talredex session must be ready before composing the farm UI.");
            // create commander connection
            logger.LogInfo("FMS farm open: creating Talredex commander");
            var cmdFactory = services.GetRequiredService<ITalredexCommanderFactory>();
            var commander = cmdFactory.Create(session);

            // create farm connection
            logger.LogInfo("FMS farm open: creating farm message stream and connection manager");
            // Each farm gets its own mediator, labelled with the organisation code, the signed-in
            // username and this machine's name.
            var ms = new Yummy.Types.Mediator(organisationCode, yu.Username, this.stationName, logger);
            var yummyTokenProvider = new TalredexYummyApiTokenProvider(services.GetRequiredService<Talredex.Client.Login.ITalredexTokenService>());
            this.conman = new ConnectionManager(organisationCode, localUserConfig, logger, ms, yummyTokenProvider);
            var ysc = new YummyWebApiClient(new Uri(conman.Connections.ApiFarm), logger, ms, yummyTokenProvider);
            // The farm client follows the farm's live ApiFarm when it differs from the saved or built-in one.
            conman.SetUpdateMethods([ysc.UpdateBaseAddress]);

            logger.LogInfo("FMS farm open: ensuring valid farm connections");
            // Awaited before the Ibex licence key and the organisation lookup read
            // conman.Connections, so both use the validated connection values.
            await conman.EnsureValidConnections();
            IbexFiller.SetIbexRuntimeKey(conman.Connections.IbexLicenceV6);

            logger.LogInfo("FMS farm open: loading organisation details for {0}", organisationCode);
            var org = await this.orgQuery.GetAsync(organisationCode);
            if (org is null)
            {
                // Used only for the log message. It merges the codes from the session and the
                // user, drops blank codes, removes duplicates case-insensitively (keeping the
                // first spelling) and sorts. For example, ABC, abc, " " and XYZ become ABC, XYZ.
                var availableOrganisations = session.AccessibleOrganisations
                    .Concat(yu.Organisations.Select(a => a.OrgCode))
                    .Where(a => !string.IsNullOrWhiteSpace(a))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(a => a)
                    .ToArray();
                logger.LogInfo(
                    "FMS farm open: organisation details not found for {0}; available organisations: {1}",
                    organisationCode,
                    string.Join(", ", availableOrganisations));
                throw new InvalidOperationException("Organisation '" + organisationCode + "' was not found. It may have been renamed or removed. Choose an available farm from the list.");
            }

            // Reports the loaded organisation name to the caller before the rest of composition,
            // so it arrives even if a later step throws.
            organisationNameLoaded?.Invoke(org.Name);

            // Matches the user's organisation row on the code returned by the lookup first, then
            // on the requested code, both case-insensitively. This covers a lookup that returns a
            // code spelled differently from the one requested.
            var orgUser = yu.Organisations.FirstOrDefault(a => string.Equals(a.OrgCode, org.Code, StringComparison.OrdinalIgnoreCase))
                ?? yu.Organisations.FirstOrDefault(a => string.Equals(a.OrgCode, organisationCode, StringComparison.OrdinalIgnoreCase));
            if (orgUser is null)
            {
                logger.LogInfo(
                    "FMS farm open: user {0} has no legacy organisation user row for requested={1}, resolved={2}",
                    yu.Username,
                    organisationCode,
                    org.Code);
                throw new InvalidOperationException("Your user account is not linked to organisation '" + org.Code + "'. Choose an available farm from the list or sign in again.");
            }

            // Reports go to Desktop/Reports/<requested organisation code>.
            var finalReportFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Reports", organisationCode);
            logger.LogInfo("Using farm api url: {0}", conman.Connections.ApiFarm);
            logger.LogInfo("FMS paths: report output folder {0}", finalReportFolder);

            var eventAggregator = new EventAggregator();
            var wc = new Yummy.Client.App.AppSettingsWebQuery(ysc, ms, logger);

            var appsettings = new Yummy.App.FarmAppSettings(org, yu, orgUser, this.stationName, finalReportFolder, this.currentVersion, this.localUserConfig, this.localAppFolder, this.logger, wc, session.ToLegacyAppInfoService());
            var appDataFolder = new DirectoryInfo(this.localAppFolder);
            // Each organisation gets its own local database file, for example dataStore-ABC.db in
            // the versioned local folder, and FullName makes the path absolute.
            var dataStoreFilename = $"dataStore-{org.Code}.db";
            var dataStoreAbsoluteFilename = new FileInfo(Path.Combine(appDataFolder.FullName, dataStoreFilename)).FullName;
            logger.LogInfo("FMS paths: farm data store {0}", dataStoreAbsoluteFilename);

            this.farmAppService = new FarmAppService(
                        orgUser, this.conman, finalReportFolder, ysc, org, this.orgQuery, commander,
                        this.workerQuery, this.workplaceQueryFactory, yu, eventAggregator, ms, appsettings, this.localUserConfig,
                        logger, 
                        this.localAppFolder, dataStoreAbsoluteFilename, this.pcPermissions, yummyTokenProvider, services.GetRequiredService<FmsBlazorHostState>(),
                        services.GetRequiredService<DashboardCompositionService>(), this.logfilepath);
            // Kept so DisposeFarmUI can clear the farm from the host state.
            blazorHostState = services.GetRequiredService<FmsBlazorHostState>();
            logger.LogInfo("FMS farm open: ensuring farm database is created");
            // The farm database is ensured before Compose, which builds the main view model.
            await this.farmAppService.EnsureFarmDBCreatedAsync();
            logger.LogInfo("FMS farm open: composing farm main view model");
            return await this.farmAppService.Compose();
        }

        /// <summary>
        /// Safe to call when nothing is open, even before the logger exists. The field is cleared
        /// after Dispose, so a second call, or the check in ComposeFarmUI, does not dispose the
        /// same service twice.
        /// </summary>
        public void DisposeFarmUI()
        {
            if (this.farmAppService is null)
            {
                logger?.LogInfo("FMS farm close: no farm UI to dispose");
                return;
            }

            logger.LogInfo("FMS farm close: disposing farm UI");
            this.farmAppService.Dispose();
            this.farmAppService = null;
            blazorHostState?.ClearFarm();
        }
    }
}
