/*
 * Records for an employee's employment periods and dated pay setups, each with a Normalize method
 * that drops time-of-day or canonicalizes text. EmploymentTimelineState.Normalize applies these to
 * every period and transition, then sorts both lists by employee and date.
 * EmploymentPayDateResolution holds a success flag, the requested and resolved dates, an optional
 * period and an optional error.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talredex.Workplace.Employment;

public sealed record EmploymentPaySetup(
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase = null)
{
    public EmploymentPaySetup Normalize() => this with
    {
        TaxType = TaxType?.Trim().ToLowerInvariant() ?? string.Empty,
        EmploymentBasis = EmploymentBasis?.Trim().ToUpperInvariant() ?? string.Empty,
        ClassificationLevel = NormalizeClassificationLevel(ClassificationLevel)
    };

    private static string NormalizeClassificationLevel(string? value)
    {
        var trimmed = value?.Trim() ?? string.Empty;
        // For example, " level 3 " trims to "level 3", matches case-insensitively and returns
        // "Level 3". "Level 6" is returned trimmed but unchanged.
        for (var level = 1; level <= 5; level++)
        {
            if (string.Equals(trimmed, $"Level {level}", StringComparison.OrdinalIgnoreCase)) return $"Level {level}";
        }
        return trimmed;
    }
}

public sealed record EmploymentTimelinePeriod(
    int EmployeeId,
    int ContractorId,
    int? EmployerId,
    DateTime StartDate,
    DateTime? TerminationDate)
{
    public EmploymentTimelinePeriod Normalize() => this with
    {
        StartDate = StartDate.Date,
        TerminationDate = TerminationDate?.Date
    };

    /// <summary>
    /// Both ends are inclusive by calendar day, so a time late on the termination day still counts.
    /// A null termination leaves the period open-ended.
    /// </summary>
    public bool Contains(DateTime date)
    {
        var d = date.Date;
        return StartDate.Date <= d && (!TerminationDate.HasValue || TerminationDate.Value.Date >= d);
    }
}

public sealed record EmploymentPayTransition(
    int EmployeeId,
    DateTime EffectiveDate,
    EmploymentPaySetup Setup)
{
    public EmploymentPayTransition Normalize() => this with
    {
        EffectiveDate = EffectiveDate.Date,
        Setup = Setup.Normalize()
    };
}

public sealed record EmploymentPayDateResolution(
    bool Success,
    DateTime RequestedEffectiveDate,
    DateTime ResolvedEffectiveDate,
    EmploymentTimelinePeriod? Employment,
    string? Error = null);

public sealed record EmploymentTimelineState(
    IReadOnlyList<EmploymentTimelinePeriod> Periods,
    IReadOnlyList<EmploymentPayTransition> PayTransitions)
{
    public static EmploymentTimelineState Empty { get; } = new(Array.Empty<EmploymentTimelinePeriod>(), Array.Empty<EmploymentPayTransition>());

    /// <summary>
    /// LINQ OrderBy is stable, so entries with equal keys keep their input order.
    /// </summary>
    public EmploymentTimelineState Normalize() => new(
        Periods.Select(a => a.Normalize()).OrderBy(a => a.EmployeeId).ThenBy(a => a.StartDate).ToArray(),
        PayTransitions.Select(a => a.Normalize()).OrderBy(a => a.EmployeeId).ThenBy(a => a.EffectiveDate).ToArray());
}
