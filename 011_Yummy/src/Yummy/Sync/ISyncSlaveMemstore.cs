/*
 * A syncer that also keeps an in-memory store it can clear or initialise.
 */
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Sync
{
  public interface ISyncSlaveMemstore: ISyncSlave
  {
    Task<ResultMessage> ClearMemstore();
    
    Task<ResultMessage> InitMemstore();
  }
}
