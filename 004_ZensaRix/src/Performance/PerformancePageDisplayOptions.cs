/*
 * Holds the page's show and hide switches and works out column layout values from ShowMiniActions,
 * so the ranking and mini-action columns grow and shrink together.
 */
namespace ZensaRix.Performance
{
    public sealed record PerformancePageDisplayOptions(
        bool ShowTimeline,
        bool ShowReports,
        bool ShowEmployerFilter,
        bool ShowUnitPanel,
        bool ShowSessionActions,
        bool ShowMiniActions,
        bool StartWithOverview)
    {
        /// <summary>
        /// Shows every section and opens on the main view rather than the overview.
        /// </summary>
        public static PerformancePageDisplayOptions EstablishedDefault { get; } = new(
            ShowTimeline: true,
            ShowReports: true,
            ShowEmployerFilter: true,
            ShowUnitPanel: true,
            ShowSessionActions: true,
            ShowMiniActions: true,
            StartWithOverview: false);

        /// <summary>
        /// With mini actions shown, the ranking is capped at 1000 so the actions column has room.
        /// Otherwise it has no limit and can take the full width.
        /// </summary>
        public double RankingColumnMaxWidth => ShowMiniActions ? 1000d : double.PositiveInfinity;

        /// <summary>
        /// Ten star units share the free space when shown. A zero pixel width collapses the column
        /// when hidden.
        /// </summary>
        public System.Windows.GridLength MiniActionColumnWidth
            => ShowMiniActions ? new System.Windows.GridLength(10, System.Windows.GridUnitType.Star)
                               : new System.Windows.GridLength(0);

        public double MiniActionColumnMinWidth => ShowMiniActions ? 360 : 0;
    }
}
