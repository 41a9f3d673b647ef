namespace Talredex.Work.Timesheets;

public enum WorkTimesheetHostStatus
{
    /// <summary>
    /// Loaded is zero, so an unset status reads as Loaded.
    /// </summary>
    Loaded = 0,
    NoRecords = 1,
    Failed = 2,
    Unsupported = 3,
    // Names callers use for the values above, and values they need beside them.
    Available = Loaded,
    Empty = NoRecords
}
