/*
 * Builds, upgrades, copies and compares Performance screen configurations. Normalize is the hub:
 * it turns null or pre-version-2 input into a profile-based version-2 configuration, and otherwise
 * produces a deep copy in which absent sections are replaced by defaults. Clone and Equivalent
 * both go through Normalize, so comparisons are made between normalized forms. The private Clone
 * overloads and equivalence helpers each handle one section type field by field.
 */
using Yummy.App;

namespace ZensaRix.Performance;

public static class PerformanceScreenConfigurationModel
{
    /// <summary>
    /// Picking gets the full composition while the other three pages start empty, and every call
    /// returns new objects so callers can edit the result freely.
    /// </summary>
    public static PerformanceScreenConfiguration FullProfile()
    {
        return new PerformanceScreenConfiguration
        {
            Version = 2,
            Base = new PerformanceBaseConfiguration(),
            Picking = PerformancePageCompositionConfiguration.CreateFullPicking(),
            PunnetPacking = new PerformancePageCompositionConfiguration(),
            TrayPacking = new PerformancePageCompositionConfiguration(),
            PieceWork = new PerformancePageCompositionConfiguration(),
            Components = new PerformanceSharedComponentConfiguration()
        };
    }

    /// <summary>
    /// Differs from FullProfile only in the Picking composition.
    /// </summary>
    public static PerformanceScreenConfiguration SimplifiedProfile()
    {
        return new PerformanceScreenConfiguration
        {
            Version = 2,
            Base = new PerformanceBaseConfiguration(),
            Picking = PerformancePageCompositionConfiguration.CreateSimplifiedPicking(),
            PunnetPacking = new PerformancePageCompositionConfiguration(),
            TrayPacking = new PerformancePageCompositionConfiguration(),
            PieceWork = new PerformancePageCompositionConfiguration(),
            Components = new PerformanceSharedComponentConfiguration()
        };
    }

    public static PerformanceScreenConfiguration Normalize(PerformanceScreenConfiguration? source)
    {
        if (source is null)
            return FullProfile();

        // Configurations below version 2 keep their settings in flat properties. Only
        // PickingProfile and the seven base flags carry over, and the page compositions and
        // components come from the chosen profile. Example: Version 1 with PickingProfile
        // Simplified and ShowReports false becomes the simplified profile, with reporter key
        // reporter.picking-no-pay and Base.ShowReports false.
        if (source.Version < 2)
        {
            var migrated = source.PickingProfile == PerformancePickingProfile.Simplified
                ? SimplifiedProfile()
                : FullProfile();

            // The reporter key is overwritten after the profile is built, so a migrated simplified
            // configuration always gets this key, whatever the simplified profile sets.
            if (source.PickingProfile == PerformancePickingProfile.Simplified)
                migrated.Picking.ReporterComponentKey = "reporter.picking-no-pay";

            // The profile's default base is replaced wholesale by the legacy flags.
            migrated.Base = new PerformanceBaseConfiguration
            {
                ShowTimeline = source.ShowTimeline,
                ShowReports = source.ShowReports,
                ShowEmployerFilter = source.ShowEmployerFilter,
                ShowUnitPanel = source.ShowUnitPanel,
                ShowSessionActions = source.ShowSessionActions,
                ShowMiniActions = source.ShowMiniActions,
                StartWithOverview = source.StartWithOverview
            };
            return migrated;
        }

        // Version 2 or later is copied section by section. A null Base or component falls back to
        // a new default, Picking has its missing keys filled from the full profile, and
        // Components.Version defaults to 1 when Components is absent. The version is written as 2
        // even when the source holds a higher value.
        return new PerformanceScreenConfiguration
        {
            Version = 2,
            Base = Clone(source.Base ?? new PerformanceBaseConfiguration()),
            Picking = ClonePicking(source.Picking),
            PunnetPacking = Clone(source.PunnetPacking),
            TrayPacking = Clone(source.TrayPacking),
            PieceWork = Clone(source.PieceWork),
            Components = new PerformanceSharedComponentConfiguration
            {
                Version = source.Components?.Version ?? 1,
                MiniPieceRateCalculator = Clone(source.Components?.MiniPieceRateCalculator ?? new MiniPieceRateCalculatorConfiguration()),
                DetailedPickingRanking = Clone(source.Components?.DetailedPickingRanking ?? new DetailedPickingRankingConfiguration()),
                WorkerSnapTime = Clone(source.Components?.WorkerSnapTime ?? new WorkerSnapTimeConfiguration())
            }
        };
    }

