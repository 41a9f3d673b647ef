namespace Yummy.Financial;

/// <summary>
/// A week's production figures: kilograms picked, estimated sales, production cost and rent.
/// </summary>
public record ProductionSummaryWeek(DateTime WeekStarting, decimal? PickedKgs, decimal? SalesEstimated, decimal? ProductionCost, decimal? Rent);
