using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Work.Registration;

namespace NorraRel.Farm.Registration;

/// <summary>
///     Wires the Farm module. Data queries and commands are registered with TryAdd as empty,
///     no-op or not-supported placeholders, so a project that owns real storage can register its
///     own first. The Work module is registered first via
///     <see cref="NorraRelWorkServiceCollectionExtensions.AddNorraRelWorkModule"/> because
///     the people-group framework and the Work-carrying group views live there.
/// </summary>
public static class NorraRelFarmServiceCollectionExtensions
{
    /// <summary>
    /// Call this after registering any real storage. Every TryAdd below skips an interface that
    /// already has a registration, so a later call cannot replace placeholders.
    /// </summary>
    public static IServiceCollection AddNorraRelFarmModule(this IServiceCollection services)
    {
        // Registered first because the people-group framework and the Work-carrying group views
        // come from the Work module.
        services.AddNorraRelWorkModule();
        // TryAddEnumerable skips an identical module descriptor, so calling this twice does not
        // list the Farm module twice.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<INorraRelModule, NorraRelFarmModule>());

        // Placeholder queries that return nothing, throw or do nothing until a project supplies
        // real implementations.
        services.TryAddScoped<IPickingResourcesPageQuery, NotImplementedPickingResourcesPageQuery>();
        services.TryAddScoped<IPickingSessionsPageQuery, NotImplementedPickingSessionsPageQuery>();
        services.TryAddScoped<IPickingHistoryCache, NotImplementedPickingHistoryCache>();
        services.TryAddScoped<IFarmReportContextQuery, FarmReportContextQuery>();
        services.TryAddScoped<IBlocksSetupPageQuery, NotImplementedBlocksSetupPageQuery>();
        // The refresh signals are singletons, so one instance is shared by every scope.
        services.TryAddSingleton<IBlocksSetupPageRefresh, NoOpBlocksSetupPageRefresh>();
        services.TryAddScoped<IBlocksSetupPeriodPlanner, NotSupportedBlocksSetupPeriodPlanner>();
        services.TryAddScoped<IBlocksSetupBoundaryAdjuster, NotSupportedBlocksSetupBoundaryAdjuster>();

        // This interface lives in another namespace, so it is named in full.
        services.TryAddScoped<Yummy.Dashboard.IFarmDashboardSnapshotQuery, EmptyFarmDashboardSnapshotQuery>();
        services.TryAddScoped<IFarmOperationsDashboardQuery, EmptyFarmOperationsDashboardQuery>();
        services.TryAddScoped<IFarmPageDiagnostics, NoOpFarmPageDiagnostics>();
        services.TryAddScoped<IPackingProductionSeasonQuery, EmptyPackingProductionSeasonQuery>();
        // Harvest context and prediction activity have no source here.
        services.TryAddScoped<IHarvestProductionSeasonQuery, NoOpHarvestProductionSeasonQuery>();
        // Like the harvest query above, this has no source in the module and falls back to a
        // no-op.
        services.TryAddScoped<IProductionPredictionActivityQuery, NoOpProductionPredictionActivityQuery>();
        // Still a TryAdd, so a project can swap in its own prediction engine.
        services.TryAddScoped<IPackingProductionPredictionEngine, BasicPackingProductionPredictionEngine>();
        services.TryAddScoped<Yummy.Dashboard.IFarmAwolDashboardQuery, NoOpFarmAwolDashboardQuery>();
        services.TryAddScoped<IAwolSuppressionManagementService, NoOpAwolSuppressionManagementService>();

        // The catalog, visibility and badge services are scoped, while the definitions they read
        // are registered as singletons below.
        services.TryAddScoped<IPeopleGroupCatalog, PeopleGroupCatalog>();
        services.TryAddScoped<IPeopleGroupVisibility, PeopleGroupVisibility>();
        services.TryAddScoped<IPeopleGroupBadgeQuery, PeopleGroupBadgeQuery>();
        services.TryAddSingleton<IPeopleGroupsRefresh, NoOpPeopleGroupsRefresh>();
        // No people store here: a project that owns real people storage replaces these.
        services.TryAddScoped<IPeopleGroupFieldWriter, NotSupportedPeopleGroupFieldWriter>();
        services.TryAddScoped<IPeopleGroupFundEditor, NotSupportedPeopleGroupFundEditor>();
        services.TryAddScoped<IHostPayDiscrepancyRepairer, NotSupportedHostPayDiscrepancyRepairer>();
        services.TryAddScoped<IHostPayAlignmentSource, NotSupportedHostPayAlignmentSource>();
        services.TryAddScoped<IEmploymentAlignmentSource, NotSupportedEmploymentAlignmentSource>();
        services.TryAddScoped<IEmploymentAlignmentRepairer, NotSupportedEmploymentAlignmentRepairer>();
        services.TryAddScoped<IEmploymentWorkspaceSource, NotSupportedEmploymentWorkspaceSource>();
        services.TryAddScoped<IEmploymentWorkspaceCommander, NotSupportedEmploymentWorkspaceCommander>();

        // The feature's own manifests: adding a view registers one more here.
        services.AddSingleton(PeopleGroupDefinitions.CreatedOn);
        // Plain AddSingleton, not TryAdd: each call appends another registration, so calling this
        // method twice lists each definition twice.
        services.AddSingleton(PeopleGroupDefinitions.MissingTfn);
        services.AddSingleton(PeopleGroupDefinitions.MissingEmail);
        services.AddSingleton(PeopleGroupDefinitions.MissingDob);
        services.AddSingleton(PeopleGroupDefinitions.MissingMemberNumber);
        services.AddSingleton(PeopleGroupDefinitions.MissingSuperFund);

        return services;
    }
}
