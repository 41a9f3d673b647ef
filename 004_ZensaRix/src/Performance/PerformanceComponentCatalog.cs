/*
 * Holds a fixed catalog of Picking page components and uses it to check a page composition. Each
 * component has a string key, one slot it may fill, and a flag saying whether restricted Picking
 * users may see it. ResolvePicking starts from the caller's selection, or from the full or
 * simplified defaults when there is none. It keeps a key only if the catalog has it, the key
 * belongs to that slot, and, when restricted, the component carries the flag. Keys that fail go to
 * the slot default for required slots, become null for the optional overview, or are dropped from
 * the multi-key action lists.
 */
namespace ZensaRix.Performance
{
    /// <summary>
    /// Key is what configurations store and what ByKey looks up. Slot limits a component to one
    /// place on the page. AllowedForRestrictedPicking decides whether a restricted user keeps it.
    /// </summary>
    public sealed record PerformanceComponentDescriptor(
        string Key,
        string Title,
        string Description,
        PerformanceComponentSlot Slot,
        bool AllowedForRestrictedPicking);

    public static class PerformanceComponentCatalog
    {
        /// <summary>
        /// Keys here must be unique, because ByKey is built from this list. The list order is also
        /// the order in which ForSlot returns components.
        /// </summary>
        public static IReadOnlyList<PerformanceComponentDescriptor> All { get; } =
        [
            new("overview.picking", "Picking overview", "Daily Picking overview and manual-entry surface.", PerformanceComponentSlot.Overview, AllowedForRestrictedPicking: false),
            new("sessions.picking", "Picking sessions", "Picking session selector.", PerformanceComponentSlot.SessionSelector, AllowedForRestrictedPicking: true),
            new("header.basic", "Basic Picking header", "Picking workers, kilograms, rubbish and station totals without cost and rate statistics.", PerformanceComponentSlot.Header, AllowedForRestrictedPicking: true),
            new("header.performance", "Performance header", "Shared Performance pay and productivity statistics.", PerformanceComponentSlot.Header, AllowedForRestrictedPicking: false),
            new("header.picking-stats", "Picking statistics header", "Picking totals, costs, rates, rubbish and station statistics.", PerformanceComponentSlot.Header, AllowedForRestrictedPicking: false),
            new("units.rate-approval", "Rate approval", "Unit rates and payroll approval controls.", PerformanceComponentSlot.UnitPresenter, AllowedForRestrictedPicking: false),
            new("units.totals", "Unit totals", "Read-only payable unit totals.", PerformanceComponentSlot.UnitPresenter, AllowedForRestrictedPicking: true),
            new("ranking.picking-detailed", "Detailed Picking ranking", "Picking ranking with time, pay and productivity columns.", PerformanceComponentSlot.Ranking, AllowedForRestrictedPicking: false),
            new("ranking.picking-simple", "Simplified Picking ranking", "Picking ranking without time and pay columns.", PerformanceComponentSlot.Ranking, AllowedForRestrictedPicking: true),
            new("reporter.picking-pay", "Full Picking reports", "Quantities, hours and pay.", PerformanceComponentSlot.Reporter, AllowedForRestrictedPicking: false),
            new("reporter.picking-no-pay", "Standard Picking reports", "Quantities and hours, with pay output removed.", PerformanceComponentSlot.Reporter, AllowedForRestrictedPicking: true),
            new("reporter.picking-basic", "Basic Picking reports", "Quantities only, with hours and pay output removed.", PerformanceComponentSlot.Reporter, AllowedForRestrictedPicking: true),
            new("action.manual-picks", "Manual picking entry", "Enter Picking records manually.", PerformanceComponentSlot.SessionAction, AllowedForRestrictedPicking: true),
            new("action.pick-history", "Picking history", "Review Picking history.", PerformanceComponentSlot.SessionAction, AllowedForRestrictedPicking: true),
            new("action.block-variety", "Block and variety", "Review block and variety performance.", PerformanceComponentSlot.SessionAction, AllowedForRestrictedPicking: false),
            new("action.piece-rate-calculator", "Piece-rate calculator", "Calculate Picking piece rates.", PerformanceComponentSlot.SessionAction, AllowedForRestrictedPicking: false),
            new("action.worker-snap-time", "Worker snap/time", "Worker time and session adjustments.", PerformanceComponentSlot.MiniAction, AllowedForRestrictedPicking: false),
            new("action.worker-performance-records", "Worker performance records", "Review and edit selected worker records.", PerformanceComponentSlot.MiniAction, AllowedForRestrictedPicking: true),
            new("action.mini-piece-rate-calculator", "Calculator", "Piece-rate calculator with configurable session-derived inputs and optional session-time saving.", PerformanceComponentSlot.MiniAction, AllowedForRestrictedPicking: false),
            new("action.transfer-picking-worker-records", "Transfer worker records", "Move a selected worker's Picking and time records to the correct Employee ID.", PerformanceComponentSlot.MiniAction, AllowedForRestrictedPicking: false)
        ];

