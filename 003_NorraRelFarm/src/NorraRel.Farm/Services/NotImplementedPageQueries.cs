/*
 * Four query implementations that return already-completed tasks with empty lists, empty snapshots
 * or null. None of them reads its organisation, date range or session argument.
 */
using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NotImplementedPickingResourcesPageQuery : IPickingResourcesPageQuery
{
    public Task<PickingResourcesPageSnapshot> GetAsync(
        OrgSumm organisation,
        CancellationToken cancellationToken = default)
    {
        // The empty snapshot carries an explanatory message in place of resource data.
        return Task.FromResult(PickingResourcesPageSnapshot.Empty(
            "Picking resource loading is not implemented for this host yet."));
    }
}

public sealed class NotImplementedPickingSessionsPageQuery : IPickingSessionsPageQuery
{
    public Task<IReadOnlyList<PickSession>> GetSessionsAsync(
        OrgSumm organisation,
        DateOnly startDate,
        DateOnly endDate,
        CancellationToken cancellationToken = default)
    {
        // Returns an empty array rather than null, so callers can enumerate it without a null
        // check. The date range is not applied.
        return Task.FromResult<IReadOnlyList<PickSession>>(Array.Empty<PickSession>());
    }

    public Task<IReadOnlyList<PerfPicker>> GetPickerPerformanceAsync(
        OrgSumm organisation,
        PickSession session,
        CancellationToken cancellationToken = default)
    {
        // Returns an empty list for any session passed, including null, since the argument is not
        // read.
        return Task.FromResult<IReadOnlyList<PerfPicker>>(Array.Empty<PerfPicker>());
    }
}

public sealed class NoOpHarvestProductionSeasonQuery : IHarvestProductionSeasonQuery
{
    public Task<BlockUnitProductionSeasonWindowRead?> GetBlockUnitHarvestSeasonWindowAsync(
        OrgSumm organisation,
        YummySeason season,
        CancellationToken cancellationToken = default)
    {
        // Null here means there is no harvest season window, for any organisation or season.
        return Task.FromResult<BlockUnitProductionSeasonWindowRead?>(null);
    }
}

public sealed class NoOpProductionPredictionActivityQuery : IProductionPredictionActivityQuery
{
    public Task<WorkActivitySnapshot?> GetActivityAsync(
        OrgSumm organisation,
        DateOnly startDate,
        DateOnly endDate,
        CancellationToken cancellationToken = default)
    {
        // Returns null activity for every date range, even one whose end date is before its start.
        return Task.FromResult<WorkActivitySnapshot?>(null);
    }
}
