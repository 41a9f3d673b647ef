/*
 * Keeps a local datastore and an in-memory store of T in step with the server by sequence number.
 * PullAll fetches everything, or everything inside the keep window, replaces the datastore
 * contents, records the server time and highest sequence number, then reloads the memory store.
 * PullChanges reads that recorded version and asks only for later items, merging them in, and
 * falls back to PullAll when no time or version is recorded. Each pull first reports Syncing, then
 * Live, or on failure a status worked out against the server, and publishes status, detailed
 * status and data-change events to observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;


namespace Yummy.Client.Sync
{
	/// <summary>
	/// Syncs an IPP<T, PK> client from a YummyServer IPP<T> server
	/// </summary>
	public class SequenceSyncSlave<T, PK> : ISyncSlave where T : class where PK : IEquatable<PK>
	{
		/// <summary>
		/// Persistent store, which holds every pulled item plus the recorded sync time and sequence
		/// version.
		/// </summary>
		readonly ISeriousDatastore<T> store;
		/// <summary>
		/// In-memory copy that only receives items whose time is at or after its WindowStart.
		/// </summary>
		readonly ISeriousMemoryStore<T, PK> memstore;
		readonly YummyWebApiClient webapi;
		private readonly ISequenceQuery<T> query;
		private readonly ILoggerFacade logger;
		/// <summary>
		/// Reads an item's sequence number; the maximum over a batch becomes the stored sync
		/// version.
		/// </summary>
		private readonly Func<T, long> seqSelector;
		/// <summary>
		/// Reads an item's time, compared against the memory store's WindowStart to filter what it
		/// receives.
		/// </summary>
		private readonly Func<T, DateTimeOffset> timeSelector;

		TimeSpan refreshPeriod;
		TimeSpan maxTimeOffline;
		/// <summary>
		/// When set, pulls are limited to items newer than now minus this span; when null, PullAll
		/// requests everything since DateTimeOffset.MinValue.
		/// </summary>
		TimeSpan? keepWindow;

		/// <summary>
		/// Cached sync time; null means GetLastSyncTime must ask the datastore instead.
		/// </summary>
		DateTimeOffset? lastSyncTime;

		readonly Subject<SyncerStatus> statusChangedSubject = new Subject<SyncerStatus>();
		readonly Subject<(ISyncSlave source, SyncerStatus status, string message)> syncStatusChangedDetailedSubject = new Subject<(ISyncSlave source, SyncerStatus status, string message)>();
		readonly Subject<Type> dataChangedSubject = new Subject<Type>();

		SyncerStatus syncroStatus = SyncerStatus.NotInitializedYet;

		public SequenceSyncSlave(
			ISeriousDatastore<T> store,
			ISeriousMemoryStore<T, PK> memstore,
			YummyWebApiClient webApiClient,
			ISequenceQuery<T> query,
			ILoggerFacade logger,
			TimeSpan maxTimeOffline,
			TimeSpan refreshPeriod,
			TimeSpan? keepWindow,
			Func<T, long> seqSelector,
			Func<T, DateTimeOffset> timeSelector,
			string title
			)
		{
			this.store = store;
			this.memstore = memstore;
			this.webapi = webApiClient;
			this.query = query;
			this.logger = logger;
			this.maxTimeOffline = maxTimeOffline;
			this.refreshPeriod = refreshPeriod;
			this.keepWindow = keepWindow;
			this.seqSelector = seqSelector;
			this.timeSelector = timeSelector;

			// Writes the field rather than the property, so no status event is emitted during
			// construction and observers first see a change on the first pull.
			this.syncroStatus = SyncerStatus.Offline;

			Title = title;
		}

		/// <summary>
		/// TotalMinutes is a double, so only an exact zero counts: a 30-second limit gives 0.5 and
		/// returns false.
		/// </summary>
		public bool RequiresPermanentConnection => maxTimeOffline.TotalMinutes == 0;

		public TimeSpan RefreshPeriod { get => refreshPeriod; set => refreshPeriod = value; }
		
		public TimeSpan MaxTimeOffline { get => maxTimeOffline; private set => maxTimeOffline = value; }
		public TimeSpan? KeepWindow { get => keepWindow; private set => keepWindow = value; }

		public string Title { get; }

		public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();
		public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();
		public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();

		public SyncerStatus SyncroStatus
		{
			get => syncroStatus;
			// Emits on every assignment, even when the value is unchanged; RefreshStatus checks
			// for equality itself before calling.
			private set
			{
				syncroStatus = value;
				statusChangedSubject.OnNext(value);
			}
		}

		public async Task<DateTimeOffset?> GetLastSyncTime()
		{
			if (lastSyncTime.HasValue)
				return lastSyncTime;
			else
				return await store.GetSyncTimeAsync();
		}

		public async Task<ResultMessage> HardReset()
		{
			// Clears the cache first, so a GetLastSyncTime call made during the reset goes to the
			// store rather than returning the old time.
			lastSyncTime = null;
			await store.ClearSyncInfo();
			await store.ClearAsync();
			memstore.Clear();
			return ResultMessage.EmptySuccess;
		}

		public async Task<ResultMessage> PullAll()
		{
			object metrics = SyncMetrics.Start(webapi);
			UpdateSyncStatus(SyncerStatus.Syncing, SyncerStatus.Syncing.ToString());
			IEnumerable<T> things = null;

			DateTimeOffset serverTime;

			try
			{
				// Server time is taken before the data query runs and is what gets recorded as the
				// sync time.
				serverTime = await SyncUtil.GetCurrentServerTime(webapi);
				Task<ResultMessage<IEnumerable<T>>> getData = 
					keepWindow.HasValue ? 
						query.PullSinceAsync(DateTimeOffset.Now - keepWindow.Value) :
						query.PullSinceAsync(DateTimeOffset.MinValue);

				await Task.WhenAll(getData);

				var result = getData.Result;

				// A successful response with a null result counts as a failure too, and nothing in
				// the store has been touched yet.
				if (!result.Success || result.Result == null)
				{
					var status = await SyncUtil.WotsMyStatus(this, webapi);
					UpdateSyncStatus(status, result.Message);

					SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false,
						null, null, null, null, result.Message);

					return ResultMessage.Fail(result.Message);
				}

				things = result.Result.ToList();
			}
			catch (Exception ex)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
				UpdateSyncStatus(status, ex.Message);

				logger.Error(ex);

				SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false,
					null, null, null, null, ex.Message);

				return ResultMessage.Fail(ex.Message);
			}

			try
			{
				SyncMetrics.ApiCompleted(metrics);

				// The store is emptied before the insert, so its contents are replaced rather than
				// merged.
				lastSyncTime = null;
				await store.ClearSyncInfo();
				await store.ClearAsync();

				// Null for an empty batch; for sequence numbers 3, 7 and 5 it is 7.
				var maxSeqId = things.Count() == 0 ? (long?)null : things.Max(a => seqSelector(a));

				if (!await store.InsertManyAsync(things))
					throw new Exception("Datastore update failed");

				// With no items, only the server time is recorded and this call writes no version.
				if (maxSeqId.HasValue)
				{
					await store.SetSyncVersionAsync(serverTime, maxSeqId.Value);
				}
				else
				{
					await store.SetSyncTimeAsync(serverTime);
				}

				// The memory store gets only the items inside its window, while the datastore
				// keeps all of them.
				memstore.LoadAll(things.Where(a => timeSelector(a) >= memstore.WindowStart));

				UpdateSyncStatus(SyncerStatus.Live);
				dataChangedSubject.OnNext(typeof(T));

				SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), true,
					things.Count(), null, null, maxSeqId, null);

				return ResultMessage.EmptySuccess;
			}
			catch (Exception ex)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi);
				UpdateSyncStatus(status, ex.Message);

				logger.Error(ex);

				SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false,
					things?.Count(), null, null, null, ex.Message);
				
				return ResultMessage.Fail("Failed to sync " + typeof(T).FullName + ": " + ex.Message);
			}
		}

		public async Task<ResultMessage> PullChanges()
		{
			object metrics = SyncMetrics.Start(webapi);
			UpdateSyncStatus(SyncerStatus.Syncing, SyncerStatus.Syncing.ToString());

			IEnumerable<T> things = null;

			var syncVersionBefore = (long?)null;
			var syncVersionAfter = (long?)null;

			try
			{
				var serverTime = await SyncUtil.GetCurrentServerTime(webapi);

				// Both a sync time and a version are needed to ask for changes; if either is
				// missing, PullAll is used instead.
				var st = await store.GetSyncTimeAsync();
				var f = await store.GetSyncVersionAsync();
				syncVersionBefore = f;

				var syncwindow = keepWindow.HasValue ? DateTime.Now - keepWindow.Value : (DateTime?)null;

				if (!st.HasValue || !f.HasValue)
				{
					// PullAll does it all - can't do more with what we know
					return await PullAll();
				}
				
				// Asks only for items after the stored version, limited to the keep window when
				// one is set.
				var result = await query.PullAfterAsync((int)f.Value, syncwindow);

				if (!result.Success)
				{
					var status = await SyncUtil.WotsMyStatus(this, webapi);
					UpdateSyncStatus(status, result.Message);

					SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullChanges), false,
						null, null, syncVersionBefore, null, result.Message);

					return ResultMessage.Fail(result.Message);
				}

				SyncMetrics.ApiCompleted(metrics);

				things = result.Result.ToList();

				// Continue even though things.Count() == 0.
				// For server implementations that don't return things with SeqId == request SeqId
				if (things.Count() != 0)
				{
					var maxSeqId = (long?)things.Max(a => seqSelector(a));

					if (!await store.MergeAsync(things))
						throw new Exception("Merging to datastore failed");
					
					// The stored version advances to the highest sequence number received, so the
					// next call requests only items after it.
					await store.SetSyncVersionAsync(serverTime, maxSeqId.Value);
					// Cleared so the new time is read back from the store.
					lastSyncTime = null;

					syncVersionAfter = maxSeqId;

					// An uninitialized memory store is skipped rather than partly filled with just
					// this batch.
					if (memstore.Initialized)
						memstore.Merge(things.Where(a => timeSelector(a) >= memstore.WindowStart));
				}
				else
				{
					// No new items: the version stays the same, only the time moves on, and the
					// time is cached locally.
					await store.SetSyncTimeAsync(serverTime);

					lastSyncTime = serverTime;
					syncVersionAfter = syncVersionBefore;
				}
			}
			catch (Exception ex)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi);
				UpdateSyncStatus(status, ex.Message);

				logger.LogError(ex);

				SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullChanges), false,
						things?.Count(), null, syncVersionBefore, syncVersionAfter, ex.Message);

				return ResultMessage.Fail("Failed to sync " + typeof(T).FullName + ": " + ex.Message);
			}
			finally
			{
				// Want to preserve last syncVersion,not last keepwindow time
				// Window is used to preseve resources, not for behaviour
				await store.ClearOldAsync();
			}

			// DataChanged fires only when new items arrived, while the status is set to Live
			// either way.
			if (things.Count() > 0)
				dataChangedSubject.OnNext(typeof(T));

			UpdateSyncStatus(SyncerStatus.Live);

			SyncMetrics.Completed(logger, metrics, Title, nameof(SequenceSyncSlave<T, PK>), typeof(T).Name, nameof(PullChanges), true,
				things.Count(), null, syncVersionBefore, syncVersionAfter, null);

			return ResultMessage.EmptySuccess;

		}

		/// <summary>
		/// Sets the plain status, which emits its own event, then emits the detailed event with
		/// this slave and the message.
		/// </summary>
		void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
		{
			SyncroStatus = newStatus;
			syncStatusChangedDetailedSubject.OnNext((this, newStatus, message));
		}

		public async Task RefreshStatus()
		{
			// Skipped while a pull is running, so a server check can't overwrite Syncing before
			// that pull finishes.
			if (syncroStatus == SyncerStatus.Syncing)
			{
				return;
			}

			var challengerStatus = await SyncUtil.WotsMyStatus(this, webapi);

			// Returns early when nothing changed, because the property setter would otherwise
			// re-emit the same status.
			if (syncroStatus == challengerStatus)
				return;

			UpdateSyncStatus(challengerStatus);
		}
	}
}
