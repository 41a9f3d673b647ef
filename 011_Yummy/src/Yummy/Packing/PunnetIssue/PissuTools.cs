using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Works out a punnet issue week's set-up from its events: the punnet types in use, the packers
/// and the seven work days.
/// </summary>
public static class PissuTools
{
    /// <summary>
    /// The punnet types that any event names, in display order, then by description.
    /// </summary>
    public static PunnetType[] FindActivePunnetTypes(IEnumerable<PunnetType> punnetTypes, IEnumerable<PackingPunnet> events)
    {
        var ids = events.Select(a => a.PunnetTypeId).ToHashSet();
        return punnetTypes
            .Where(a => ids.Contains(a.PunnetTypeId))
            .OrderBy(a => a.DisplayOrder)
            .ThenBy(a => a.Description)
            .ToArray();
    }

    /// <summary>
    /// The packers are the employees with any event in the week, in employee id order; the days run
    /// Monday to Sunday from the week's start.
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
