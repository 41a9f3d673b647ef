namespace Yummy.Agronomy;

/// <summary>
/// Running totals of labour hours and cost booked to a block, and how many workers they came
/// from; the totals are added to while a worker's picks are walked through.
/// </summary>
public class BlockCostCounter
{
    public BlockCostCounter(int blockId, decimal hours, decimal cost, int count)
    {
        BlockId = blockId;
        Hours = hours;
        Cost = cost;
        Count = count;
    }

    public int BlockId { get; }
    public decimal Hours { get; set; }
    public decimal Cost { get; set; }
    public int Count { get; set; }
}
