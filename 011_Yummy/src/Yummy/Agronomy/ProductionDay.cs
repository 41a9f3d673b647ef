/*
 * Holds daily production records. BlockUnitProductionDay covers one block and unit on one day,
 * with its location, cultivar, division and container details and its quantities.
 * FieldProductionDay holds a field's total and rubbish weight for a day. FieldProductionDay also
 * supplies the FusionCache entry options for caching these rows, chosen by whether the data is
 * historical, from the current season or from today.
 */
using System;
using System.Text.Json.Serialization;
using ZiggyCreatures.Caching.Fusion;
using Yummy.App;

namespace Yummy.Agronomy
{
    /// <summary>
    /// Values are stored as given: Day is not derived from WorkDate, and Kgs, ContainerCount,
    /// FullTrayCount and InnerCount are not checked against each other, so callers must supply
    /// consistent values.
    /// </summary>
    public class BlockUnitProductionDay
    {
        private BlockUnitProductionDay()
        {
        }

        public BlockUnitProductionDay(
            DateTime workDate,
            int day,
            string orgCode,
            int? locationId,
            string locationName,
            int blockId,
            string blockName,
            int fieldNumber,
            Guid cultivarGuid,
            string cultivarName,
            string divisionCode,
            string divisionName,
            int unitId,
            string unitName,
            string unitDetail,
            string outerContainerName,
            bool isRubbish,
            decimal kgs,
            decimal containerCount,
            decimal fullTrayCount,
            decimal innerCount)
        {
            WorkDate = workDate;
            Day = day;
            OrgCode = orgCode;
            LocationId = locationId;
            LocationName = locationName;
            BlockId = blockId;
            BlockName = blockName;
            FieldNumber = fieldNumber;
            CultivarGuid = cultivarGuid;
            CultivarName = cultivarName;
            DivisionCode = divisionCode;
            DivisionName = divisionName;
            UnitId = unitId;
            UnitName = unitName;
            UnitDetail = unitDetail;
            OuterContainerName = outerContainerName;
            IsRubbish = isRubbish;
            Kgs = kgs;
            ContainerCount = containerCount;
            FullTrayCount = fullTrayCount;
            InnerCount = innerCount;
        }

        public DateTime WorkDate { get; private set; }

        public int Day { get; private set; }

        public string OrgCode { get; private set; }

        public int? LocationId { get; private set; }

        public string LocationName { get; private set; }

        public int BlockId { get; private set; }

        public string BlockName { get; private set; }

        public int FieldNumber { get; private set; }

        public Guid CultivarGuid { get; private set; }

        public string CultivarName { get; private set; }

        public string DivisionCode { get; private set; }

        public string DivisionName { get; private set; }

        public int UnitId { get; private set; }

        public string UnitName { get; private set; }

        public string UnitDetail { get; private set; }

        public string OuterContainerName { get; private set; }

        public bool IsRubbish { get; private set; }

        public decimal Kgs { get; private set; }

        public decimal ContainerCount { get; private set; }

        public decimal FullTrayCount { get; private set; }

        public decimal InnerCount { get; private set; }
    }

    /// <summary>
    /// This is 3 values for 1 field on 1 day.
    /// Used to sum up the kgs PACKED of a given field, per day.
    /// Do not use inside sprocs that process a decent amount
    /// of data.
    /// </summary>
    public class FieldProductionDay
    {
        private FieldProductionDay()
        {
        }

        /// <summary>
        /// Weights are stored as given, and nothing keeps RubbishWeight at or below Weight.
        /// </summary>
        public FieldProductionDay(int day, int fieldNumber, double weight, double rubbishWeight)
        {
            Day = day;
            FieldNumber = fieldNumber;
            Weight = weight;
            RubbishWeight = rubbishWeight;
        }

        public int Day { get; private set; }

        public int FieldNumber { get; private set; }

        public double Weight { get; private set; }

        public double RubbishWeight { get; private set; }

        /// <summary>
        /// Packable weight is weight minus rubbish weight.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public double PackableWeight => Weight - RubbishWeight;

        /// <summary>
        /// Each read calls FusionCacheIntentOptions again rather than reusing a stored instance;
        /// season data maps to the historical-aggregate intent.
        /// </summary>
        public static FusionCacheEntryOptions SeasonCacheOptions
            => FusionCacheIntentOptions.HistoricalAggregateRead();

        /// <summary>
        /// Current-season data maps to the recent-operational intent, fetched again on each read.
        /// </summary>
        public static FusionCacheEntryOptions CurrentSeasonCacheOptions
            => FusionCacheIntentOptions.RecentOperationalRead();

        /// <summary>
        /// Current-day data maps to the live-operational intent, fetched again on each read.
        /// </summary>
        public static FusionCacheEntryOptions CurrentDayCacheOptions
            => FusionCacheIntentOptions.LiveOperationalRead();
    }
}
