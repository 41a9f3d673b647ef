/*
 * Checks that a set of weigh-ins counts as probably full picking only when at least one of them
 * holds tray numbers.
 */
using Xunit;
using Yummy.Picking;

namespace Program.Tests;

public class PickingWeighInStatsTests
{
    static PickingWeighInStats WeighIn(int[]? trays)
        => new(7, new DateTime(2025, 3, 5, 9, 0, 0), "Punnets", 10f, 9f, 4, "S1", 3, "STRAW", 1, trays) { Table = PickTable.Trays };

    [Fact]
    public void FullPickingIsProbableOnlyWhenSomeWeighInHoldsTrayNumbers()
    {
        Assert.True(PickingWeighInStats.IsProbablyFullPicking([WeighIn(null), WeighIn([101, 102])]));
        // A null tray array and an empty one both count as holding no tray numbers.
        Assert.False(PickingWeighInStats.IsProbablyFullPicking([WeighIn(null), WeighIn([])]));
    }
}