    /// <summary>
    /// This is not a plain copy: because it goes through Normalize, a legacy source comes back
    /// migrated and a null section comes back as defaults.
    /// </summary>
    public static PerformanceScreenConfiguration Clone(PerformanceScreenConfiguration source) => Normalize(source);

    /// <summary>
    /// Both sides are normalized first, so a legacy configuration and its migrated form compare
    /// equal. The ranking section is compared only by DefaultSort, and Components.Version is not
    /// compared at all.
    /// </summary>
    public static bool Equivalent(PerformanceScreenConfiguration left, PerformanceScreenConfiguration right)
    {
        left = Normalize(left);
        right = Normalize(right);
        return BaseEquivalent(left.Base, right.Base)
            && CompositionEquivalent(left.Picking, right.Picking)
            && CompositionEquivalent(left.PunnetPacking, right.PunnetPacking)
            && CompositionEquivalent(left.TrayPacking, right.TrayPacking)
            && CompositionEquivalent(left.PieceWork, right.PieceWork)
            && CalculatorEquivalent(left.Components.MiniPieceRateCalculator, right.Components.MiniPieceRateCalculator)
            && left.Components.DetailedPickingRanking.DefaultSort == right.Components.DetailedPickingRanking.DefaultSort
            && SnapTimeEquivalent(left.Components.WorkerSnapTime, right.Components.WorkerSnapTime);
    }

    public static bool CompositionEquivalent(PerformancePageCompositionConfiguration? left, PerformancePageCompositionConfiguration? right)
    {
        // A null composition counts as an empty one, so null equals a composition whose keys are
        // all null and whose lists are empty.
        left ??= new PerformancePageCompositionConfiguration();
        right ??= new PerformancePageCompositionConfiguration();
        // Keys are compared by exact string equality, and action key lists must match in the same
        // order, so [a, b] and [b, a] differ.
        return left.OverviewComponentKey == right.OverviewComponentKey
            && left.SessionSelectorComponentKey == right.SessionSelectorComponentKey
            && left.HeaderComponentKey == right.HeaderComponentKey
            && left.UnitPresenterComponentKey == right.UnitPresenterComponentKey
            && left.RankingComponentKey == right.RankingComponentKey
            && left.ReporterComponentKey == right.ReporterComponentKey
            && SequenceEqual(left.SessionActionComponentKeys, right.SessionActionComponentKeys)
            && SequenceEqual(left.MiniActionComponentKeys, right.MiniActionComponentKeys);
    }

    /// <summary>
    /// Like the calculator, ranking and snap-time overloads below, this copies each property into a
    /// new instance and needs a non-null source, and Normalize substitutes defaults before calling
    /// it.
    /// </summary>
    private static PerformanceBaseConfiguration Clone(PerformanceBaseConfiguration source) => new()
    {
        ShowTimeline = source.ShowTimeline,
        ShowReports = source.ShowReports,
        ShowEmployerFilter = source.ShowEmployerFilter,
        ShowUnitPanel = source.ShowUnitPanel,
        ShowSessionActions = source.ShowSessionActions,
        ShowMiniActions = source.ShowMiniActions,
        StartWithOverview = source.StartWithOverview
    };

    private static MiniPieceRateCalculatorConfiguration Clone(MiniPieceRateCalculatorConfiguration source) => new()
    {
        StartTimeSource = source.StartTimeSource,
        StartTimeAggregation = source.StartTimeAggregation,
        FinishTimeSource = source.FinishTimeSource,
        FinishTimeAggregation = source.FinishTimeAggregation,
        BreakTimeSource = source.BreakTimeSource,
        PayBy = source.PayBy
    };

    private static DetailedPickingRankingConfiguration Clone(DetailedPickingRankingConfiguration source) => new()
    {
        DefaultSort = source.DefaultSort
    };

