/*
 * Describes a generated timesheet for a date range. It holds per-host summaries with a status, an
 * overall summary, the individual records and any errors. The array and summary properties default
 * to empty instances rather than null.
 */
using Talredex.Work.Activity;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetSnapshot
{
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    /// <summary>
    /// Defaults to the moment the object is created, in UTC, unless an initializer sets it.
    /// </summary>
    public DateTimeOffset GeneratedAt { get; init; } = DateTimeOffset.UtcNow;
    public WorkTimesheetHostSnapshot[] Hosts { get; init; } = [];
    public WorkTimesheetSummary Summary { get; init; } = new();
    public WorkTimesheetRecord[] Records { get; init; } = [];
    public WorkTimesheetError[] Errors { get; init; } = [];
}

public record WorkTimesheetHostSnapshot
{
    public OrganisationDisplay Organisation { get; init; } = new();
    public WorkTimesheetHostStatus Status { get; init; }
    public WorkTimesheetSummary Summary { get; init; } = new();
}
