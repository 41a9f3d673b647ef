/*
 * Holds the saved form of a punnet-packing season-performance read. Per-day rows are grouped into
 * three bands: cold history, warm recent and hot today. Each band has its own date range and load
 * time, and a window holds the three bands plus warnings and freshness. Each class's public
 * constructor that takes an IEnumerable turns it into a list and hands off to a constructor that
 * takes a List, which is the one marked for both System.Text.Json and Newtonsoft.Json. The
 * computed properties are left out of serialization. ScannedPunnetBox is a separate scan record
 * that none of the other types here refer to.
 */
using System.Collections.Generic;
using System.Linq;
using Talredex.ReadModels;
using Yummy.Agronomy;

namespace Yummy.Packing.PunnetIssue
{
    /// <summary>
    /// One row of the per-day Punnet-issue season-performance projection.
    /// </summary>
    public record PunnetPackingSeasonPerformanceDay(
        System.DateTime WorkDate,
        int Day,
        string OrgCode,
        string DivisionCode,
        string DivisionName,
        int LocationId,
        string LocationName,
        int ActivityId,
        string ActivityName,
        int? SessionId,
        string SessionTitle,
        int EmployeeId,
        string EmployeeName,
        int ContractorId,
        string ContractorName,
        int? EmployerId,
        int PunnetTypeId,
        string PunnetTypeName,
        string PunnetTypeDetail,
        string OuterContainerName,
        string InnerContainerName,
        decimal KgsPacked,
        decimal OuterCount,
        decimal InnerCount,
        string PayUnitMeasure,
        decimal PayQuantity,
        decimal Rate,
        decimal HoursWorked,
        decimal RawPieceAmount,
        int? PayslipId);

    /// <summary>
    /// One classification slice of a persisted season-performance read.
    /// </summary>
    public class PunnetPackingSeasonPerformanceWindowBand
    {
        /// <summary>
        /// Private, so outside code can only build a band through the public constructors; an
        /// instance made here keeps Rows as null.
        /// </summary>
        private PunnetPackingSeasonPerformanceWindowBand() { }

        /// <summary>
        /// Turns any sequence into a new list with ToList and passes null straight through, so the
        /// List constructor below decides the empty default.
        /// </summary>
        public PunnetPackingSeasonPerformanceWindowBand(
            SeasonWindowBandKind kind,
            System.DateTime startDate,
            System.DateTime endDate,
            System.DateTimeOffset loadedAt,
            IEnumerable<PunnetPackingSeasonPerformanceDay> rows)
            : this(kind, startDate, endDate, loadedAt,
                   rows != null ? rows.ToList() : null)
        { }

        /// <summary>
        /// Both JSON libraries deserialize through this constructor, matching parameter names to
        /// properties, because the property setters are private.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public PunnetPackingSeasonPerformanceWindowBand(
            SeasonWindowBandKind kind,
            System.DateTime startDate,
            System.DateTime endDate,
            System.DateTimeOffset loadedAt,
            List<PunnetPackingSeasonPerformanceDay> rows)
        {
            Kind = kind;
            StartDate = startDate;
            EndDate = endDate;
            LoadedAt = loadedAt;
            // A null list becomes an empty one, so Rows is never null after this constructor. A
            // non-null list is stored by reference, not copied, so later changes the caller makes
            // to it are seen here.
            Rows = rows ?? new List<PunnetPackingSeasonPerformanceDay>();
        }

        public SeasonWindowBandKind Kind { get; private set; }
        public System.DateTime StartDate { get; private set; }
        public System.DateTime EndDate { get; private set; }
        public System.DateTimeOffset LoadedAt { get; private set; }
        public List<PunnetPackingSeasonPerformanceDay> Rows { get; private set; }

        /// <summary>Number of rows in the band, or 0 when there are none.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int RowCount => Rows?.Count ?? 0;

