/*
 * Immutable row for one worker of one contractor on one work date. The positional members hold
 * attendance counts and the last seen date. Init-only properties, set through object initializers,
 * add scoring, employment and leave details, location and source fields, and a day-by-day
 * attendance timeline.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Dashboard;

public sealed record AwolWorkerRow(
    int ContractorId,
    string ContractorName,
    int EmployeeId,
    string WorkerName,
    string WorkerCode,
    DateOnly WorkDate,
    int SeenOnDaysInWindow,
    int MissedOnDaysInWindow,
    DateOnly? LastSeenDate,
    int MissedOnDaysInCurrentWeek)
{
    public int ActionabilityScore { get; init; }

    public string ActionabilityBand { get; init; } = "Low";

    public string ContractorOnDayStrength { get; init; } = "Minimum";

    public string ReasonText { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to an empty array, so readers can enumerate it without a null check. Record
    /// equality compares this list by reference, so rows holding equal but separate lists are not
    /// equal.
    /// </summary>
    public IReadOnlyList<string> ActionabilitySignals { get; init; } = Array.Empty<string>();

    public string EmploymentBasis { get; init; } = "C";

    public bool ToilEnabled { get; init; }

    public bool FlexEnabled { get; init; }

    public decimal AnnualLeaveBalance { get; init; }

    public decimal PersonalLeaveBalance { get; init; }

    public decimal ToilBalance { get; init; }

    /// <summary>
    /// Has no initializer, so it stays null unless set. The same holds for the other string
    /// properties below that have no default.
    /// </summary>
    public string SourceOrgCode { get; init; }

    public string CohortRegion { get; init; }

    public string SourceLabel { get; init; } = string.Empty;

    public int? LocationId { get; init; }

    public string LocationName { get; init; }

    public string LocationRegion { get; init; }

    public string LocationOrgCode { get; init; }

    public string SessionOrgCode { get; init; }

    /// <summary>
    /// Starts as an empty array rather than null when no timeline is supplied.
    /// </summary>
    public IReadOnlyList<AwolWorkerAttendanceDay> AttendanceTimeline { get; init; } =
        Array.Empty<AwolWorkerAttendanceDay>();
}
