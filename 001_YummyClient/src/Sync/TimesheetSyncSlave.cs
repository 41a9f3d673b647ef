/*
 * Syncs raw timesheet records by sequence, passing every setting unchanged to SequenceSyncSlave.
 * The key selector uses the int SequenceId and the time value comes from Timestamp. Unlike the
 * Guid-keyed slaves, the key is read directly rather than through a null-forgiving .Value.
 */
using Yummy.Client.DataStore;
using Yummy.Logging;
using System;
using Yummy.Sync;
using Yummy.Work;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs raw timesheet records through sequence-based sync, keyed by their TimeSheetId.
	/// </summary>
	public class TimesheetSyncSlave : SequenceSyncSlave<RawTimesheetRecord, int>
	{
		public TimesheetSyncSlave(ISeriousDatastore<RawTimesheetRecord> store, ISeriousMemoryStore<RawTimesheetRecord, int> memstore, YummyWebApiClient webApiClient, ISequenceQuery<RawTimesheetRecord> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan? keepWindow, string title)
			: base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, a => a.SequenceId, a => a.Timestamp, title)
		{
		}
	}
}
