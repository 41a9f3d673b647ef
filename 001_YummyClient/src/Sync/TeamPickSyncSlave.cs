/*
 * Syncs team picks by sequence, passing every setting unchanged to SequenceSyncSlave and supplying
 * TeamPickId as the Guid key and PickedAt as the time value. The key selector reads
 * TeamPickId!.Value, so the id must be set before a pick is keyed.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
	public class TeamPickSyncSlave : SequenceSyncSlave<Yummy.Picking.TeamPick, Guid>
	{
		public TeamPickSyncSlave(ISeriousDatastore<Yummy.Picking.TeamPick> store, ISeriousMemoryStore<Yummy.Picking.TeamPick, Guid> memstore, YummyWebApiClient webApiClient, ISequenceQuery<Yummy.Picking.TeamPick> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan? keepWindow, string title)
			: base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, a => a.TeamPickId!.Value, a => a.PickedAt, title)
		{
		}
	}
}
