/*
 * Defines JSON read models for a harvest season's block-unit production, split into three bands of
 * daily rows, plus per-week measurement records. A season read holds a cold, a warm and a hot
 * band, and its Rows property chains them into one sequence. Each class has a private
 * parameterless constructor and a constructor marked for both System.Text.Json and
 * Newtonsoft.Json. The marked constructors replace null collections with empty lists, so callers
 * can enumerate without null checks. Derived properties are excluded from both serializers and are
 * recomputed on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Yummy.Agronomy
{
    public class BlockUnitProductionSeasonWindowBand
    {
        /// <summary>
        /// Leaves Rows null, which is why RowCount guards against a null list.
        /// </summary>
        private BlockUnitProductionSeasonWindowBand()
        {
        }

        /// <summary>
        /// Overload that copies any sequence into a list before delegating. A null sequence stays
        /// null here and becomes an empty list in the attributed constructor.
        /// </summary>
        public BlockUnitProductionSeasonWindowBand(
            SeasonWindowBandKind kind,
            DateTime startDate,
            DateTime endDate,
            DateTimeOffset loadedAt,
            IEnumerable<BlockUnitProductionDay> rows)
            : this(kind, startDate, endDate, loadedAt, rows?.ToList())
        {
        }

        /// <summary>
        /// Both JSON libraries bind to this constructor when deserializing. Dates are stored as
        /// given; their order is reported by HasRange rather than enforced.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        [JsonConstructor]
        public BlockUnitProductionSeasonWindowBand(
            SeasonWindowBandKind kind,
            DateTime startDate,
            DateTime endDate,
            DateTimeOffset loadedAt,
            List<BlockUnitProductionDay> rows)
        {
            Kind = kind;
            StartDate = startDate;
            EndDate = endDate;
            LoadedAt = loadedAt;
            Rows = rows ?? new List<BlockUnitProductionDay>();
        }

        public SeasonWindowBandKind Kind { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public DateTimeOffset LoadedAt { get; private set; }
        public List<BlockUnitProductionDay> Rows { get; private set; }

        /// <summary>
        /// Returns zero instead of throwing when Rows is null, as it is after the private
        /// parameterless constructor.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public int RowCount => Rows?.Count ?? 0;
        /// <summary>
        /// True when StartDate is on or before EndDate, so equal dates count as a range. A start
        /// after the end, such as 5 March to 1 March, yields false.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public bool HasRange => StartDate <= EndDate;
    }

    /// <summary>
    /// One season's read: three bands plus the time it was assembled, any warnings and optional
    /// metadata.
    /// </summary>
    public class BlockUnitProductionSeasonWindowRead
    {
        private BlockUnitProductionSeasonWindowRead()
        {
        }

        /// <summary>
        /// Here warnings is optional, but in the attributed constructor it is not. A call with only
        /// the six required values therefore resolves to this overload, which copies the warnings
        /// into a list and forwards.
        /// </summary>
        public BlockUnitProductionSeasonWindowRead(
            DateTime seasonStartDate,
            DateTime seasonEndDate,
            DateTimeOffset assembledAt,
            BlockUnitProductionSeasonWindowBand coldHistory,
            BlockUnitProductionSeasonWindowBand warmRecent,
            BlockUnitProductionSeasonWindowBand hotToday,
            IEnumerable<string> warnings = null,
            HarvestSeasonWindowMetadata metadata = null)
            : this(
                seasonStartDate,
                seasonEndDate,
                assembledAt,
                coldHistory,
                warmRecent,
                hotToday,
                warnings?.ToList(),
                metadata)
        {
        }

        [System.Text.Json.Serialization.JsonConstructor]
        [JsonConstructor]
        public BlockUnitProductionSeasonWindowRead(
            DateTime seasonStartDate,
            DateTime seasonEndDate,
            DateTimeOffset assembledAt,
            BlockUnitProductionSeasonWindowBand coldHistory,
            BlockUnitProductionSeasonWindowBand warmRecent,
            BlockUnitProductionSeasonWindowBand hotToday,
            List<string> warnings,
            HarvestSeasonWindowMetadata metadata = null)
        {
            SeasonStartDate = seasonStartDate;
            SeasonEndDate = seasonEndDate;
            AssembledAt = assembledAt;
            ColdHistory = coldHistory;
            WarmRecent = warmRecent;
            HotToday = hotToday;
            // Null warnings become an empty list so callers can iterate, while Metadata and any
            // band may remain null.
            Warnings = warnings ?? new List<string>();
            Metadata = metadata;
        }

        public DateTime SeasonStartDate { get; private set; }
        public DateTime SeasonEndDate { get; private set; }
        public DateTimeOffset AssembledAt { get; private set; }
        public BlockUnitProductionSeasonWindowBand ColdHistory { get; private set; }
        public BlockUnitProductionSeasonWindowBand WarmRecent { get; private set; }
        public BlockUnitProductionSeasonWindowBand HotToday { get; private set; }
        public List<string> Warnings { get; private set; }
        public HarvestSeasonWindowMetadata Metadata { get; private set; }

        /// <summary>
        /// Yields cold rows, then warm, then hot, and a null band contributes nothing. The sequence
        /// is rebuilt lazily on each enumeration and is neither sorted nor deduplicated, so a day
        /// present in two bands appears twice.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public IEnumerable<BlockUnitProductionDay> Rows =>
            (ColdHistory?.Rows.AsEnumerable() ?? Enumerable.Empty<BlockUnitProductionDay>())
            .Concat(WarmRecent?.Rows.AsEnumerable() ?? Enumerable.Empty<BlockUnitProductionDay>())
            .Concat(HotToday?.Rows.AsEnumerable() ?? Enumerable.Empty<BlockUnitProductionDay>());
    }

    /// <summary>
    /// Measurements for the cold part of a season: its date range, when it was measured and one row
    /// per week.
    /// </summary>
    public class HarvestSeasonWindowColdWeekComparison
    {
        private HarvestSeasonWindowColdWeekComparison()
        {
        }

        [System.Text.Json.Serialization.JsonConstructor]
        [JsonConstructor]
        public HarvestSeasonWindowColdWeekComparison(
            DateTime seasonStartDate,
            DateTime seasonEndDate,
            DateTime coldStartDate,
            DateTime coldEndDate,
            DateTimeOffset measuredAt,
            List<HarvestSeasonWindowColdWeekComparisonRow> weeks)
        {
            SeasonStartDate = seasonStartDate;
            SeasonEndDate = seasonEndDate;
            ColdStartDate = coldStartDate;
            ColdEndDate = coldEndDate;
            MeasuredAt = measuredAt;
            // Null weeks become an empty list.
            Weeks = weeks ?? new List<HarvestSeasonWindowColdWeekComparisonRow>();
        }

        public DateTime SeasonStartDate { get; private set; }
        public DateTime SeasonEndDate { get; private set; }
        public DateTime ColdStartDate { get; private set; }
        public DateTime ColdEndDate { get; private set; }
        public DateTimeOffset MeasuredAt { get; private set; }
        public List<HarvestSeasonWindowColdWeekComparisonRow> Weeks { get; private set; }
    }

    /// <summary>
    /// One week's figures for the field and block-unit reads: row counts, SQL, cache-miss and
    /// cache-hit times in milliseconds (long), and serialized, gzip and Brotli sizes in bytes
    /// (int).
    /// </summary>
    public class HarvestSeasonWindowColdWeekComparisonRow
    {
        private HarvestSeasonWindowColdWeekComparisonRow()
        {
        }

        [System.Text.Json.Serialization.JsonConstructor]
        [JsonConstructor]
        public HarvestSeasonWindowColdWeekComparisonRow(
            int year,
            int week,
            DateTime startDate,
            DateTime endDate,
            int fieldRows,
            int blockUnitRows,
            long fieldSqlMilliseconds,
            long blockUnitSqlMilliseconds,
            long fieldCacheMissMilliseconds,
            long blockUnitCacheMissMilliseconds,
            long fieldCacheHitMilliseconds,
            long blockUnitCacheHitMilliseconds,
            int fieldSerializedBytes,
            int blockUnitSerializedBytes,
            int fieldGzipBytes,
            int blockUnitGzipBytes,
            int fieldBrotliBytes,
            int blockUnitBrotliBytes)
        {
            Year = year;
            Week = week;
            StartDate = startDate;
            EndDate = endDate;
            FieldRows = fieldRows;
            BlockUnitRows = blockUnitRows;
            FieldSqlMilliseconds = fieldSqlMilliseconds;
            BlockUnitSqlMilliseconds = blockUnitSqlMilliseconds;
            FieldCacheMissMilliseconds = fieldCacheMissMilliseconds;
            BlockUnitCacheMissMilliseconds = blockUnitCacheMissMilliseconds;
            FieldCacheHitMilliseconds = fieldCacheHitMilliseconds;
            BlockUnitCacheHitMilliseconds = blockUnitCacheHitMilliseconds;
            FieldSerializedBytes = fieldSerializedBytes;
            BlockUnitSerializedBytes = blockUnitSerializedBytes;
            FieldGzipBytes = fieldGzipBytes;
            BlockUnitGzipBytes = blockUnitGzipBytes;
            FieldBrotliBytes = fieldBrotliBytes;
            BlockUnitBrotliBytes = blockUnitBrotliBytes;
        }

        public int Year { get; private set; }
        public int Week { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public int FieldRows { get; private set; }
        public int BlockUnitRows { get; private set; }
        public long FieldSqlMilliseconds { get; private set; }
        public long BlockUnitSqlMilliseconds { get; private set; }
        public long FieldCacheMissMilliseconds { get; private set; }
        public long BlockUnitCacheMissMilliseconds { get; private set; }
        public long FieldCacheHitMilliseconds { get; private set; }
        public long BlockUnitCacheHitMilliseconds { get; private set; }
        public int FieldSerializedBytes { get; private set; }
        public int BlockUnitSerializedBytes { get; private set; }
        public int FieldGzipBytes { get; private set; }
        public int BlockUnitGzipBytes { get; private set; }
        public int FieldBrotliBytes { get; private set; }
        public int BlockUnitBrotliBytes { get; private set; }
    }

}
