/*
 * Immutable records carry the aggregated farm dashboard: one top-level record holds the date
 * range, a status message, overall totals, an hourly output series, per-location and per-block
 * rows, and a condition summary. The Empty factory builds the no-data form of that record.
 */
using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

/// <summary>
/// Aggregate operational data for the farm dashboard.
/// </summary>
public sealed record FarmOperationalDashboard(
    bool HasData,
    DateOnly StartDate,
    DateOnly EndDate,
    string StatusMessage,
    int? LocationId,
    string LocationName,
    decimal TotalKgs,
    decimal ActualKgsPerHour,
    decimal TotalPickerHours,
    decimal AverageAdjustedScore,
    int ActivePickers,
    IReadOnlyList<FarmOperationalHourlyOutput> HourlyOutput,
    IReadOnlyList<FarmOperationalLocationRow> Locations,
    IReadOnlyList<FarmOperationalBlockRow> Blocks,
    FarmOperationalConditionSummary Conditions)
{
    /// <summary>
    /// Returns HasData false with the given dates, message and optional location id, zero totals
    /// and empty lists. LocationName is left null even when a locationId is passed, so callers can
    /// use HasData to tell a blank dashboard from real figures.
    /// </summary>
    public static FarmOperationalDashboard Empty(DateOnly startDate, DateOnly endDate, string message, int? locationId = null)
        => new(
            HasData: false,
            StartDate: startDate,
            EndDate: endDate,
            StatusMessage: message,
            LocationId: locationId,
            LocationName: null,
            TotalKgs: 0,
            ActualKgsPerHour: 0,
            TotalPickerHours: 0,
            AverageAdjustedScore: 0,
            ActivePickers: 0,
            HourlyOutput: Array.Empty<FarmOperationalHourlyOutput>(),
            Locations: Array.Empty<FarmOperationalLocationRow>(),
            Blocks: Array.Empty<FarmOperationalBlockRow>(),
            Conditions: FarmOperationalConditionSummary.Empty);
}

/// <summary>
/// One point of the hourly output series, pairing an hour value with the kilograms recorded for it.
/// </summary>
public sealed record FarmOperationalHourlyOutput(
    int Hour,
    decimal ActualKgs);

/// <summary>
/// One per-location row for the dashboard's Locations list, carrying that location's totals and
/// averages; LocationId is nullable.
/// </summary>
public sealed record FarmOperationalLocationRow(
    int? LocationId,
    string LocationName,
    decimal TotalKgs,
    decimal AverageAdjustedScore,
    decimal AverageKgsPerHour,
    decimal TotalPickerHours,
    int ActivePickers);