        /// <summary>True when StartDate is on or before EndDate.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool HasRange => StartDate <= EndDate;
    }

    /// <summary>
    /// The persisted read for a Punnet-issue season-performance window.
    /// </summary>
    public class PunnetPackingSeasonPerformanceWindowRead
    {
        /// <summary>
        /// Private, so outside code must use a public constructor; an instance made here leaves the
        /// bands, Warnings and Freshness null.
        /// </summary>
        private PunnetPackingSeasonPerformanceWindowRead() { }

        /// <summary>
        /// Because warnings is optional only in this overload, a call that passes just the six
        /// dates and bands resolves here rather than to the List constructor.
        /// </summary>
        public PunnetPackingSeasonPerformanceWindowRead(
            System.DateTime seasonStartDate,
            System.DateTime seasonEndDate,
            System.DateTimeOffset assembledAt,
            PunnetPackingSeasonPerformanceWindowBand coldHistory,
            PunnetPackingSeasonPerformanceWindowBand warmRecent,
            PunnetPackingSeasonPerformanceWindowBand hotToday,
            IEnumerable<string> warnings = null,
            ReadModelFreshness freshness = null)
            : this(seasonStartDate, seasonEndDate, assembledAt,
                   coldHistory, warmRecent, hotToday,
                   warnings != null ? warnings.ToList() : null, freshness)
        { }

        /// <summary>
        /// The constructor the JSON libraries use. Here warnings must be passed, although it may be
        /// null.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public PunnetPackingSeasonPerformanceWindowRead(
            System.DateTime seasonStartDate,
            System.DateTime seasonEndDate,
            System.DateTimeOffset assembledAt,
            PunnetPackingSeasonPerformanceWindowBand coldHistory,
            PunnetPackingSeasonPerformanceWindowBand warmRecent,
            PunnetPackingSeasonPerformanceWindowBand hotToday,
            List<string> warnings,
            ReadModelFreshness freshness = null)
        {
            SeasonStartDate = seasonStartDate;
            SeasonEndDate = seasonEndDate;
            AssembledAt = assembledAt;
            // The three bands are stored as given with no default, so any of them may be null; the
            // Rows property below skips null bands.
            ColdHistory = coldHistory;
            WarmRecent = warmRecent;
            HotToday = hotToday;
            // A missing warnings list becomes an empty one, so callers can enumerate or add to
            // Warnings without a null check.
            Warnings = warnings ?? new List<string>();
            Freshness = freshness ?? new ReadModelFreshness();
        }

        public System.DateTime SeasonStartDate { get; private set; }
        public System.DateTime SeasonEndDate { get; private set; }
        public System.DateTimeOffset AssembledAt { get; private set; }
        public PunnetPackingSeasonPerformanceWindowBand ColdHistory { get; private set; }
        public PunnetPackingSeasonPerformanceWindowBand WarmRecent { get; private set; }
        public PunnetPackingSeasonPerformanceWindowBand HotToday { get; private set; }
        public List<string> Warnings { get; private set; }

        /// <summary>
        /// Freshness disclosure for the window; a default instance is used when none is given.
        /// </summary>
        public ReadModelFreshness Freshness { get; private set; }

        /// <summary>Rows of the cold, warm and hot bands in that order; missing bands contribute none.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<PunnetPackingSeasonPerformanceDay> Rows =>
            (ColdHistory?.Rows.AsEnumerable() ?? System.Linq.Enumerable.Empty<PunnetPackingSeasonPerformanceDay>())
            .Concat(WarmRecent?.Rows.AsEnumerable() ?? System.Linq.Enumerable.Empty<PunnetPackingSeasonPerformanceDay>())
            .Concat(HotToday?.Rows.AsEnumerable() ?? System.Linq.Enumerable.Empty<PunnetPackingSeasonPerformanceDay>());
    }

    /// <summary>
    /// A slimmed-down Punnet-scan record.
    /// </summary>
    public class ScannedPunnetBox
    {
        /// <summary>
        /// All values are stored as given, with no checks on range or sign.
        /// </summary>
        public ScannedPunnetBox(int employeeId, int sequenceNo, System.DateTimeOffset scanDate, int qty, int punnetTypeId)
        {
            EmployeeId = employeeId;
            SequenceNo = sequenceNo;
            ScanDate = scanDate;
            Qty = qty;
            PunnetTypeId = punnetTypeId;
        }

        public int EmployeeId { get; private set; }
        public int SequenceNo { get; private set; }
        public System.DateTimeOffset ScanDate { get; private set; }
        public int Qty { get; private set; }
        public int PunnetTypeId { get; private set; }
    }
}
