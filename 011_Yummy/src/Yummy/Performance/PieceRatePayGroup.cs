/*
 * Immutable pay group: worker count, hourly and target rates, optional unit price.
 */
namespace Yummy.Performance;

public record PieceRatePayGroup(int WorkerCount, decimal HourlyRate, decimal TargetAvgHourlyRate, decimal? PricePerUnit)
{
}
