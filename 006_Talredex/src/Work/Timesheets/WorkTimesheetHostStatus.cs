namespace Talredex.Work.Timesheets;

public enum WorkTimesheetHostStatus
{
    /// <summary>
    /// Loaded is zero, so an unset status reads as Loaded.
    /// </summary>
    Loaded = 0,
    NoRecords = 1,
    Failed = 2,
    Unsupported = 3
}
