/*
 * Joins the base path and sub-path into "work/timesheets/snapshot".
 */
namespace Talredex.Work.Timesheets;

public static class WorkTimesheetRoutes
{
    public const string BasePath = "work/timesheets";
    public const string SnapshotPath = "/snapshot";
    public const string Snapshot = BasePath + SnapshotPath;
}
