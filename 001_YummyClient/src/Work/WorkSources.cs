using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Client.Work;

/// <summary>
/// One kind of recorded work as the work reporter reads it, from "work/detail/{kind}": the rows of
/// a date range, collapsed by the API as asked.
/// </summary>
public abstract class WorkSourceWebQuery(YummyWebApiClient api, string kind, string name) : IWorkSource
{
    public string Name => name;

    public async Task<IEnumerable<WorkDetails>> GetWorkDetail(IDateRange dateRange, bool collapsePeriod = false, bool collapseEmployeeId = false, bool collapseRate = false)
    {
        var flags = $"collapsePeriod={Flag(collapsePeriod)}&collapseEmployeeId={Flag(collapseEmployeeId)}&collapseRate={Flag(collapseRate)}";
        return await api.GetAsync<IEnumerable<WorkDetails>>($"work/detail/{kind}/{dateRange.StartDate:yyyy-MM-dd}/{dateRange.EndDate:yyyy-MM-dd}?{flags}");
    }

    private static string Flag(bool value) => value ? "true" : "false";
}

/// <summary>
/// Picking paid by the unit.
/// </summary>
public class PickPayWorkSource(YummyWebApiClient api) : WorkSourceWebQuery(api, "pickpay", "Picking");

/// <summary>
/// Hours on timesheets.
/// </summary>
public class HourlyWorkSource(YummyWebApiClient api) : WorkSourceWebQuery(api, "hourly", "Hourly");

/// <summary>
/// Piece work.
/// </summary>
public class PieceWorkSource(YummyWebApiClient api) : WorkSourceWebQuery(api, "piece", "Piece work");
