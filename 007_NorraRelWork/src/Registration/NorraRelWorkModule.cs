using System.Reflection;
using NorraRel.Dashboard.Contracts;
using NorraRel.Work.Pages;

namespace NorraRel.Work.Registration;

/// <summary>
/// Lists the Work screens in the workspace navigation; they are shown to signed-in users.
/// </summary>
public sealed class NorraRelWorkModule : INorraRelModule
{
    /// <summary>
    /// Routes are found in the assembly that holds HostActivity, so the Work pages must live there.
    /// </summary>
    public Assembly RouteAssembly => typeof(HostActivity).Assembly;

    public IEnumerable<RazorScreenDefinition> GetScreens()
    {
        // All three screens are in the "Worker" group and are hidden from anyone not signed in.
        yield return new RazorScreenDefinition("host-activity", "/host-activity", "Host Activity", "Host Activity", "Worker", 40, typeof(HostActivity), CanShow: context => context.IsSignedIn);
        yield return new RazorScreenDefinition("timesheets", "/timesheets", "Timesheets", "Timesheets", "Worker", 50, typeof(Timesheets), CanShow: context => context.IsSignedIn);
        yield return new RazorScreenDefinition("work-reports", "/work-reports", "Work Reports", "Work Reports", "Worker", 60, typeof(WorkReports), CanShow: context => context.IsSignedIn);
    }

    public IEnumerable<RazorPageDefinition> GetPages()
    {
        // This module adds no pages or tiles beyond its screens.
        yield break;
    }

    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        yield break;
    }
}
