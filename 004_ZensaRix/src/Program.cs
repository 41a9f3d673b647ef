/*
 * Builds and runs a generic host that drives a WPF application embedding a Blazor WebView. The
 * host wires up the dashboard, farm, people-group, pay and employment services, plus Talredex
 * sign-in. A single AppComposer instance is shared by the logger, the disk cache, the login
 * options and the container itself. Several registrations forward more than one interface to one
 * concrete singleton so that callers share its state. The host is built only after every service
 * is registered. Main then awaits the host until the WPF application shuts the host down.
 */
using Talredex;
using Talredex.Central;
using Talredex.Client;
using Talredex.Client.Login;
using Talredex.Client.Work;
using Talredex.Client.Workplace;
using Talredex.Worker;
using Talredex.Work.Activity;
using Talredex.Work.Reports;
using Talredex.Workplace;
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NorraRel;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Registration;
using NorraRel.Services;
using Yummy.Dashboard;
using Yummy.Logging;
using ZensaRix.App;
using ZensaRix.Blazor;

/// <summary>Shell entry point. Registers host services, including the Blazor WPF WebView and sign-in, then runs the WPF application.</summary>
class Program
{
    /// <summary>Configures host services and runs the hosted application.</summary>
    /// <param name="args">Optional command-line arguments.</param>
    /// <returns>A task that completes when the host exits.</returns>
    static async Task Main(string[] args)
    {
        // The run mode is assigned before the composer exists and before the host is built, so the
        // composer and the auth-server and API URL lookups below all see the same mode.
        Talredex.RunModeApi.RunMode = "ProductionTransition";
        // One composer is created up front and captured by the registration lambdas below, so its
        // folder, logger and app details are read from this single object.
        AppComposer composer = new();
        // RunAsync keeps Main awaiting until the host stops; UseWpfLifetime ties that stop to the
        // WPF application's lifetime.
        await new HostBuilder()
            .ConfigureLogging(options => options.AddDebug())
            .ConfigureServices(services =>
            {
                // This registers the services the WPF BlazorWebView control needs to host Razor
                // components.
                services.AddWpfBlazorWebView();
                services.AddSingleton<FmsBlazorHostState>();
                // The factory resolves the existing FmsBlazorHostState singleton instead of
                // constructing another, so refresh requests act on the same state object the web
                // group sources receive.
                services.AddSingleton<IBlocksSetupPageRefresh>(serviceProvider => serviceProvider.GetRequiredService<FmsBlazorHostState>());
                services.AddSingleton<IBlocksSetupPageQuery, FmsBlocksSetupPageQuery>();
                services.AddSingleton<IBlocksSetupPeriodPlanner, FmsBlocksSetupPeriodPlanner>();
                services.AddSingleton<IBlocksSetupBoundaryAdjuster, FmsBlocksSetupBoundaryAdjuster>();
                services.AddNorraRelFarmModule();
                services.AddSingleton<ZensaRix.Blazor.DashboardCompositionService>();
                services.AddSingleton<NorraRel.Dashboard.Contracts.INorraRelModule, ZensaRix.Blazor.FmsDashboardModule>();
                services.AddSingleton<OrganisationSelectionState>();
                services.AddSingleton<IWorkspaceSession, FmsWorkspaceSession>();
                services.AddSingleton<IOrganisationSelectionStore, FmsOrganisationSelectionStore>();
                services.AddSingleton<IOrganisationQuery, FmsCurrentOrganisationQuery>();
                // The factory runs on first resolution, not at registration, so it reads
                // composer.Logger as it is at that moment; if that is null, an EmptyLogger is used
                // instead.
                services.AddSingleton<ILoggerFacade>(sp => composer.Logger ?? new Yummy.Logging.EmptyLogger());
                // The cache is rooted at the composer's local app folder and logs through the same
                // ILoggerFacade singleton registered just above.
                services.AddSingleton<IFmsDashboardSnapshotDiskCache>(sp => new FmsDashboardSnapshotDiskCache(composer.LocalAppFolder, sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<FmsFarmOperationsDashboardQuery>();
                // Both dashboard query interfaces here forward to one
                // FmsFarmOperationsDashboardQuery instance, so any data it holds is shared by
                // callers of either interface.
                services.AddSingleton<IFarmDashboardSnapshotQuery>(sp => sp.GetRequiredService<FmsFarmOperationsDashboardQuery>());
                services.AddSingleton<IFarmOperationsDashboardQuery>(sp => sp.GetRequiredService<FmsFarmOperationsDashboardQuery>());
                services.AddSingleton<IFarmPageDiagnostics, FmsFarmPageDiagnostics>();
                services.AddSingleton<IPackingProductionSeasonQuery, FmsPackingProductionSeasonQuery>();
                services.AddSingleton<IHarvestProductionSeasonQuery, FmsHarvestProductionSeasonQuery>();
                services.AddSingleton<IProductionPredictionActivityQuery, FmsProductionPredictionActivityQuery>();
                services.AddSingleton<IPickingSessionsPageQuery, FmsPickingSessionsPageQuery>();
                services.AddSingleton<IPickingResourcesPageQuery, FmsPickingResourcesPageQuery>();
                services.AddSingleton<IPickingHistoryCache, FmsPickingHistoryCache>();
                services.AddSingleton<IFarmAwolDashboardQuery, FmsFarmAwolDashboardQuery>();
                services.AddSingleton<FmsReleaseNotesService>();
                services.AddSingleton<IAwolSuppressionManagementService, FmsAwolSuppressionManagementService>();
                // IPeopleGroupSource is registered eight times; resolving
                // IEnumerable<IPeopleGroupSource> yields all eight in this order, while resolving
                // a single instance yields only the last one registered.
                services.AddSingleton<IPeopleGroupSource, FmsCreatedOnGroupSource>();
                services.AddSingleton<IPeopleGroupSource, FmsMissingTfnGroupSource>();
                // Each web group source pairs a string key with a row type and receives the shared
                // host state and logger; a new group needs its own registration of this form.
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.NewStarterRow>("created-on", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.MissingTfnRow>("missing-tfn", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.MissingEmailRow>("missing-email", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.MissingDobRow>("missing-dob", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.MissingMemberNumberRow>("missing-member-number", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupSource>(sp => new FmsWebGroupSource<Yummy.Employees.Groups.MissingSuperFundRow>("missing-super-fund", sp.GetRequiredService<FmsBlazorHostState>(), sp.GetRequiredService<ILoggerFacade>()));
                services.AddSingleton<IPeopleGroupBadgeQuery, FmsWebGroupBadgeQuery>();
                services.AddSingleton<IPeopleGroupsRefresh, FmsPeopleGroupsRefresh>();
                services.AddSingleton<IPeopleGroupFieldWriter, FmsPeopleGroupFieldWriter>();
                services.AddSingleton<IPeopleGroupFundEditor, FmsPeopleGroupFundEditor>();
                services.AddSingleton<IHostPayDiscrepancyRepairer, FmsHostPayDiscrepancyRepairer>();
                services.AddSingleton<IHostPayAlignmentSource, FmsHostPayAlignmentSource>();
                services.AddSingleton<IEmploymentAlignmentSource, FmsEmploymentAlignmentSource>();
                services.AddSingleton<IEmploymentAlignmentRepairer, FmsEmploymentAlignmentRepairer>();
                services.AddSingleton<IEmploymentWorkspaceSource, FmsEmploymentWorkspaceSource>();
                services.AddSingleton<IEmploymentWorkspaceCommander, FmsEmploymentWorkspaceCommander>();
                // The composer captured by the lambdas is registered as an instance, so consumers
                // that inject AppComposer get that same object.
                services.AddSingleton(composer);
                services.AddTalredexLogin(options =>
                {
                    options.ClientId = "fms-app";
                    // The Uri constructor with UriKind.Absolute throws a UriFormatException if the
                    // run mode's auth-server string is not an absolute URI.
                    options.AuthIssuer = new Uri(AppUrls.GetAuthServer(RunModeApi.RunMode), UriKind.Absolute);
                    options.ApiBaseUri = AppUrls.GetAgrapi(RunModeApi.RunMode);
                    options.AppName = composer.AppName;
                    // The composer's Version is converted to its string form, which is the form
                    // the login options take.
                    options.AppVersion = composer.Version.ToString();
                    options.HardwarePlatform = composer.HardwarePlatform;
                    options.LocalStorageFolder = composer.LocalAppFolder;
                    options.LocalStorageFileName = "settings";
                    // This profile requires an organisation, asks for a location on every startup,
                    // prompts for an email address and disallows offline continuation.
                    options.Profile = new TalredexClientProfile(TalredexOrganisationMode.Required, TalredexLocationMode.AskEveryStartup, promptForEmail: true, supportsOfflineContinue: false, requestLocationContext: true, initializeLocationAutomatically: true, doneAction: "unknown");
                    // Any default scopes are cleared first, so the token request asks for exactly
                    // farm_api and worker_api.
                    options.Scopes.Clear();
                    options.Scopes.Add("farm_api");
                    options.Scopes.Add("worker_api");
                });
                // These shell and lifecycle coordinators are singletons, so each holds one
                // instance for the whole app run.
                services.AddSingleton<Launcher>();
                services.AddSingleton<AppShellCoordinator>();
                services.AddSingleton<AppInstanceCoordinator>();
                services.AddSingleton<ShellLifecycleTracker>();
                // Worker, workplace, activity, report and timesheet access are each bound to a web
                // query implementation.
                services.AddSingleton<IWorkerQuery, WorkerWebQuery>();
                services.AddSingleton<IWorkplaceQueryFactory, WorkplaceWebQueryFactory>();
                services.AddSingleton<IWorkActivityQuery, WorkActivityWebQuery>();
                services.AddSingleton<IWorkReportBundleDownloadQuery, WorkReportBundleWebQuery>();
                services.AddSingleton<Talredex.Work.Timesheets.IWorkTimesheetQuery, WorkTimesheetWebQuery>();
                // The settings object is registered as a ready-made instance with cached snapshots
                // turned on, so every consumer shares this one configuration.
                services.AddSingleton(new NorraRel.Work.Services.HostActivityPageSettings { UseCachedSnapshots = true });
            })
            .ConfigureWpf(options => options.UseApplication<ZensaRix.BerryFMSApp>())
            .UseWpfLifetime()
            .Build()
            .RunAsync();
    }
}
