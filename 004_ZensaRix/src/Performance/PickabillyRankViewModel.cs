using Yummy.App;

namespace ZensaRix.Performance;

public class PickabillyRankViewModel : PickRankViewModel
{
    /// <summary>
    /// Passes TotalKilograms to the base view model, which makes it sort by total kilograms.
    /// </summary>
    public PickabillyRankViewModel() : base(PickingRankingDefaultSort.TotalKilograms)
    {
    }
}
