/*
 * Immutable row for one block: kilogram, score and picker-hour figures plus an active picker
 * count; LocationId may be null.
 */
namespace NorraRel.Farm.Contracts
{
    public sealed record FarmOperationalBlockRow(
        int BlockId,
        int? LocationId,
        string LocationName,
        decimal TotalKgs,
        decimal AverageAdjustedScore,
        decimal AverageKgsPerHour,
        decimal TotalPickerHours,
        int ActivePickers);
}
