using Yummy.Sync;

namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncer for a screen that is ready to read only when its child syncers are.
	/// </summary>
	public interface IScreenSyncer:ISyncSlave
	{
		bool IsReadyToRead { get;  }
		IEnumerable<ISyncSlave> ChildSyncers { get; }
	}

	/// <summary>
	/// How much a screen needs fresh data before it shows.
	/// </summary>
	public enum ScreenSyncNeed
	{
		// Flow/picking screens when current data drives ordering, load-plan, dispatch, or operational posting.
		RequiredFresh,

		// Read/report screens or views that can safely use already-local data.
		RequiredLocalAnyFreshness,

		// Screen should try to refresh, but stale local data is acceptable.
		PreferredFresh,

		// Useful warm-up data, not required for first render.
		OptionalWarm,

		// Rare/long-running jobs. Never part of ordinary startup.
		ManualOnly
	}

	/// <summary>
	/// Order in which groups of sync work run, from startup essentials to manual jobs.
	/// </summary>
	public enum SyncPhase
	{
		Shell,        // employee resources, auth-support data
		Minimum,      // startup dependency data only
		Reference,    // farm/current reference lookup data
		Operational,  // live/operational workflow data
		Heavy,        // large report/reference data
		Manual,       // rare or long-running jobs
		SmallRequired = Minimum, SmallOptional = Reference, WindowRequired = Operational, Background = Heavy
	}

	/// <summary>
	/// A stale-but-usable outcome is kept apart from an outright failure.
	/// </summary>
	public enum SyncRunHealth
	{
		Healthy,
		DegradedStaleUsable,
		Failed
	}

	public enum SyncFailureKind
	{
		None,
		TransientNetwork,
		Timeout,
		Server,
		Unknown
	}

	/// <summary>
	/// Kind of sync strategy a data set uses.
	/// </summary>
	public enum SyncShape
	{
		Basic,
		Timeframe,
		Regular,
		Sequence,
		ChangeTracking,
		Composite,
		Custom,
		CleanList = Basic, MixedLiveReferenceList = ChangeTracking, AppendEvidence = Sequence, MutableRecord = Regular
	}
}
