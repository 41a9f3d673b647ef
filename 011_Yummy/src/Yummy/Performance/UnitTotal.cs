/*
 * Holds one unit-and-variant total built by DivisionWorkStats.FromSessions, with display helpers.
 */
namespace Yummy.Performance
{
    public record UnitTotal(
        string UnitName,
        string UnitDetail,
        string PayableVariantName,
        decimal PayableQty,
        decimal Kgs,
        decimal OuterCount,
        string OuterName,
        decimal InnerCount,
        string InnerName
        )
    {
        /// <summary>
        /// A null, empty or UnitName-equal detail gives UnitName alone (as FromSessions sets it);
        /// otherwise both names join with a space.
        /// </summary>
        public string UnitDisplayName =>
            UnitDetail == null || UnitDetail == UnitName
                ? UnitName
                : string.IsNullOrEmpty(UnitDetail)
                    ? UnitName
                    : $"{UnitName} {UnitDetail}";

        /// <summary>
        /// InnerCount is zero when no PayById 2 variant appeared.
        /// </summary>
        public bool HasInner => InnerCount != 0;
    }
}
