/*
 * Defines the JSON read model for a harvest-season curve, split into three bands of
 * FieldProductionDay rows: cold history, warm recent and hot today. HarvestSeasonWindowRead holds
 * the season range, the three bands, any warnings and optional metadata, and its Rows property
 * joins the band rows in that order. The metadata reports status, the dates tied to each band,
 * whether a refresh is running, and an optional progress snapshot. Each type has a constructor
 * marked for both System.Text.Json and Newtonsoft.Json, so either serializer can rebuild it
 * through that constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Yummy.Agronomy
{
    /// <summary>
    /// The band dates held here are stored as given, and nothing here checks them against the
    /// bands' own StartDate and EndDate.
    /// </summary>
    public class HarvestSeasonWindowMetadata
    {
        private HarvestSeasonWindowMetadata()
        {
        }

        /// <summary>
        /// Both serializers match JSON properties to these parameters by name, so a parameter
        /// renamed away from its property name is no longer filled on read.
        /// </summary>
        [JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public HarvestSeasonWindowMetadata(
            HarvestSeasonWindowReadStatus status,
            DateTimeOffset generatedAt,
            DateTime? coldCompleteThroughDate,
            DateTime? warmWindowStartDate,
            DateTime? warmWindowEndDate,
            DateTime? hotDate,
            bool refreshInProgress,
            string statusMessage,
            HarvestSeasonWindowProgress progress = null)
        {
            Status = status;
            GeneratedAt = generatedAt;
            ColdCompleteThroughDate = coldCompleteThroughDate;
            WarmWindowStartDate = warmWindowStartDate;
            WarmWindowEndDate = warmWindowEndDate;
            HotDate = hotDate;
            RefreshInProgress = refreshInProgress;
            StatusMessage = statusMessage;
            // Progress is optional and stays null when no snapshot is given.
            Progress = progress;
        }

        public HarvestSeasonWindowReadStatus Status { get; private set; }

        public DateTimeOffset GeneratedAt { get; private set; }

        public DateTime? ColdCompleteThroughDate { get; private set; }

        public DateTime? WarmWindowStartDate { get; private set; }

        public DateTime? WarmWindowEndDate { get; private set; }

        public DateTime? HotDate { get; private set; }

        public bool RefreshInProgress { get; private set; }

        public string StatusMessage { get; private set; }

        public HarvestSeasonWindowProgress Progress { get; private set; }
    }

    public class HarvestSeasonWindowProgress
    {
        private HarvestSeasonWindowProgress()
        {
        }

        /// <summary>
        /// Values are stored as given; PercentComplete is not derived from CompletedSteps and
        /// TotalSteps, and nothing here keeps them consistent.
        /// </summary>
        [JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public HarvestSeasonWindowProgress(
            DateTimeOffset updatedAt,
            string stage,
            int percentComplete,
            int completedSteps,
            int totalSteps,
            int recommendedPollSeconds,
            string message)
        {
            UpdatedAt = updatedAt;
            Stage = stage;
            PercentComplete = percentComplete;
            CompletedSteps = completedSteps;
            TotalSteps = totalSteps;
            RecommendedPollSeconds = recommendedPollSeconds;
            Message = message;
        }

        public DateTimeOffset UpdatedAt { get; private set; }

        public string Stage { get; private set; }

        public int PercentComplete { get; private set; }

        public int CompletedSteps { get; private set; }

        public int TotalSteps { get; private set; }

        public int RecommendedPollSeconds { get; private set; }

        public string Message { get; private set; }
    }

    public class HarvestSeasonWindowBand
    {
        private HarvestSeasonWindowBand()
        {
        }

        /// <summary>
        /// Copies any sequence into a new list and chains to the List overload. Passing a
        /// List&lt;FieldProductionDay&gt; directly picks the other overload instead, which keeps
        /// that same list.
        /// </summary>
        public HarvestSeasonWindowBand(
            SeasonWindowBandKind kind,
            DateTime startDate,
            DateTime endDate,
            DateTimeOffset loadedAt,
            IEnumerable<FieldProductionDay> rows)
            : this(kind, startDate, endDate, loadedAt, rows?.ToList())
        {
        }

        [JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public HarvestSeasonWindowBand(
            SeasonWindowBandKind kind,
            DateTime startDate,
            DateTime endDate,
            DateTimeOffset loadedAt,
            List<FieldProductionDay> rows)
        {
            Kind = kind;
            StartDate = startDate;
            EndDate = endDate;
            LoadedAt = loadedAt;
            // Stores the given list itself, so later changes the caller makes to it show in the
            // band; null becomes an empty list.
            Rows = rows ?? new List<FieldProductionDay>();
        }

        public SeasonWindowBandKind Kind { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        public DateTimeOffset LoadedAt { get; private set; }

        public List<FieldProductionDay> Rows { get; private set; }

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int RowCount => Rows?.Count ?? 0;

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool HasRange => StartDate <= EndDate;
    }

    /// <summary>
    /// Assembled read model for the harvest-season curve.
    /// Callers own policy; this type owns the stable response shape.
    /// </summary>
    public class HarvestSeasonWindowRead
    {
        private HarvestSeasonWindowRead()
        {
        }

        /// <summary>
        /// Copies the warnings into a new list before chaining. The constructor below keeps the
        /// list it is given and turns null into an empty list.
        /// </summary>
        public HarvestSeasonWindowRead(
            DateTime seasonStartDate,
            DateTime seasonEndDate,
            DateTimeOffset assembledAt,
            HarvestSeasonWindowBand coldHistory,
            HarvestSeasonWindowBand warmRecent,
            HarvestSeasonWindowBand hotToday,
            IEnumerable<string> warnings = null,
            HarvestSeasonWindowMetadata metadata = null)
            : this(
                seasonStartDate: seasonStartDate,
                seasonEndDate: seasonEndDate,
                assembledAt: assembledAt,
                coldHistory: coldHistory,
                warmRecent: warmRecent,
                hotToday: hotToday,
                warnings: warnings?.ToList(),
                metadata: metadata)
        {
        }

        [JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public HarvestSeasonWindowRead(
            DateTime seasonStartDate,
            DateTime seasonEndDate,
            DateTimeOffset assembledAt,
            HarvestSeasonWindowBand coldHistory,
            HarvestSeasonWindowBand warmRecent,
            HarvestSeasonWindowBand hotToday,
            List<string> warnings,
            HarvestSeasonWindowMetadata metadata = null)
        {
            SeasonStartDate = seasonStartDate;
            SeasonEndDate = seasonEndDate;
            AssembledAt = assembledAt;
            // Any band may be null, and Rows below skips a null band rather than failing.
            ColdHistory = coldHistory;
            WarmRecent = warmRecent;
            HotToday = hotToday;
            Warnings = warnings ?? new List<string>();
            Metadata = metadata;
        }

        public DateTime SeasonStartDate { get; private set; }

        public DateTime SeasonEndDate { get; private set; }

        public DateTimeOffset AssembledAt { get; private set; }

        public HarvestSeasonWindowBand ColdHistory { get; private set; }

        public HarvestSeasonWindowBand WarmRecent { get; private set; }

        public HarvestSeasonWindowBand HotToday { get; private set; }

        public List<string> Warnings { get; private set; }

        public HarvestSeasonWindowMetadata Metadata { get; private set; }

        /// <summary>
        /// A deferred join of cold, then warm, then hot rows, read from the bands each time it is
        /// enumerated, so it reflects the lists as they are at that moment. Example: 10 cold, 3
        /// warm and 1 hot rows enumerate as 14, cold first. Both serializers ignore it, so the rows
        /// are not written twice.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<FieldProductionDay> Rows
            => (ColdHistory?.Rows.AsEnumerable() ?? Enumerable.Empty<FieldProductionDay>())
            .Concat(WarmRecent?.Rows.AsEnumerable() ?? Enumerable.Empty<FieldProductionDay>())
            .Concat(HotToday?.Rows.AsEnumerable() ?? Enumerable.Empty<FieldProductionDay>());
    }
}
