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
    decimal? RollingAverageKgsPerHour,
    decimal? GroupAverageForDayKgsPerHour = null,
    decimal? P10KgsPerHourForDay = null,
    decimal? P25KgsPerHourForDay = null,
    decimal? P75KgsPerHourForDay = null,
    decimal? P90KgsPerHourForDay = null)
{
    /// <summary>Day number of WorkDate, so charts can plot days from the start of a range.</summary>
    public int DayNumber => WorkDate.DayNumber;

    /// <summary>The worker's own rate that day.</summary>
    public decimal Average => KgsPerHour;

    /// <summary>
    /// The session statistics as plain values: a missing statistic reads as zero, which the charts
    /// leave out.
    /// </summary>
    public decimal P25 => SessionP25KgsPerHour ?? 0m;

    public decimal P75 => SessionP75KgsPerHour ?? 0m;

    public decimal SessionAverage => SessionAverageKgsPerHour ?? 0m;

    public decimal SessionMinimum => SessionMinKgsPerHour ?? 0m;

    public decimal SessionMaximum => SessionMaxKgsPerHour ?? 0m;

    public decimal RollingAverage => RollingAverageKgsPerHour ?? 0m;

    /// <summary>The average rate of every worker that day; zero when unknown.</summary>
    public decimal OverallAverage => GroupAverageForDayKgsPerHour ?? 0m;

    /// <summary>The worker's rate above (or below) the day's group average; null without one.</summary>
    public decimal? VsAverageForDayPointsPerHour => KgsPerHour - GroupAverageForDayKgsPerHour;
}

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
