using System;
using Yummy.Sync;
using Yummy.Work;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs raw timesheet records through sequence-based sync, keyed by Guid.
	/// </summary>
	public class TimesheetSyncSlave : SequenceSyncSlave<RawTimesheetRecord, Guid>
	{
	}
}
