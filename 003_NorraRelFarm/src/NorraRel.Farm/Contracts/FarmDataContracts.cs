/*
 * Immutable records carry weather-binned regression averages, per-row correlation values, and a
 * snapshot of picking resource tables made of string headers and rows.
 */
namespace NorraRel.Farm.Contracts;

public sealed record PickerRegressionWeatherRelationshipBin(
    string VariableName,
    string Bin,
    int RowCount,
    decimal AverageActualKgsPerHour,
    decimal AverageExpectedKgsPerHour,
    decimal AverageResidualKgsPerHour,
    decimal AverageOutperformancePercent);

public sealed record PickerRegressionCorrelationRow(
    string Variable,
    double KgsPerHour,
    double ResidualKgsPerHour,
    double OutperformancePercent,
    double Temperature2m,
    double RelativeHumidity2m,
    double Precipitation,
    double Precipitation48hMm);

public sealed record PickingResourceList(
    string Key,
    string Title,
    IReadOnlyList<string> Headers,
    IReadOnlyList<IReadOnlyList<string>> Rows);

public sealed record PickingResourcesPageSnapshot(
    DateTimeOffset LoadedAt,
    IReadOnlyList<PickingResourceList> Lists,
    string? Message = null)
{
    /// <summary>
    /// False when Lists is empty, and also when every list has headers but zero rows.
    /// </summary>
    public bool HasData => Lists.Any(list => list.Rows.Count > 0);

    /// <summary>
    /// Builds a snapshot with no lists, stamped with the current local time, keeping the optional
    /// message.
    /// </summary>
    public static PickingResourcesPageSnapshot Empty(string? message = null)
        => new(DateTimeOffset.Now, Array.Empty<PickingResourceList>(), message);
}
