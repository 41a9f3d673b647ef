/*
 * Normalizes a screen configuration and checks its Picking composition against the component
 * catalog, in restricted mode when the user explicitly holds a permission. It then copies the base
 * flags into display options and returns both together.
 */
namespace ZensaRix.Performance
{
    public sealed record ResolvedPerformanceScreenConfiguration(
        Yummy.App.PerformanceScreenConfiguration Configuration,
        PerformancePageDisplayOptions PageOptions);

    public static class PerformanceScreenConfigurationResolver
    {
        public static ResolvedPerformanceScreenConfiguration Resolve(
            Yummy.App.PerformanceScreenConfiguration? configuration,
            Yummy.Central.OrgUser? user)
        {
            var normalized = PerformanceScreenConfigurationModel.Normalize(configuration);
            // With no user the page is not restricted. The check uses the explicit form of the
            // permission test.
            var restrictedPicking = user?.HasPermissionExplicit("perf.pickabilly") ?? false;
            // This overwrites Picking on the normalized object in place, so the returned
            // configuration holds the checked keys.
            normalized.Picking = PerformanceComponentCatalog.ResolvePicking(
                normalized.Picking,
                restrictedPicking);

            var baseConfiguration = normalized.Base;
            // The flags are bools copied by value, so later changes to normalized.Base do not
            // reach these options.
            var options = new PerformancePageDisplayOptions(
                baseConfiguration.ShowTimeline,
                baseConfiguration.ShowReports,
                baseConfiguration.ShowEmployerFilter,
                baseConfiguration.ShowUnitPanel,
                baseConfiguration.ShowSessionActions,
                baseConfiguration.ShowMiniActions,
                baseConfiguration.StartWithOverview);

            return new ResolvedPerformanceScreenConfiguration(normalized, options);
        }
    }
}
