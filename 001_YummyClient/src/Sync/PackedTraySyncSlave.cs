/*
 * Syncs packed trays by sequence, passing every setting unchanged to SequenceSyncSlave and
 * supplying SequenceNumber as the Guid key and PackedAt as the time value. The key selector reads
 * SequenceNumber!.Value, so it must be set before a tray is keyed.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
	public class PackedTraySyncSlave : SequenceSyncSlave<PackedTray, Guid>
	{
		public PackedTraySyncSlave(ISeriousDatastore<PackedTray> store, ISeriousMemoryStore<PackedTray, Guid> memstore, YummyWebApiClient webApiClient, ISequenceQuery<PackedTray> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan? keepWindow, string title)
			: base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, a => a.SequenceNumber!.Value, a => a.PackedAt, title)
		{
		}
	}
}
