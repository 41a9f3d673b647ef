/*
 * Syncs batch numbers by sequence, passing every setting unchanged to SequenceSyncSlave and
 * supplying Id as the Guid key and Created as the time value. The key selector reads Id!.Value, so
 * Id must be set on an item before it is keyed.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
	public class BatchNumberSyncSlave : SequenceSyncSlave<BatchNumber, Guid>
	{
		public BatchNumberSyncSlave(ISeriousDatastore<BatchNumber> store, ISeriousMemoryStore<BatchNumber, Guid> memstore, YummyWebApiClient webApiClient, ISequenceQuery<BatchNumber> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan? keepWindow, string title)
			: base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, a => a.Id!.Value, a => a.Created, title)
		{
		}
	}
}
