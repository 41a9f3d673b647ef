using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IPickingSessionsPageQuery
{
    Task<IReadOnlyList<PickSession>> GetSessionsAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PerfPicker>> GetPickerPerformanceAsync(OrgSumm organisation, PickSession session, CancellationToken cancellationToken = default);
}
