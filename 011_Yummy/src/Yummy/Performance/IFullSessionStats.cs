/*
 * Extends session stats with a sequence of per-contractor session stats.
 */
namespace Yummy.Performance;

public interface IFullSessionStats : ISessionStats
{
    IEnumerable<ISessionStats> ContractorSessions { get; }
}
