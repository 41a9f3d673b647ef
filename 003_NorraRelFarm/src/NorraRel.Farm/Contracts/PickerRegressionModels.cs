/*
 * Immutable positional records that carry picker regression results: bins, per-feature
 * coefficients, per-row predictions with weather readings, per-picker residual averages and
 * before/after-weather score comparisons. They hold no logic and compare by value.
 */
namespace NorraRel.Farm.Contracts;

/// <summary>
/// AverageValue is optional and stays null when a caller leaves it out.
/// </summary>
public sealed record PickerRegressionDistributionBin(string Bin, int Count, decimal? AverageValue = null);

public sealed record PickerRegressionCoefficientSummary(string FeatureName, double CoefficientValue, string Interpretation);

/// <summary>
/// The three weather fields are nullable, so a point can have no reading for any of them.
/// </summary>
public sealed record PickerRegressionPredictionPoint(
    DateOnly WorkDate,
    int EmployeeId,
    string EmployeeName,
    decimal ActualKgsPerHour,
    decimal ExpectedKgsPerHour,
    decimal ResidualKgsPerHour,
    decimal OutperformancePercent,
    decimal? Temperature2m,
    decimal? RelativeHumidity2m,
    decimal? Precipitation);

public sealed record PickerRegressionPickerResidualSummary(
    int EmployeeId,
    string EmployeeName,
    int RowCount,
    decimal AverageActualKgsPerHour,
    decimal AverageExpectedKgsPerHour,
    decimal AverageResidualKgsPerHour,
    decimal AverageOutperformancePercent);

public sealed record PickerRegressionPickerScoreComparison(
    int EmployeeId,
    string EmployeeName,
    int RowCount,
    decimal ScoreBeforeWeather,
    decimal ScoreAfterWeather,
    decimal ScoreDelta);
