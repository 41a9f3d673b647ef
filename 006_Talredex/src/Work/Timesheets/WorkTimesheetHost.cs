/*
 * Carry a timesheet query and its outcome: an organisation, a date range, employer and participant
 * lists and a deleted-entries flag go in, and a status, summary, records and errors come out.
 */
using Talredex.Work.Activity;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetHostRequest
{
    public OrganisationDisplay Organisation { get; init; } = new();
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public EmployerDisplay[] Employers { get; init; } = [];
    public WorkParticipantKey[] Participants { get; init; } = [];
    public bool IncludeDeleted { get; init; }
}

public record WorkTimesheetHostResult
{
    public OrganisationDisplay Organisation { get; init; } = new();
    public WorkTimesheetHostStatus Status { get; init; }
    public WorkTimesheetSummary Summary { get; init; } = new();
    /// <summary>
    /// Records and Errors default to empty arrays, so a result built without them can be iterated
    /// without null checks.
    /// </summary>
    public WorkTimesheetRecord[] Records { get; init; } = [];
    public WorkTimesheetError[] Errors { get; init; } = [];
}
