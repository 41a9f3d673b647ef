namespace ZensaRix.Performance
{
    /// <summary>
    /// A period's picking totals for one unit at one location and division, with its cost per
    /// kilogram, outer and inner container.
    /// </summary>
    public record FarmPickStat(string LocationName, string DivisionCode, string UnitName,
        decimal KgsPicked, decimal OutersPicked, decimal InnersPicked, decimal Cost,
        decimal CostPerKg, decimal CostPerOuter, decimal CostPerInner);
}
