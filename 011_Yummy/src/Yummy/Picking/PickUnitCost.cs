namespace Yummy.Picking;

/// <summary>
/// Totals of one picked unit (name and detail) over a batch of pick records: the payable
/// quantity in the unit's pay-by measure, the kilograms and container counts, and the cost.
/// </summary>
public record PickUnitCost
{
    public PickUnitCost(string unitName, string unitDetail, string unitDescription, decimal unitQty, decimal kgs,
        decimal outers, string outerContName, decimal inners, string innerContName, bool isRubbish,
        decimal? cost = null, bool? isMaintenance = null)
    {
        UnitName = unitName;
        UnitDetail = unitDetail;
        PayableVariantName = unitDescription;
        PayableQty = unitQty;
        Kgs = kgs;
        OuterCount = outers;
        OuterName = outerContName;
        InnerCount = inners;
        InnerName = innerContName;
        IsRubbish = isRubbish;
        Cost = cost;
        IsMaintenance = isMaintenance;
    }

    public string UnitName { get; init; }
    public string UnitDetail { get; init; }
    public string PayableVariantName { get; init; }
    public decimal PayableQty { get; init; }
    public decimal Kgs { get; init; }
    public decimal OuterCount { get; init; }
    public string OuterName { get; init; }
    public decimal InnerCount { get; init; }
    public string InnerName { get; init; }
    public bool IsRubbish { get; init; }
    public decimal? Cost { get; private set; }
    public bool? IsMaintenance { get; init; }

    /// <summary>
    /// Prices the unit once the pay calculator knows its rate (HortAward2022.SetEventCosts).
    /// </summary>
    public void SetCost(decimal? cost) => Cost = cost;
}
