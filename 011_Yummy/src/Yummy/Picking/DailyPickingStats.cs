namespace Yummy.Picking;

/// <summary>
/// One work day's picking at a location for a division, as the server's pick stats give it: what
/// each picking unit brought in and what it cost.
/// </summary>
public record DailyPickingStats(
    DateTime WorkDate,
    int LocationId,
    string LocationName,
    string DivisionCode,
    IEnumerable<DailyPickingUnitStats> UnitStats);

/// <summary>
/// A picking unit's totals for the day: kilos, outers and inners picked, and their cost.
/// </summary>
public record DailyPickingUnitStats(
    string UnitName,
    decimal KgsPicked,
    decimal OutersPicked,
    decimal InnersPicked,
    decimal Cost);
