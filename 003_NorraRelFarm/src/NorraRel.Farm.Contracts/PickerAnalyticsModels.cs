namespace NorraRel.Farm.Contracts;

/// <summary>
/// Result of retraining the picker productivity model; ModelId and TrainedAt are nullable so a
/// failed refresh can still report its status message and training window.
/// </summary>
public sealed record PickerRegressionModelRefreshResult(
    bool Succeeded,
    string StatusMessage,
    string? ModelId,
    DateOnly TrainingStart,
    DateOnly TrainingEnd,
    int TrainingRowCount,
    int FeatureCount,
    int BlockCount,
    int? BaselineBlockId,
    DateTimeOffset? TrainedAt);

/// <summary>
/// One worker's picking rate on one day; session statistics are null when that day has no session
/// spread to summarise.
/// </summary>
public sealed record PickerTrendPoint(
    DateOnly WorkDate,
    int EmployeeId,
    string EmployeeName,
    decimal KgsPerHour,
    decimal? SessionAverageKgsPerHour,
    decimal? SessionMinKgsPerHour,
    decimal? SessionMaxKgsPerHour,
    decimal? SessionP25KgsPerHour,
    decimal? SessionP50KgsPerHour,
    decimal? SessionP75KgsPerHour,
    decimal? SessionStdDevKgsPerHour,
    decimal? RollingAverageKgsPerHour);

/// <summary>
/// Per-worker ranking; trend and percentile are nullable for workers without enough data.
/// </summary>
public sealed record PickerRankingRow(
    int EmployeeId,
    string EmployeeName,
    int SessionCount,
    decimal AverageKgsPerHour,
    decimal? RecentAverageKgsPerHour,
    decimal? TrendSlope,
    decimal? Percentile,
    string Classification);
