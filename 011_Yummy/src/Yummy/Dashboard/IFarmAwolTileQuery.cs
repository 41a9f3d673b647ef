/*
 * Returns a tile summary payload for one organisation and work date, cancellable.
 */
using Talredex.Central;
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IFarmAwolTileQuery
{
	Task<AwolTileSummaryPayload> GetTileSummaryAsync(OrgSumm organisation, DateOnly workDate, CancellationToken cancellationToken = default);
}
