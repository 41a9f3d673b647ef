using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IBlocksSetupPageQuery
{
    Task<BlocksSetupIndexSnapshot> GetIndexAsync(OrgSumm organisation, DateOnly asAtDate, CancellationToken cancellationToken = default);

    Task<BlocksSetupGroupSnapshot?> GetGroupAsync(OrgSumm organisation, string groupKey, DateOnly asAtDate, bool includeHistory = false, CancellationToken cancellationToken = default);

    Task<BlocksSetupBlock?> GetHistoryAsync(OrgSumm organisation, int fieldNumber, DateOnly asAtDate, CancellationToken cancellationToken = default);

    void Invalidate();
}
