using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Helpers for punnet issue sheets that need no screen.
/// </summary>
public static class PissuTools
{
    /// <summary>
    /// The punnet types that appear in the given punnet issue events, lighter first and then by
    /// description, as the sheet's columns are ordered. Types without events are left out.
    /// </summary>
    public static PunnetType[] FindActivePunnetTypes(IEnumerable<PunnetType> punnetTypes, IEnumerable<PackingPunnet> events)
    {
        var used = events.Select(e => e.PunnetTypeId).ToHashSet();
        return punnetTypes
            .Where(p => used.Contains(p.PunnetTypeId))
            .OrderBy(p => p.Weight)
            .ThenBy(p => p.Description)
            .ToArray();
    }

    /// <summary>
    /// A punnet issue week's set-up from its events: the punnet types in use, the packers (the
    /// employees with any event in the week, in employee id order) and the days Monday to Sunday.
    /// </summary>
    public static PunnetIssuePayRunConfig ScanForConfig(YummyWeek week, IEnumerable<EmployeeSummary> employees, IEnumerable<PunnetType> punnetTypes, IEnumerable<PackingPunnet> events)
    {
        var packerIds = events.Select(a => a.EmployeeId).ToHashSet();
        var packers = employees
            .Where(a => packerIds.Contains(a.EmployeeId))
            .OrderBy(a => a.EmployeeId)
            .ToArray();
        var days = Enumerable.Range(0, 7).Select(i => week.StartDate.Date.AddDays(i)).ToArray();
        return new PunnetIssuePayRunConfig(week.StartDate.Date, FindActivePunnetTypes(punnetTypes, events), packers, days);
    }
}
