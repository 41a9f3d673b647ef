/*
 * Keeps the block statistics for one organisation's harvesting season and folds pick-session
 * results into them. The totals and per-hour rates are recomputed from Blocks on every read and
 * left out of JSON, so only the list and its header fields are stored. Apply merges each block
 * from a session result into the list, either updating a matching entry in place or appending a
 * new one. CreateFrom starts an empty collection, and GetKey builds the storage key for an
 * organisation and season.
 */
using System.Text.Json.Serialization;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Picking.Crunch;

/// <summary>
/// A collection of 'block' stats for a harvesting season.
/// </summary>
public record SeasonBlocksCollection
(
    int SeasonYear,
    int SeasonStartMonth,
    string OrgCode,
    DateTimeOffset GeneratedAt,
    List<BlockStatsSeason> Blocks) : ISeasonStats
{
    [JsonIgnore]
    public decimal HoursWorked => Blocks.Sum(b => b.HoursWorked);
    
    [JsonIgnore]
    public decimal GoodKgs => Blocks.Sum(b => b.GoodKgs);
    
    [JsonIgnore]
    public decimal RubbishKgs => Blocks.Sum(b => b.RubbishKgs);
    
    [JsonIgnore]
    public decimal OuterCount => Blocks.Sum(b => b.OuterCount);
    
    [JsonIgnore]
    public decimal InnerCount => Blocks.Sum(b => b.InnerCount);
    
    [JsonIgnore]
    public decimal Cost => Blocks.Sum(b => b.Cost);
    
    [JsonIgnore]
    public decimal TotalKgsPerHour => HoursWorked == 0 ? 0 : (GoodKgs + RubbishKgs) / HoursWorked;

    [JsonIgnore]
    public decimal GoodKgsPerHour => HoursWorked == 0 ? 0 : GoodKgs / HoursWorked;

    /// <summary>
    /// Given a SeasonCrunch result, apply the changes to the collection
    ///
    /// Some blocks will already be in the list, others won't be.
    /// </summary>
    public void Apply(ISessionCrunchResult scr)
    {
        // Any other result type is ignored without error.
        if (scr is not PickSessionCrunchResult pickSessionCrunchResult) return;
        
        foreach (var blockStats in pickSessionCrunchResult.BlockSessionPerfStats)
        {
            // Matching uses IsSameBlockStrict, and if several entries match, the first one wins.
            var pickBlock = Blocks.FirstOrDefault(b => b.IsSameBlockStrict(blockStats));
            if (pickBlock == null)
            {

                // The season is rebuilt from SeasonYear and SeasonStartMonth, and the block's
                // ModifiedAt becomes its timestamp.
                Blocks.Add(
                    BlockStatsSeason.CreateFrom(
                        new YummySeason(new YummyYear(SeasonYear), SeasonStartMonth), 
                        blockStats,
                        blockStats.ModifiedAt)
                );
            }
            else
            {
                // The existing entry is changed in place, so the shared list changes even though
                // this type is a record.
                pickBlock.Apply(blockStats);
            }
        }

    }

    #region Database keys

    public static string GetKey(string orgCode, int season)
    {
        // For example, GetKey("ABC", 2024) gives "ABC:SeasonBlocksV1:2024".
        return $"{orgCode}:SeasonBlocksV1:{season}";
    }

    #endregion

    public static SeasonBlocksCollection CreateFrom(YummySeason season, string orgCode, DateTimeOffset readTime)
    {
        // SeasonYear and SeasonStartMonth come from the season's start date, not from a calendar
        // year.
        return new SeasonBlocksCollection(season.SeasonStartDate.Year,
            season.SeasonStartDate.Month,
            orgCode, 
            readTime, 
            new List<BlockStatsSeason>()
        );
        
    }
    
}
