/*
 * Maps a run-mode string to the base address of each server the code talks to, and builds the
 * agrapi base URI from the Yapi server. Each Get method is a switch over the RunModeApi constants.
 * Any unrecognised mode, including null, falls through to the production address. GetAgrapi chains
 * GetYapi into BuildApiUri, so the agrapi address always follows the same run mode as Yapi.
 */
namespace Talredex
{
    public static class AppUrls
    {
        /// <summary>
        /// Relative path that GetAgrapi joins onto the Yapi root; BuildApiUri trims and re-adds its
        /// slashes, so its own trailing slash is not required.
        /// </summary>
        public const string AgrapiPrefix = "agrapi/";

        public const string AuthServer = "https://auth.farmsuite.example/";
        public const string AuthServerDev = "https://localhost:7253";
        public const string AssetApiProduction = "https://assetapi.farmsuite.example/";
        public const string AssetApiDev = "https://localhost:7104/";
        /// <summary>
        /// The worker API constants carry no trailing slash because GetWapi appends the "/api/"
        /// segment itself.
        /// </summary>
        public const string WorkerApi = "https://wapi.farmsuite.example";
        public const string WorkerApiDev = "https://localhost:44333";
        public const string Wapi = "https://api.workforce-hub.example";

        public const string ContractorApp = "https://workforce.farmsuite.example";
        public const string BossApp = "https://boss.farmsuite.example";
        public const string PowerApp = "https://power.farmsuite.example";
        public const string WorkerApp = "https://app.workforce-hub.example";
        public const string ContractorAppDev = "https://localhost:44386";
        public const string BossAppDev = "https://localhost:44399";
        public const string PowerAppDev = "https://localhost:44355";
        public const string WorkerAppDev = "https://localhost:44335";

        public const string YapiDebug = "https://localhost:5001/";
        public const string YapiDeadlyProduction = "http://legacy-server.example:5550/";
        public const string YapiTesting = "https://yapi-testing.example/";
        public const string YapiStaging = "https://yapi-staging.example/";
        public const string YapiProductionTransition = "https://yapi-transition.example/";
        public const string YapiProduction = "https://api.farmsuite.example/";

        public const string RazorDemoApp = "https://demo.farmsuite.example/";
        public const string RazorDemoAppDev = "https://localhost:7187/";

        public const string SignInCallbackPath = "/signin-oidc";
        public const string SignedOutCallbackPath = "/signout-callback-oidc";

        /// <summary>
        /// Debug still resolves to the production auth server, and only DebugAuth gives the local
        /// one; this is the only method here in which those two modes differ.
        /// </summary>
        public static string GetAuthServer(string runMode)
        {
            switch (runMode)
            {
                case RunModeApi.Debug: return AuthServer;
                case RunModeApi.DebugAuth: return AuthServerDev;
                case RunModeApi.Production: return AuthServer;
                default: return AuthServer;
            }
        }
        public static string GetAssetApi(string runMode)
        {
            switch (runMode)
            {
                case RunModeApi.Debug: return AssetApiDev;
                case RunModeApi.DebugAuth: return AssetApiDev;
                case RunModeApi.Production: return AssetApiProduction;
                default: return AssetApiProduction;
            }
        }
        /// <summary>
        /// The appended "/api/" ends in a slash, so relative paths resolve beneath the api segment
        /// rather than replacing it.
        /// </summary>
        public static string GetWapi(string runMode)
        {
            switch (runMode)
            {
                case RunModeApi.Debug: return WorkerApiDev + "/api/";
                case RunModeApi.DebugAuth: return WorkerApiDev + "/api/";
                case RunModeApi.Production: return WorkerApi + "/api/";
                default: return WorkerApi + "/api/";
            }
        }
        /// <summary>
        /// The only mapping that tells all seven run modes apart; the other methods send Testing,
        /// Staging and both production variants to their production address.
        /// </summary>
        public static string GetYapi(string runMode)
        {
            switch (runMode)
            {
                case RunModeApi.Debug: return YapiDebug;
                case RunModeApi.DebugAuth: return YapiDebug;
                case RunModeApi.DeadlyProduction: return YapiDeadlyProduction;
                case RunModeApi.Testing: return YapiTesting;
                case RunModeApi.Staging: return YapiStaging;
                case RunModeApi.ProductionTransition: return YapiProductionTransition;
                case RunModeApi.Production: return YapiProduction;
                default: return YapiProduction;
            }
        }
        public static string GetRazorDemoWeb(string runMode)
        {
            switch (runMode)
            {
                case RunModeApi.Debug: return RazorDemoAppDev;
                case RunModeApi.DebugAuth: return RazorDemoAppDev;
                case RunModeApi.Production: return RazorDemoApp;
                default: return RazorDemoApp;
            }
        }

        /// <summary>
        /// Builds an absolute URI from a server root (a trailing slash is ensured)
        /// and a path prefix (trimmed of slashes and ended with one).
        /// </summary>
        public static System.Uri BuildApiUri(string serverRoot, string pathPrefix)
        {
            // Null, empty or whitespace roots are rejected here; a non-absolute root would instead
            // make the Uri constructor below throw UriFormatException.
            if (string.IsNullOrWhiteSpace(serverRoot))
            {
                throw new System.ArgumentException("serverRoot is required", nameof(serverRoot));
            }

            // Without a trailing slash, relative resolution replaces the root's last path segment:
            // a root ending in "/v1" would become ".../agrapi/" rather than ".../v1/agrapi/".
            var baseAddress = serverRoot.EndsWith('/') ? serverRoot : serverRoot + "/";
            // A leading slash would make the prefix root-relative and drop the root's path, so
            // "/agrapi" becomes "agrapi/"; a blank prefix leaves the base address unchanged.
            var prefix = string.IsNullOrWhiteSpace(pathPrefix)
                ? string.Empty
                : pathPrefix.Trim('/') + "/";

            return new System.Uri(new System.Uri(baseAddress, System.UriKind.Absolute), prefix);
        }

        /// <summary>
        /// For Debug this is the local Yapi root plus "agrapi/"; an unknown mode uses the
        /// production Yapi root.
        /// </summary>
        public static System.Uri GetAgrapi(string runMode)
        {
            return BuildApiUri(GetYapi(runMode), AgrapiPrefix);
        }
    }
}
