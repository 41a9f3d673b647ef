/*
 * Defines the immutable figures behind the Production page's summary: overall totals, one focus
 * day and one focus week, and nullable percentage comparisons against averages and earlier
 * periods. ProductionSummary carries those figures and can build a zeroed default, and
 * ProductionDailyTotal holds one work date's kilograms packed, outer count and hours worked.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using NorraRel.Components.Charts;

namespace NorraRel.Farm.Pages;

public partial class Production : ComponentBase, IDisposable
{
    private sealed partial record SeasonVisuals
    {
    }

    /// <summary>
    /// The percentage fields are nullable so that "no comparison available" stays distinct from a
    /// real 0% change; the empty summary uses null for all of them.
    /// </summary>
    private sealed record ProductionSummary(
        decimal TotalKgs,
        decimal TotalOuterCount,
        decimal TotalInnerCount,
        int PackerCount,
        string MainOuterNamePlural,
        string MainInnerNamePlural,
        string FocusDayLabel,
        string FocusDayDateText,
        string FocusWeekLabel,
        string FocusWeekDateText,
        decimal FocusDayKgs,
        decimal FocusDayOuterCount,
        decimal FocusDayInnerCount,
        decimal FocusDayHoursWorked,
        decimal? FocusDayOuterVsAveragePercent,
        decimal? FocusDayHoursVsAveragePercent,
        int FocusDayPackerCount,
        decimal FocusDayKgsPerPacker,
        decimal FocusWeekKgs,
        decimal FocusWeekInnerCount,
        decimal? WeeklyChangePercent,
        decimal? WeeklyMovingTrendPercent,
        decimal? MonthlyChangePercent,
        decimal? MonthlyMovingTrendPercent,
        bool LiveDayMetricsRelevant)
    {
        /// <summary>
        /// Builds a fresh default on each call, with zero counts, unit names "boxes" and "punnets",
        /// and live-day metrics marked not relevant. The day text comes from DateTime.Today in
        /// local time and uses the invariant culture, so the "ddd d MMM" pattern always gives
        /// English short day and month names with no leading zero on the day, whatever the server
        /// culture.
        /// </summary>
        public static ProductionSummary Empty() =>
            new(
                TotalKgs: 0m,
                TotalOuterCount: 0m,
                TotalInnerCount: 0m,
                PackerCount: 0,
                MainOuterNamePlural: "boxes",
                MainInnerNamePlural: "punnets",
                FocusDayLabel: "Today",
                FocusDayDateText: DateTime.Today.ToString("ddd d MMM", CultureInfo.InvariantCulture),
                FocusWeekLabel: "This Week",
                FocusWeekDateText: string.Empty,
                FocusDayKgs: 0m,
                FocusDayOuterCount: 0m,
                FocusDayInnerCount: 0m,
                FocusDayHoursWorked: 0m,
                FocusDayOuterVsAveragePercent: null,
                FocusDayHoursVsAveragePercent: null,
                FocusDayPackerCount: 0,
                FocusDayKgsPerPacker: 0m,
                FocusWeekKgs: 0m,
                FocusWeekInnerCount: 0m,
                WeeklyChangePercent: null,
                WeeklyMovingTrendPercent: null,
                MonthlyChangePercent: null,
                MonthlyMovingTrendPercent: null,
                LiveDayMetricsRelevant: false);
    }

    private sealed partial record ProductionDailyTotal(
        DateTime WorkDate,
        decimal KgsPacked,
        decimal OuterCount,
        decimal HoursWorked);
}
