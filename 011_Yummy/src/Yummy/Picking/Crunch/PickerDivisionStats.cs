/*
 * Gathers picker sessions within one division as parallel lists, where index i in every list
 * describes the same session. Create seeds each list with one entry from a picker's session stats,
 * and AppendSession adds one more entry to every list, so all the lists stay the same length. The
 * totals and rates computed from the lists are marked JsonIgnore, so only the lists themselves are
 * serialized.
 */
using System.Text.Json.Serialization;

namespace Yummy.Picking.Crunch;

public record PickerDivisionStats
(
    string DivisionCode,
    string DivisionName,
    List<DateOnly> WorkDatesList,
    List<int?> SessionIdList,
    List<decimal> HoursWorkedList,
    List<PickUnitCost[]> UnitsList,
    List<decimal> KgsPickedList,
    List<decimal> GoodKgsList,
    List<decimal> RubbishKgsList,    
    List<decimal> ScoreList,
    List<decimal> MinKgsPerHourList,
    List<decimal> MaxKgsPerHourList,
    List<decimal> AvgKgsPerHourList,
    List<decimal> SdKgsPerHourList,    
    List<int> WorkerCountList,
    List<int> RankList,
    List<decimal?> CostList
)
{
    [JsonIgnore]
    public decimal HoursWorked => HoursWorkedList.Sum();

    [JsonIgnore]
    public decimal GoodKgs => GoodKgsList.Sum();

    [JsonIgnore]
    public decimal RubbishKgs => RubbishKgsList.Sum();

    /// <summary>
    /// Average throws on an empty list; a record built through Create always holds at least one
    /// entry.
    /// </summary>
    [JsonIgnore]
    public decimal AvgRank => RankList.Select(a => (decimal) a).Average();

    [JsonIgnore]
    public decimal AvgScore => ScoreList.Average();

    /// <summary>
    /// Sessions with no cost count as zero, so the total is never null.
    /// </summary>
    [JsonIgnore]
    public decimal Cost => CostList.Sum((a) => a ?? 0M);

    /// <summary>
    /// Counts rubbish as well as good kgs: 300 good plus 20 rubbish over 8 hours gives 40. Zero
    /// hours yields 0 instead of a division error.
    /// </summary>
    [JsonIgnore]
    public decimal TotalKgsPerHour => HoursWorked == 0 ?
        0M : ((GoodKgs + RubbishKgs) / HoursWorked);

    [JsonIgnore]
    public decimal GoodKgsPerHour => HoursWorked == 0 ?
        0M :  GoodKgs / HoursWorked;


    public static PickerDivisionStats Create(PickerSessionPerfStats picker)
    {
        return new PickerDivisionStats
        (
            picker.DivisionCode,
            picker.DivisionName,
            [DateOnly.FromDateTime(picker.WorkDate)],
            [picker.SessionId ?? 0],
            [picker.HoursWorked],
            [picker.Units],
            [picker.KgsPicked],
            [picker.GoodKgs],
            [picker.RubbishKgs],
            [picker.Score],
            [picker.MinKgsPerHour],
            [picker.MaxKgsPerHour],
            [picker.AvgKgsPerHour],
            [picker.SdKgsPerHour],
            [picker.WorkerCount],
            [picker.Rank],
            [picker.Cost]
        );
    }

    /// <summary>
    /// Adds exactly one entry to every list to keep the indices aligned. Any new list field needs a
    /// matching Add here and a seed value in Create.
    /// </summary>
    public void AppendSession(PickerSessionPerfStats stats)
    {
        WorkDatesList.Add(DateOnly.FromDateTime(stats.WorkDate));
        SessionIdList.Add(stats.SessionId);
        HoursWorkedList.Add(stats.HoursWorked);
        UnitsList.Add(stats.Units);
        KgsPickedList.Add(stats.KgsPicked);
        GoodKgsList.Add(stats.GoodKgs);
        RubbishKgsList.Add(stats.RubbishKgs);
        ScoreList.Add(stats.Score);
        MinKgsPerHourList.Add(stats.MinKgsPerHour);
        MaxKgsPerHourList.Add(stats.MaxKgsPerHour);
        AvgKgsPerHourList.Add(stats.AvgKgsPerHour);
        SdKgsPerHourList.Add(stats.SdKgsPerHour);
        WorkerCountList.Add(stats.WorkerCount);
        RankList.Add(stats.Rank);
        CostList.Add(stats.Cost);
    }


}
