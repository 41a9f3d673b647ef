using System.Linq;
using System.Text.Json.Serialization;

namespace Yummy.Picking.Crunch;

/// <summary>
/// Aggregated seasonal statistics for a single picking block.
/// </summary>
/// <remarks>
/// This type stores parallel per-work-day collections rather than a single list of
/// combined entries. Index i across all collections refers to one work day (DateOnly).
/// </remarks>
/// <param name="Season">The season year.</param>
/// <param name="BlockId">The unique block identifier.</param>
/// <param name="FieldNumber">The field number.</param>
/// <param name="BlockName">The block name.</param>
/// <param name="PlantCount">The total plant count.</param>
/// <param name="CultivarName">The cultivar name.</param>
/// <param name="Nursery">The nursery name.</param>
/// <param name="BlockGroup">The block group name.</param>
/// <param name="OrgCode">The organisation code.</param>
/// <param name="DivisionCode">The division code.</param>
/// <param name="DivisionName">The division name.</param>
/// <param name="LocationName">The location name.</param>
/// <param name="ActivityName">The activity type.</param>
/// <param name="GeneratedAt">When these statistics were generated.</param>
/// <param name="WorkDatesList">
/// Work days, each entry corresponds to one work day.
/// </param>
/// <param name="HoursWorkedList">Hours worked per work day. Should not be null.</param>
/// <param name="WorkerCountList">Worker counts per work day. Should not be null.</param>
/// <param name="UnitsList">Per-unit cost data per work day. Should not be null.</param>
/// <param name="KgsPickedList">Gross kilograms picked per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
/// <param name="GoodKgsList">Kilograms suitable for sale per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
/// <param name="RubbishKgsList">Kilograms rejected per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
/// <param name="OuterCountList">Outer container count per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
/// <param name="InnerCountList">Inner container count per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
/// <param name="CostList">Total labour cost per work day. Syncs with <see cref="WorkDatesList"/>. Should not be null.</param>
public record BlockStatsSeason(
    int Season,
    int BlockId,
    int FieldNumber,
    string BlockName,
    int PlantCount,
    string CultivarName,
    string Nursery,
    string BlockGroup,
    string OrgCode,
    string DivisionCode,
    string DivisionName,
    string LocationName,
    string ActivityName,
    DateTimeOffset GeneratedAt,
    List<DateOnly> WorkDatesList,
    List<decimal> HoursWorkedList,
    List<int> WorkerCountList,
    List<PickUnitCost[]> UnitsList,
    List<decimal> KgsPickedList,
    List<decimal> GoodKgsList,
    List<decimal> RubbishKgsList,
    List<decimal> OuterCountList,
    List<decimal> InnerCountList,
    List<decimal> CostList
)
{
    #region Cumulative Calculations
    /// <summary>Total hours worked across all sessions.</summary>
    [JsonIgnore]
    public decimal HoursWorked => HoursWorkedList.Sum();

    /// <summary>Total kilograms suitable for sale across all sessions.</summary>
    [JsonIgnore]
    public decimal GoodKgs => GoodKgsList.Sum();

    /// <summary>Total kilograms rejected across all sessions.</summary>
    [JsonIgnore]
    public decimal RubbishKgs => RubbishKgsList.Sum();

    /// <summary>Total outer containers across all sessions.</summary>
    [JsonIgnore]
    public decimal OuterCount => OuterCountList.Sum();

    /// <summary>Total inner containers across all sessions.</summary>
    [JsonIgnore]
    public decimal InnerCount => InnerCountList.Sum();

    /// <summary>Total labour cost across all sessions.</summary>
    [JsonIgnore]
    public decimal Cost => CostList.Sum();

    /// <summary>Kilograms per hour.</summary>
    [JsonIgnore]
    public decimal TotalKgsPerHour => HoursWorked != 0 ? (GoodKgs + RubbishKgs) / HoursWorked : 0.0M;

    /// <summary>Good kilograms per hour.</summary>
    [JsonIgnore]
    public decimal GoodKgsPerHour => HoursWorked != 0 ? GoodKgs / HoursWorked : 0.0M;
    #endregion

    #region Helper Methods

    /// <summary>
    /// Whether the given block session is for the same block as this accumulator,
    /// using a lenient default match: BlockId, or (BlockName + DivisionCode + LocationName).
    /// </summary>
    public bool IsSameBlock(BlockSessionPerfStats blockStats) =>
        BlockId == blockStats.BlockId ||
        BlockName == blockStats.BlockName &&
        DivisionCode == blockStats.DivisionCode &&
        LocationName == blockStats.LocationName;

    /// <summary>
    /// Whether the given block session is for the same block, using a strict
    /// composite key: BlockId, or (FieldNumber + BlockName + CultivarName + DivisionCode + LocationName).
    /// </summary>
    public bool IsSameBlockStrict(BlockSessionPerfStats blockStats) =>
        BlockId == blockStats.BlockId ||
        FieldNumber == blockStats.FieldNumber &&
        BlockName == blockStats.BlockName &&
        CultivarName == blockStats.CultivarName &&
        DivisionCode == blockStats.DivisionCode &&
        LocationName == blockStats.LocationName;

    #endregion

    #region List Update Helpers

    /// <summary>
    /// Appends the metrics of a single block session to every parallel list.
    /// </summary>
    private void AppendBlockSession(BlockSessionPerfStats blockStats)
    {
        // All ten lists must grow together, because index i in every list means the same work day.
        // Leaving one out shifts every later day in that list against the dates, and the totals
        // and per-day figures then disagree.
        WorkDatesList.Add(DateOnly.FromDateTime(blockStats.WorkDate));
        HoursWorkedList.Add(blockStats.HoursWorked);
        WorkerCountList.Add(blockStats.WorkerCount);
        UnitsList.Add(blockStats.Units);
        // The gross kilograms are kept per day, but the per-hour totals add good and rejected
        // kilograms instead of using this list.
        KgsPickedList.Add(blockStats.KgsPicked);
        GoodKgsList.Add(blockStats.GoodKgs);
        RubbishKgsList.Add(blockStats.RubbishKgs);
        OuterCountList.Add(blockStats.OuterCount);
        InnerCountList.Add(blockStats.InnerCount);
        // After this call every list is one entry longer, and the new day sits at the last index.
        CostList.Add(blockStats.Cost);
    }

    /// <summary>
    /// Overwrites all parallel lists at the given index with the metrics of a
    /// single block session. Called when the same work date is read twice.
    /// </summary>
    private void UpdateBlockSession(BlockSessionPerfStats blockStats, int index)
    {
        // The date list is left as it is, because the stored date already equals the incoming one.
        // The other nine lists take the new values at the same index.
        HoursWorkedList[index] = blockStats.HoursWorked;
        WorkerCountList[index] = blockStats.WorkerCount;
        UnitsList[index] = blockStats.Units;
        // The gross, good and rejected kilograms are replaced together, so the figures from the
        // replaced session do not mix with the new ones.
        KgsPickedList[index] = blockStats.KgsPicked;
        GoodKgsList[index] = blockStats.GoodKgs;
        RubbishKgsList[index] = blockStats.RubbishKgs;
        OuterCountList[index] = blockStats.OuterCount;
        InnerCountList[index] = blockStats.InnerCount;
        CostList[index] = blockStats.Cost;
    }

    /// <summary>
    /// Inserts a block session at a specific chronological index across all
    /// parallel lists. Used when a session arrives out of order so dates stay
    /// chronologically sorted. Mirrors <see cref="AppendBlockSession"/> but with
    /// <see cref="List{T}.Insert"/> instead of <see cref="List{T}.Add"/>.
    /// </summary>
    private void InsertBlockSession(BlockSessionPerfStats blockStats, int index)
    {
        // Insert shifts every later entry up by one. Each list must get the same index so the days
        // stay lined up across all of them.
        WorkDatesList.Insert(index, DateOnly.FromDateTime(blockStats.WorkDate));
        HoursWorkedList.Insert(index, blockStats.HoursWorked);
        WorkerCountList.Insert(index, blockStats.WorkerCount);
        UnitsList.Insert(index, blockStats.Units);
        KgsPickedList.Insert(index, blockStats.KgsPicked);
        GoodKgsList.Insert(index, blockStats.GoodKgs);
        RubbishKgsList.Insert(index, blockStats.RubbishKgs);
        OuterCountList.Insert(index, blockStats.OuterCount);
        InnerCountList.Insert(index, blockStats.InnerCount);
        CostList.Insert(index, blockStats.Cost);
    }

    #endregion

    #region Operator Methods

    /// <summary>
    /// Creates accumulated stats from a single block session.
    /// Each per-day entry becomes the first element of the corresponding parallel list.
    /// Future sessions for the same block can be merged in via <see cref="Apply"/>.
    /// </summary>
    /// <param name="season">The season these stats belong to.</param>
    /// <param name="blockStats">The block session performance data.</param>
    /// <param name="readTime">When the data was read.</param>
    /// <returns>A new <see cref="BlockStatsSeason"/> with parallel lists containing the provided data.</returns>
    public static BlockStatsSeason CreateFrom(Types.YummySeason season, BlockSessionPerfStats blockStats, DateTimeOffset readTime) =>
        new(
            season.SeasonStartDate.Year,
            blockStats.BlockId,
            blockStats.FieldNumber,
            blockStats.BlockName,
            blockStats.PlantCount,
            blockStats.CultivarName,
            blockStats.Nursery,
            blockStats.BlockGroup,
            blockStats.OrgCode,
            blockStats.DivisionCode,
            blockStats.DivisionName,
            blockStats.LocationName,
            blockStats.ActivityName,
            readTime,
            [DateOnly.FromDateTime(blockStats.WorkDate)],
            [blockStats.HoursWorked],
            [blockStats.WorkerCount],
            [blockStats.Units],
            [blockStats.KgsPicked],
            [blockStats.GoodKgs],
            [blockStats.RubbishKgs],
            [blockStats.OuterCount],
            [blockStats.InnerCount],
            [blockStats.Cost]
        );

    /// <summary>
    /// Merges a new block session into the accumulated stats. Lists stay
    /// chronologically sorted by work date.
    /// Sessions for the same date overwrite the existing record.
    /// </summary>
    /// <param name="blockStats">The block session performance data to merge in.</param>
    public void Apply(BlockSessionPerfStats blockStats)
    {
        // Sessions for another block are dropped without notice. The match is the lenient one: an
        // equal BlockId, or equal name, division code and location.
        if (!IsSameBlock(blockStats)) return;

        // The time of day is dropped, so two sessions on the same calendar day count as one work
        // day. The later call replaces the earlier figures rather than adding to them.
        var incomingDate = DateOnly.FromDateTime(blockStats.WorkDate);

        // Max throws on an empty list, so every list must hold at least one day before Apply runs;
        // CreateFrom always seeds one. A date later than every stored day goes on the end, which
        // keeps the lists sorted without a search. A date equal to the latest day falls through
        // and is replaced below.
        if (incomingDate > WorkDatesList.Max())
        {
            AppendBlockSession(blockStats);
            return;
        }

        // Stored dates are unique, because a repeated day is always replaced and never added. So
        // the first match is the only match.
        var matchIndex = WorkDatesList.FindIndex(d => d == incomingDate);

        if (matchIndex > -1)
        {
            // A repeat of a stored day replaces that day's figures in place, so the count of days
            // does not change and the totals drop the old figures.
            UpdateBlockSession(blockStats, matchIndex);
            return;
        }

        // At this point the incoming date is before the latest stored day and not stored itself,
        // so some later day always exists and this index is never -1. For stored days 3, 5 and 9
        // with incoming day 7, the result is index 2, and day 7 goes in front of day 9.
        var insertBefore = WorkDatesList.FindIndex(d => d > incomingDate);
        InsertBlockSession(blockStats, insertBefore);
    }
    #endregion
}
