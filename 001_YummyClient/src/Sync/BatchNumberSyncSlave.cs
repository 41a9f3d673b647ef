using Yummy.Packing;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs batch numbers through sequence-based sync, keyed by Guid.
	/// </summary>
	public class BatchNumberSyncSlave : SequenceSyncSlave<BatchNumber, Guid>
	{
	}
}
