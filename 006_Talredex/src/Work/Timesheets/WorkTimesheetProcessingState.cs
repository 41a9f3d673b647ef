/*
 * Numbers timesheet states: unassigned 0, assigned to a pay run 1, deleted 2.
 */
namespace Talredex.Work.Timesheets;

public enum WorkTimesheetProcessingState
{
    Unassigned = 0,
    PayRunAssigned = 1,
    Deleted = 2
}