        /// <summary>
        /// Built once when the class is first used, so a duplicate key in All makes ToDictionary
        /// throw during type initialization. Lookups use the default ordinal string comparer, so
        /// "Header.basic" would not match "header.basic".
        /// </summary>
        static readonly IReadOnlyDictionary<string, PerformanceComponentDescriptor> ByKey =
            All.ToDictionary(component => component.Key);

        /// <summary>
        /// Filtered lazily in catalog order. For example, Header yields header.basic,
        /// header.performance and header.picking-stats.
        /// </summary>
        public static IEnumerable<PerformanceComponentDescriptor> ForSlot(PerformanceComponentSlot slot)
            => All.Where(component => component.Slot == slot);

        /// <summary>
        /// Builds and returns a new configuration and only reads selected, so the caller's object
        /// is left unchanged.
        /// </summary>
        public static Yummy.App.PerformancePageCompositionConfiguration ResolvePicking(
            Yummy.App.PerformancePageCompositionConfiguration? selected,
            bool restricted = false)
        {
            // These defaults play two roles: they stand in for a missing selection, and they give
            // the fallback key for each required slot.
            var defaults = restricted ? Yummy.App.PerformancePageCompositionConfiguration.CreateSimplifiedPicking()
                                      : Yummy.App.PerformancePageCompositionConfiguration.CreateFullPicking();
            // A null selection still goes through the same checks slot by slot, so the defaults
            // are filtered like any other input.
            selected ??= defaults;

            return new Yummy.App.PerformancePageCompositionConfiguration
            {
                OverviewComponentKey = ResolveOptional(selected.OverviewComponentKey, PerformanceComponentSlot.Overview, restricted),
                SessionSelectorComponentKey = ResolveRequired(selected.SessionSelectorComponentKey, PerformanceComponentSlot.SessionSelector, defaults.SessionSelectorComponentKey, restricted),
                HeaderComponentKey = ResolveRequired(selected.HeaderComponentKey, PerformanceComponentSlot.Header, defaults.HeaderComponentKey, restricted),
                UnitPresenterComponentKey = ResolveRequired(selected.UnitPresenterComponentKey, PerformanceComponentSlot.UnitPresenter, defaults.UnitPresenterComponentKey, restricted),
                RankingComponentKey = ResolveRequired(selected.RankingComponentKey, PerformanceComponentSlot.Ranking, defaults.RankingComponentKey, restricted),
                ReporterComponentKey = ResolveRequired(selected.ReporterComponentKey, PerformanceComponentSlot.Reporter, defaults.ReporterComponentKey, restricted),
                SessionActionComponentKeys = ResolveMany(selected.SessionActionComponentKeys, PerformanceComponentSlot.SessionAction, restricted),
                MiniActionComponentKeys = ResolveMany(selected.MiniActionComponentKeys, PerformanceComponentSlot.MiniAction, restricted)
            };
        }

        /// <summary>
        /// IsAllowed returns false for null, so key is non-null whenever it is returned. A key from
        /// the wrong slot, such as "ranking.picking-simple" given for Header, is replaced by the
        /// fallback, and the fallback itself is used without checking.
        /// </summary>
        static string ResolveRequired(string? key, PerformanceComponentSlot slot, string fallback, bool restricted)
            => IsAllowed(key, slot, restricted) ? key! : fallback;

        /// <summary>
        /// Same check as ResolveRequired, but a rejected key gives null instead of a fallback.
        /// </summary>
        static string? ResolveOptional(string? key, PerformanceComponentSlot slot, bool restricted)
            => IsAllowed(key, slot, restricted) ? key : null;

        /// <summary>
        /// A null list is treated as empty. Null or rejected entries are dropped, and Distinct
        /// keeps the first occurrence of each key in input order. The result is always a new list.
        /// </summary>
        static List<string> ResolveMany(
            IEnumerable<string>? keys,
            PerformanceComponentSlot slot,
            bool restricted)
            => (keys ?? Array.Empty<string>()).Where(key => IsAllowed(key, slot, restricted))
                                               .Distinct()
                                               .ToList();

        /// <summary>
        /// All four conditions must hold: the key is non-null, it exists in the catalog, its slot
        /// matches, and it is either unrestricted or flagged as allowed for restricted Picking.
        /// </summary>
        static bool IsAllowed(string? key, PerformanceComponentSlot slot, bool restricted)
            => key is not null
               && ByKey.TryGetValue(key, out var component)
               && component.Slot == slot
               && (!restricted || component.AllowedForRestrictedPicking);
    }
}
