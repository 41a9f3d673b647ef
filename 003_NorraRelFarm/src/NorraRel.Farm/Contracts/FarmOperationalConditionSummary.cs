/*
 * Holds four optional condition averages, where null marks an average with no value.
 */
namespace NorraRel.Farm.Contracts
{
    public sealed record FarmOperationalConditionSummary(
        decimal? AverageTemperatureC,
        decimal? AverageHumidityPercent,
        decimal? AveragePrecipitationMm,
        decimal? AveragePrecipitation48hMm)
    {
        /// <summary>
        /// Single shared instance with all four averages null.
        /// </summary>
        public static FarmOperationalConditionSummary Empty { get; } = new FarmOperationalConditionSummary(null, null, null, null);
    }
}
