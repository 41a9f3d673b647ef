/*
 * Protobuf-net contracts describe what the performance screen shows: top-level visibility flags,
 * per-activity page layouts that choose components by string key, and settings for shared
 * components. Nested objects are written as sub-messages. When a field is absent from a message,
 * the property keeps its initialiser, so a property initialiser acts as the value after reading.
 * IsRequired on the flags and DefaultValue on the enums keep write and read consistent with those
 * initialisers.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Yummy.App
{
    [ProtoContract]
    public class PerformanceScreenConfiguration
    {
        /// <summary>
        /// Protobuf-net omits an int equal to zero, so a Version of 0 is not written and reads back
        /// as 2.
        /// </summary>
        [ProtoMember(1)]
        public int Version { get; set; } = 2;

        [ProtoMember(2)]
        public PerformancePickingProfile? PickingProfile { get; set; }

        /// <summary>
        /// Protobuf-net skips a false bool unless IsRequired is set, and on read the initialiser
        /// would turn it back into true. IsRequired makes false survive a round trip. The same
        /// holds for every flag below that defaults to true.
        /// </summary>
        [ProtoMember(3, IsRequired = true)]
        public bool ShowTimeline { get; set; } = true;

        [ProtoMember(4, IsRequired = true)]
        public bool ShowReports { get; set; } = true;

        [ProtoMember(5, IsRequired = true)]
        public bool ShowEmployerFilter { get; set; } = true;

        [ProtoMember(6, IsRequired = true)]
        public bool ShowUnitPanel { get; set; } = true;

        [ProtoMember(7, IsRequired = true)]
        public bool ShowSessionActions { get; set; } = true;

        [ProtoMember(8, IsRequired = true)]
        public bool ShowMiniActions { get; set; } = true;

        /// <summary>
        /// This defaults to false, so IsRequired only makes the false value explicit on the wire.
        /// </summary>
        [ProtoMember(9, IsRequired = true)]
        public bool StartWithOverview { get; set; }

        /// <summary>
        /// Starts as a new instance, so Base is never null after construction or after reading a
        /// message without field 10. It repeats the seven flags above under field numbers 1 to 7.
        /// </summary>
        [ProtoMember(10)]
        public PerformanceBaseConfiguration Base { get; set; } = new PerformanceBaseConfiguration();

        /// <summary>
        /// The four layouts stay null unless they are set or present in the message. Readers must
        /// handle null.
        /// </summary>
        [ProtoMember(11)]
        public PerformancePageCompositionConfiguration? Picking { get; set; }

        [ProtoMember(12)]
        public PerformancePageCompositionConfiguration? PunnetPacking { get; set; }

        [ProtoMember(13)]
        public PerformancePageCompositionConfiguration? TrayPacking { get; set; }

        [ProtoMember(14)]
        public PerformancePageCompositionConfiguration? PieceWork { get; set; }

        [ProtoMember(15)]
        public PerformanceSharedComponentConfiguration Components { get; set; } = new PerformanceSharedComponentConfiguration();
    }

    [ProtoContract]
    public class PerformanceBaseConfiguration
    {
        [ProtoMember(1, IsRequired = true)]
        public bool ShowTimeline { get; set; } = true;

        [ProtoMember(2, IsRequired = true)]
        public bool ShowReports { get; set; } = true;

        [ProtoMember(3, IsRequired = true)]
        public bool ShowEmployerFilter { get; set; } = true;

        [ProtoMember(4, IsRequired = true)]
        public bool ShowUnitPanel { get; set; } = true;

        [ProtoMember(5, IsRequired = true)]
        public bool ShowSessionActions { get; set; } = true;

        [ProtoMember(6, IsRequired = true)]
        public bool ShowMiniActions { get; set; } = true;

        [ProtoMember(7, IsRequired = true)]
        public bool StartWithOverview { get; set; }
    }

    [ProtoContract]
    public class PerformancePageCompositionConfiguration
    {
        [ProtoMember(1)]
        public string? OverviewComponentKey { get; set; }

        [ProtoMember(2)]
        public string? SessionSelectorComponentKey { get; set; }

        [ProtoMember(3)]
        public string? HeaderComponentKey { get; set; }

        [ProtoMember(4)]
        public string? UnitPresenterComponentKey { get; set; }

        [ProtoMember(5)]
        public string? RankingComponentKey { get; set; }

        [ProtoMember(6)]
        public string? ReporterComponentKey { get; set; }

        /// <summary>
        /// Protobuf-net adds received items to the existing list. Because each new object starts
        /// with an empty list, items are not doubled. An empty list writes nothing and reads back
        /// as the empty initialiser.
        /// </summary>
        [ProtoMember(7)]
        public List<string>? SessionActionComponentKeys { get; set; } = new();

        [ProtoMember(8)]
        public List<string>? MiniActionComponentKeys { get; set; } = new();

        /// <summary>
        /// Fills all six component slots and adds four session actions and three mini actions.
        /// </summary>
        public static PerformancePageCompositionConfiguration CreateFullPicking() => new()
        {
            OverviewComponentKey = "overview.picking",
            SessionSelectorComponentKey = "sessions.picking",
            HeaderComponentKey = "header.picking-stats",
            UnitPresenterComponentKey = "units.rate-approval",
            RankingComponentKey = "ranking.picking-detailed",
            ReporterComponentKey = "reporter.picking-pay",
            SessionActionComponentKeys = new List<string>
            {
                "action.manual-picks",
                "action.pick-history",
                "action.block-variety",
                "action.piece-rate-calculator"
            },
            MiniActionComponentKeys = new List<string>
            {
                "action.worker-snap-time",
                "action.worker-performance-records",
                "action.transfer-picking-worker-records"
            }
        };

        /// <summary>
        /// Leaves OverviewComponentKey null. Uses the basic header, totals and simple ranking, with
        /// two session actions and one mini action.
        /// </summary>
        public static PerformancePageCompositionConfiguration CreateSimplifiedPicking() => new()
        {
            SessionSelectorComponentKey = "sessions.picking",
            HeaderComponentKey = "header.basic",
            UnitPresenterComponentKey = "units.totals",
            RankingComponentKey = "ranking.picking-simple",
            ReporterComponentKey = "reporter.picking-basic",
            SessionActionComponentKeys = new List<string>
            {
                "action.manual-picks",
                "action.pick-history"
            },
            MiniActionComponentKeys = new List<string>
            {
                "action.worker-performance-records"
            }
        };
    }

    [ProtoContract]
    public class PerformanceSharedComponentConfiguration
    {
        /// <summary>
        /// As with the screen Version, a value of 0 is not written and reads back as 1.
        /// </summary>
        [ProtoMember(1)]
        public int Version { get; set; } = 1;

        /// <summary>
        /// Each component setting starts as a new instance, so it stays non-null when its field is
        /// missing.
        /// </summary>
        [ProtoMember(2)]
        public MiniPieceRateCalculatorConfiguration MiniPieceRateCalculator { get; set; } = new();

        [ProtoMember(3)]
        public DetailedPickingRankingConfiguration DetailedPickingRanking { get; set; } = new();

        [ProtoMember(4)]
        public WorkerSnapTimeConfiguration WorkerSnapTime { get; set; } = new();
    }

    [ProtoContract]
    public class WorkerSnapTimeConfiguration
    {
        [ProtoMember(1, IsRequired = true)]
        public bool ShowSessionInfo { get; set; } = true;

        [ProtoMember(2, IsRequired = true)]
        public bool ShowFirstAndLastEvents { get; set; }

        /// <summary>
        /// DefaultValue matches the initialiser, so a WorkerTimes value is skipped on write and
        /// restored by the initialiser on read. If one of the two changes without the other, that
        /// value stops surviving a round trip. The same pairing applies to the other three enums
        /// here and to those in MiniPieceRateCalculatorConfiguration.
        /// </summary>
        [ProtoMember(3)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeSource.WorkerTimes)]
        public MiniPieceRateTimeSource StartTimeSource { get; set; } = MiniPieceRateTimeSource.WorkerTimes;

        [ProtoMember(4)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeAggregation.Average)]
        public MiniPieceRateTimeAggregation StartTimeAggregation { get; set; } = MiniPieceRateTimeAggregation.Average;

        [ProtoMember(5)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeSource.WorkerTimes)]
        public MiniPieceRateTimeSource FinishTimeSource { get; set; } = MiniPieceRateTimeSource.WorkerTimes;

        [ProtoMember(6)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeAggregation.Average)]
        public MiniPieceRateTimeAggregation FinishTimeAggregation { get; set; } = MiniPieceRateTimeAggregation.Average;
    }

    [ProtoContract]
    public class DetailedPickingRankingConfiguration
    {
        /// <summary>
        /// With no DefaultValue, the enum member equal to zero is omitted on write and reads back
        /// as zero, because the property starts at zero. PayBy below behaves the same way.
        /// </summary>
        [ProtoMember(1)]
        public PickingRankingDefaultSort DefaultSort { get; set; }
    }

    [ProtoContract]
    public class MiniPieceRateCalculatorConfiguration
    {
        [ProtoMember(1)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeSource.WorkerTimes)]
        public MiniPieceRateTimeSource StartTimeSource { get; set; } = MiniPieceRateTimeSource.WorkerTimes;

        [ProtoMember(2)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeAggregation.Average)]
        public MiniPieceRateTimeAggregation StartTimeAggregation { get; set; } = MiniPieceRateTimeAggregation.Average;

        [ProtoMember(3)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeSource.WorkerTimes)]
        public MiniPieceRateTimeSource FinishTimeSource { get; set; } = MiniPieceRateTimeSource.WorkerTimes;

        [ProtoMember(4)]
        [System.ComponentModel.DefaultValue(MiniPieceRateTimeAggregation.Average)]
        public MiniPieceRateTimeAggregation FinishTimeAggregation { get; set; } = MiniPieceRateTimeAggregation.Average;

        /// <summary>
        /// The default here is WorkerTimesMedian, and its DefaultValue uses the same member so that
        /// it round-trips.
        /// </summary>
        [ProtoMember(5)]
        [System.ComponentModel.DefaultValue(MiniPieceRateBreakSource.WorkerTimesMedian)]
        public MiniPieceRateBreakSource BreakTimeSource { get; set; } = MiniPieceRateBreakSource.WorkerTimesMedian;

        [ProtoMember(6)]
        public MiniPieceRatePayBy PayBy { get; set; }
    }
}
