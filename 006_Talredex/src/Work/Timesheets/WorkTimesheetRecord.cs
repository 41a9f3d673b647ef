/*
 * Describes one timesheet entry for a single work date, bundling identity, participant, session,
 * activity, location, division, time, processing and audit parts; the nested parts default to new
 * instances, but Session has no initializer.
 */
using Talredex.Work.Time;
using Talredex.Work.Activity;
using Talredex.Work.Sessions;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetRecord
{
    public WorkTimesheetIdentity Identity { get; init; } = new();
    public DateOnly WorkDate { get; init; }
    public WorkParticipantIdentity Participant { get; init; } = new();
    public WorkSessionContext Session { get; init; }
    public WorkSessionActivity Activity { get; init; } = new();
    public WorkSessionLocation Location { get; init; } = new();
    public WorkSessionDivision Division { get; init; } = new();
    public WorkTimeSegment Time { get; init; } = new();
    public WorkTimesheetProcessing Processing { get; init; } = new();
    public WorkTimesheetAudit Audit { get; init; } = new();
}

public record WorkTimesheetProcessing
{
    public WorkTimesheetProcessingState State { get; init; }
    /// <summary>
    /// Null when the entry has no pay run id, unlike the identity key, which turns a missing
    /// SourceRecordId into an empty string.
    /// </summary>
    public string? SourcePayRunId { get; init; }
}
