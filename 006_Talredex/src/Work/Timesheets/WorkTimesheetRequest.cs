/*
 * Holds timesheet request inputs: a DateOnly start and end, an optional home organisation code,
 * organisation codes, participant keys and an IncludeDeleted flag.
 */
using System;
using Talredex.Work.Activity;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetRequest
{
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }

    public string? HomeOrgCode { get; init; }

    public string[] OrganisationCodes { get; init; } = [];

    public WorkParticipantKey[] Participants { get; init; } = [];

    public bool IncludeDeleted { get; init; }
}
