using Newtonsoft.Json;
using Yummy.Performance;

namespace Yummy.Picking;

/// <summary>
/// Represents a pick session unit with its pay variant, rate, and container details.
/// </summary>
public class PickSessionStatsUnit : ISessionStatsUnit
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PickSessionStatsUnit"/> class.
    /// </summary>
    /// <param name="unitId">The unit identifier.</param>
    /// <param name="unitName">The unit name.</param>
    /// <param name="unitDetail">The unit detail information.</param>
    /// <param name="payVariants">The array of pay variant quantities.</param>
    /// <param name="outerContainerName">The name of the outer container.</param>
    /// <param name="innerContainerName">The name of the inner container.</param>
    /// <param name="isRubbish">Whether this unit is rubbish.</param>
    /// <param name="payBy">The pay variant identifier.</param>
    /// <param name="rate">The rate for this unit.</param>
    /// <param name="rubbishKgs">The rubbish weight in kilograms.</param>
    public PickSessionStatsUnit(int unitId, string unitName, string unitDetail, PayVariantQuantity[] payVariants, string outerContainerName, string innerContainerName, bool isRubbish, int payBy, decimal? rate, decimal rubbishKgs)
    {
        UnitId = unitId;
        UnitName = unitName;
        UnitDetail = unitDetail;
        PayVariants = payVariants;
        OuterContainerName = outerContainerName;
        InnerContainerName = innerContainerName;
        IsRubbish = isRubbish;
        PayBy = payBy;
        Rate = rate;
        RubbishKgs = rubbishKgs;
    }

    public int UnitId { get; private set; }
    public string UnitName { get; private set; }
    public string UnitDetail { get; private set; }
    public PayVariantQuantity[] PayVariants { get; private set; }
    public string OuterContainerName { get; private set; }
    public string InnerContainerName { get; private set; }
    public bool IsRubbish { get; private set; }
    public int PayBy { get; private set; }
    public decimal? Rate { get; private set; }
    public decimal RubbishKgs { get; private set; }

    /// <summary>
    /// Gets the quantity of kilograms picked for this unit.
    /// </summary>
    [JsonIgnore]
    public decimal KgsPicked => PayVariants.Where(a => a.PayById == 0).Sum(a => a.Quantity);

    /// <summary>
    /// Gets the quantity of outer containers for this unit.
    /// </summary>
    [JsonIgnore]
    public decimal OuterCount => PayVariants.Where(a => a.PayById == 1).Sum(a => a.Quantity);

    /// <summary>
    /// Gets the quantity of inner containers for this unit.
    /// </summary>
    [JsonIgnore]
    public decimal InnerCount => PayVariants.Where(a => a.PayById == 2).Sum(a => a.Quantity);

    /// <summary>
    /// Gets the payable quantity based on the current pay variant.
    /// </summary>
    [JsonIgnore]
    public decimal PayableQty => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Quantity ?? 0;

    /// <summary>
    /// Gets the name of the payable pay variant.
    /// </summary>
    [JsonIgnore]
    public string PayableVariantName => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Name;

    /// <summary>
    /// Gets the cost for this unit calculated as payable quantity multiplied by rate.
    /// </summary>
    [JsonIgnore]
    public decimal Cost => (PayableQty * Rate) ?? 0;

    /// <summary>
    /// Gets a value indicating whether this unit has inner containers.
    /// </summary>
    [JsonIgnore]
    public bool HasInners => !string.IsNullOrEmpty(InnerContainerName) && InnerCount > 0;

    /// <summary>
    /// Toggles the pay variant to the next available option.
    /// </summary>
    public void TogglePayBy(int rounding)
    {
        // The id is taken from the next array element. It wraps to the first element's id
        // only when the current PayBy sits on the last element of PayVariants.
        int n = PayBy;
        int i = Array.FindIndex(PayVariants, a => a.PayById == PayBy);
        if (i >= (PayVariants.Length - 1))
        {
            n = PayVariants.Length > 0 ? PayVariants[0].PayById : 0;
        }
        else
        {
            n = PayVariants[i + 1].PayById;
        }
        SetPayBy(n, rounding);
    }

    /// <summary>
    /// Sets the rate for this unit.
    /// </summary>
    public void SetRate(decimal? rate)
    {
        Rate = rate;
    }

    /// <summary>
    /// Sets the pay variant and recalculates the rate based on cost and quantity.
    /// </summary>
    public void SetPayBy(int payBy, int rounding)
    {
        // Cost is taken under the old pay basis before PayBy changes, so the switch keeps total
        // cost and only the rate moves. Example: 100 kg at 0.50 costs 50, and switching to 20
        // outers gives a rate of 2.50.
        var cost = PayableQty * Rate;
        PayBy = payBy;
        // A zero quantity under the new basis, or no rate before the switch, leaves the rate null.
        // A nonzero rate is never divided by zero here.
        var rate = PayableQty == 0 || cost is null ? (decimal?)null : Math.Round(cost.Value / PayableQty, rounding);
        Rate = rate;
    }

    public static IEnumerable<PickSessionStatsUnit> GroupByUnit(IEnumerable<PickSessionStatsUnit> units)
    {
        return units
            .GroupBy(s => s.UnitName)
            .Select(g =>
            {
                // The merged unit takes the smallest id in the group.
                var id = g.Min(a => a.UnitId);
                var name = g.Key;
                // Units with different details are merged here, so no single detail applies.
                var detail = (string)null;
                var variants = WorkSessionUnit.Group(g.SelectMany(a => a.PayVariants)).ToArray();
                // Container names and PayBy come from the first unit only; others in the group may
                // differ.
                var outerContainer = g.First().OuterContainerName;
                var innerContainer = g.First().InnerContainerName;
                // The merged unit counts as rubbish only when every unit in the group is rubbish.
                var isRubbish = g.All(a => a.IsRubbish);
                var payBy = g.First().PayBy;
                // This is a weighted average rate: 10 at 2.00 plus 30 at 1.00 gives 50 / 40 =
                // 1.25. It is null if the merged unit's payable quantity is zero or any unit has
                // no rate. Each unit's cost uses its own PayBy.
                var payQty = variants.FirstOrDefault(v => v.PayById == payBy)?.Quantity ?? 0;
                var rate = payQty == 0 || !g.All(a => a.Rate.HasValue) ? (decimal?)null : g.Sum(a => a.Cost) / payQty;
                var rubbish = g.Sum(a => a.RubbishKgs);

                return new PickSessionStatsUnit(id, name, detail, variants, outerContainer, innerContainer, isRubbish, payBy, rate, rubbish);
            });
    }
    public static IEnumerable<PickSessionStatsUnit> GroupByUnitDetail(IEnumerable<PickSessionStatsUnit> units)
    {
        return units
            .GroupBy(s => new { s.UnitName, s.UnitDetail })
            .Select(g =>
            {
                var id = g.Min(a => a.UnitId);
                var name = g.Key.UnitName;
                var detail = g.Key.UnitDetail;
                var variants = WorkSessionUnit.Group(g.SelectMany(a => a.PayVariants)).ToArray();
                var outerContainer = g.First().OuterContainerName;
                var innerContainer = g.First().InnerContainerName;
                var isRubbish = g.All(a => a.IsRubbish);
                var payBy = g.First().PayBy;
                // This is the same weighted average as in GroupByUnit, taken per name and detail
                // pair.
                var payQty = variants.FirstOrDefault(v => v.PayById == payBy)?.Quantity ?? 0;
                var rate = payQty == 0 || !g.All(a => a.Rate.HasValue) ? (decimal?)null : g.Sum(a => a.Cost) / payQty;
                var rubbish = g.Sum(a => a.RubbishKgs);

                return new PickSessionStatsUnit(id, name, detail, variants, outerContainer, innerContainer, isRubbish, payBy, rate, rubbish);
            });
    }
}
