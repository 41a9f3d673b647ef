using System;
using Yummy.Client.DataStore;
using Yummy.Packing;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs packed trays through sequence-based sync, keyed by Guid.
	/// </summary>
	public class PackedTraySyncSlave : SequenceSyncSlave<PackedTray, Guid>
	{
	}
}
