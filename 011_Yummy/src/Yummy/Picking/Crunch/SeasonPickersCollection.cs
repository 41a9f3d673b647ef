/*
 * Keeps one organisation's per-picker season statistics and folds pick-session results into them.
 * Pickers are matched on EmployeeId: a known picker has the session appended, and an unknown one
 * is added as a new entry. The totals are computed on read and left out of JSON. CreateFrom starts
 * with an empty list, and GetKey builds the storage key.
 */
using System.Text.Json.Serialization;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Picking.Crunch;

/// <summary>
/// The pickers of a season, for understanding how they are performing over the season.
/// </summary>
public record SeasonPickersCollection(
    int SeasonYear,
    int SeasonStartMonth,
    string OrgCode,
    DateTimeOffset GeneratedAt,
    List<PickerStatsSeason> Pickers) : ISeasonStats
{
    [JsonIgnore]
    public decimal HoursWorked => Pickers.Sum(b => b.HoursWorked);
    
    [JsonIgnore]
    public decimal Cost => Pickers.Sum(b => b.Cost);
    
    [JsonIgnore]
    public decimal GoodKgs => Pickers.SelectMany(a => a.Divisions).Sum(b => b.GoodKgs);
    
    [JsonIgnore]
    public decimal RubbisKgs => Pickers.SelectMany(a => a.Divisions).Sum(b => b.RubbishKgs);

    public void Apply(ISessionCrunchResult scr)
    {
        if (scr is not PickSessionCrunchResult pickSessionCrunchResult) return;
        
        foreach (var stats in pickSessionCrunchResult.PickerSessionPerfStats)
        {
            // Only EmployeeId is compared, and the first match wins.
            var pickStats = Pickers.FirstOrDefault(p => p.EmployeeId == stats.EmployeeId);
            if (pickStats == null)
            {

                Pickers.Add(
                    PickerStatsSeason.Create( new YummySeason(new YummyYear(SeasonYear), SeasonStartMonth), 
                        stats,
                        stats.GeneratedAt)
                );
            }
            else
            {
                pickStats.AppendSession(stats);
            }
        }

    }

    
    #region Database keys

    public static string GetKey(string orgCode,int season)
    {
        // For example, GetKey("ABC", 2024) gives "ABC:SeasonPickersV1:2024".
        return $"{orgCode}:SeasonPickersV1:{season}";
    }

    #endregion

    public static SeasonPickersCollection CreateFrom(YummySeason season, string orgCode, DateTimeOffset readTime)
        => new SeasonPickersCollection(season.SeasonStartDate.Year,
            season.SeasonStartDate.Month,
            orgCode,
            readTime,
            new List<PickerStatsSeason>()
        );
    
    
}
