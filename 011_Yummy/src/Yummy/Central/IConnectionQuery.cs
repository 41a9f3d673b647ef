/*
 * Fetches an organisation's connections and blob tokens by organisation code, or a worker's token
 * by worker id; all results can be null.
 */
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Central;

public interface IConnectionQuery
{
	Task<Connections?> GetConnectionsAsync(string orgCode);
	Task<string?> GetPassportOCRBlobTokenAsync(string orgCode);
	Task<string?> GetWorkerBlobTokenAsync(long workerId);
	Task<string?> GetFarmBlobTokenAsync(string orgCode);
}
