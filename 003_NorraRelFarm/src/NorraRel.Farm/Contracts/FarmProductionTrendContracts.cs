/*
 * Immutable records that carry production trend data: daily points and per-unit-detail totals
 * grouped in one snapshot, and picker score rankings, sessions and hourly points grouped with
 * regression model status in another.
 */
namespace NorraRel.Farm.Contracts;

public sealed record UnitDetailTrendSnapshot(
    IReadOnlyList<UnitDetailTrendPoint> Points,
    IReadOnlyList<UnitDetailOption> UnitDetails)
{
    /// <summary>
    /// Shared instance whose two lists are both empty.
    /// </summary>
    public static UnitDetailTrendSnapshot Empty { get; } =
        new(Array.Empty<UnitDetailTrendPoint>(), Array.Empty<UnitDetailOption>());
}

public sealed record UnitDetailTrendPoint(
    DateOnly WorkDate,
    string UnitName,
    string UnitDetail,
    bool IsRubbish,
    decimal Kgs,
    decimal OuterCount,
    decimal InnerCount,
    int RecordCount);

public sealed record UnitDetailOption(
    string UnitName,
    string UnitDetail,
    bool IsRubbish,
    decimal TotalKgs,
    decimal TotalOuterCount,
    decimal TotalInnerCount,
    int RecordCount);

public sealed record PickerScoreSnapshot(
    IReadOnlyList<PickerScoreRow> Rankings,
    IReadOnlyList<PickerScoreSessionPoint> Sessions,
    IReadOnlyList<PickerScoreHourlyPoint> HourlyPoints,
    string ModelStatusMessage = "Picker scores have not been loaded.",
    bool UsedSavedRegressionModel = false,
    string? RegressionModelId = null)
{
    /// <summary>
    /// Lists are empty and the optional parameters keep their defaults, so the status reads as not
    /// loaded and no saved model id is set.
    /// </summary>
    public static PickerScoreSnapshot Empty { get; } =
        new(
            Array.Empty<PickerScoreRow>(),
            Array.Empty<PickerScoreSessionPoint>(),
            Array.Empty<PickerScoreHourlyPoint>());
}
