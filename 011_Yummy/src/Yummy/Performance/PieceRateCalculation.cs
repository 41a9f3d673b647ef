/*
 * Summary of pooled quantity and hours for a payable variant; derived per-hour figures are null
 * when hours are zero or less.
 */
namespace Yummy.Performance;

public record PieceRateCalculation(
	int WorkerCount,
	decimal Quantity,
	decimal Hours,
	string PayableVariantName,
	PieceRatePayGroup[] PayGroups
)
{
	public decimal? UnitsPerHour => Hours <= 0 ? null : Quantity / Hours;
	public decimal? AvgHours => Hours <= 0 ? null : Hours / WorkerCount;

	public decimal? GetPricePerUnit(decimal targetHourlyRate) => UnitsPerHour is decimal d && d > 0 ? targetHourlyRate / d : null;
}