    private static WorkerSnapTimeConfiguration Clone(WorkerSnapTimeConfiguration source) => new()
    {
        ShowSessionInfo = source.ShowSessionInfo,
        ShowFirstAndLastEvents = source.ShowFirstAndLastEvents,
        StartTimeSource = source.StartTimeSource,
        StartTimeAggregation = source.StartTimeAggregation,
        FinishTimeSource = source.FinishTimeSource,
        FinishTimeAggregation = source.FinishTimeAggregation
    };

    /// <summary>
    /// Checks the same six fields that the calculator Clone copies.
    /// </summary>
    private static bool CalculatorEquivalent(MiniPieceRateCalculatorConfiguration left, MiniPieceRateCalculatorConfiguration right) =>
        left.StartTimeSource == right.StartTimeSource
        && left.StartTimeAggregation == right.StartTimeAggregation
        && left.FinishTimeSource == right.FinishTimeSource
        && left.FinishTimeAggregation == right.FinishTimeAggregation
        && left.BreakTimeSource == right.BreakTimeSource
        && left.PayBy == right.PayBy;

    private static bool SnapTimeEquivalent(WorkerSnapTimeConfiguration left, WorkerSnapTimeConfiguration right) =>
        left.ShowSessionInfo == right.ShowSessionInfo
        && left.ShowFirstAndLastEvents == right.ShowFirstAndLastEvents
        && left.StartTimeSource == right.StartTimeSource
        && left.StartTimeAggregation == right.StartTimeAggregation
        && left.FinishTimeSource == right.FinishTimeSource
        && left.FinishTimeAggregation == right.FinishTimeAggregation;

    /// <summary>
    /// Only Picking is back-filled from the full profile. A null source yields the full picking
    /// composition; otherwise each null key except OverviewComponentKey takes the full default,
    /// while the overview key and both action lists keep their source values. Example: a source
    /// with only ReporterComponentKey set keeps that key and takes the other four keys from the
    /// full defaults.
    /// </summary>
    private static PerformancePageCompositionConfiguration ClonePicking(PerformancePageCompositionConfiguration? source)
    {
        if (source is null)
            return PerformancePageCompositionConfiguration.CreateFullPicking();

        var defaults = PerformancePageCompositionConfiguration.CreateFullPicking();
        var clone = Clone(source);
        clone.SessionSelectorComponentKey ??= defaults.SessionSelectorComponentKey;
        clone.HeaderComponentKey ??= defaults.HeaderComponentKey;
        clone.UnitPresenterComponentKey ??= defaults.UnitPresenterComponentKey;
        clone.RankingComponentKey ??= defaults.RankingComponentKey;
        clone.ReporterComponentKey ??= defaults.ReporterComponentKey;
        return clone;
    }

    /// <summary>
    /// Accepts null, giving a composition with null keys and empty lists. ToList makes new lists,
    /// so edits to the result never reach the source's lists.
    /// </summary>
    private static PerformancePageCompositionConfiguration Clone(PerformancePageCompositionConfiguration? source) => new()
    {
        OverviewComponentKey = source?.OverviewComponentKey,
        SessionSelectorComponentKey = source?.SessionSelectorComponentKey,
        HeaderComponentKey = source?.HeaderComponentKey,
        UnitPresenterComponentKey = source?.UnitPresenterComponentKey,
        RankingComponentKey = source?.RankingComponentKey,
        ReporterComponentKey = source?.ReporterComponentKey,
        SessionActionComponentKeys = source?.SessionActionComponentKeys?.ToList() ?? new List<string>(),
        MiniActionComponentKeys = source?.MiniActionComponentKeys?.ToList() ?? new List<string>()
    };

    private static bool BaseEquivalent(PerformanceBaseConfiguration left, PerformanceBaseConfiguration right) =>
        left.ShowTimeline == right.ShowTimeline
        && left.ShowReports == right.ShowReports
        && left.ShowEmployerFilter == right.ShowEmployerFilter
        && left.ShowUnitPanel == right.ShowUnitPanel
        && left.ShowSessionActions == right.ShowSessionActions
        && left.ShowMiniActions == right.ShowMiniActions
        && left.StartWithOverview == right.StartWithOverview;

    /// <summary>
    /// Null sequences count as empty, and elements are compared one by one in order.
    /// </summary>
    private static bool SequenceEqual(IEnumerable<string>? left, IEnumerable<string>? right)
        => (left ?? Array.Empty<string>()).SequenceEqual(right ?? Array.Empty<string>());
}
