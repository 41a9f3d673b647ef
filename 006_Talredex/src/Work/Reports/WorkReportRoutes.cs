/*
 * Holds the report bundle route, "work/reports/artifacts/bundle", and the permission string for
 * viewing reports.
 */
namespace Talredex.Work.Reports;

public static class WorkReportRoutes
{
    public const string BasePath = "work/reports";
    public const string BundlePath = "/artifacts/bundle";
    public const string Bundle = BasePath + BundlePath;
}

public static class WorkReportPermissions
{
    public const string View = "work.reports";
}
