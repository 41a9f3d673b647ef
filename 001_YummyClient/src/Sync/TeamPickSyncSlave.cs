using System;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs team picks through sequence-based sync, keyed by Guid.
	/// </summary>
	public class TeamPickSyncSlave : SequenceSyncSlave<Yummy.Picking.TeamPick, Guid>
	{
	}
}
