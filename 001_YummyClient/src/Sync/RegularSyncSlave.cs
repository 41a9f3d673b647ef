using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Sync;

public class RegularSyncSlave<T, PK>(
	IRegularDatastore<T, PK> store,
	IRegularMemoryStore<T, PK> memstore,
	YummyWebApiClient webApiClient,
	IRegularQuery<T, PK> query,
	ILoggerFacade logger,
	TimeSpan maxTimeOffline,
	TimeSpan refreshPeriod,
	TimeSpan keepWindow,
	string title) : ISyncSlave
	where T : class
	where PK : IEquatable<PK>
{
	readonly IRegularDatastore<T, PK> store = store;
	readonly IRegularMemoryStore<T, PK> memstore = memstore;
	readonly YummyWebApiClient webapi = webApiClient;
	readonly IRegularQuery<T, PK> query = query;
	readonly ILoggerFacade logger = logger;

	readonly Subject<SyncerStatus> statusChangedSubject = new();
	readonly Subject<(ISyncSlave Sender, SyncerStatus NewStatus, string Message)> syncStatusChangedDetailedSubject = new();
	readonly Subject<Type> dataChangedSubject = new();

	SyncerStatus syncroStatus = SyncerStatus.Offline;
	DateTimeOffset? lastSyncTime = null;

	public bool RequiresPermanentConnection => this.MaxTimeOffline.TotalMinutes == 0;

	public TimeSpan RefreshPeriod
	{
		get => refreshPeriod;
		set => refreshPeriod = value;
	}

	public TimeSpan MaxTimeOffline { get; private set; } = maxTimeOffline;

	public TimeSpan KeepWindow { get; private set; } = keepWindow;

	public string Title { get; } = title;

	public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();

	public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();

	public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();

	public SyncerStatus SyncroStatus
	{
		get => syncroStatus;
		private set
		{
			this.syncroStatus = value;
			statusChangedSubject.OnNext(value);
		}
	}

	public async Task<DateTimeOffset?> GetLastSyncTime()
	{
		return this.lastSyncTime != null ? this.lastSyncTime
			: await store.GetSyncTimeAsync();
	}

	public async Task<ResultMessage> HardReset()
	{
		lastSyncTime = null;
		await store.ClearSyncInfo();
		await store.ClearAsync();
		memstore.Clear();
		return ResultMessage.EmptySuccess;
	}

	public async Task<ResultMessage> PullAll()
	{
		// Measure the full operation in a single place; API time is added via webapi.ApiStopwatch
		var metrics = SyncMetrics.Start(webapi);
		// Update Synclet Status to syncing
		UpdateSyncStatus(SyncerStatus.Syncing, SyncerStatus.Syncing.ToString());
		IEnumerable<T>? items = null;
		try
		{
			var serverTime = await SyncUtil.GetCurrentServerTime(webapi);

			var tasks = new Task<ResultMessage<IEnumerable<T>>>[]
						{
							query.PullSinceAsync(DateTimeOffset.Now.Add(-keepWindow))
						};
			await Task.WhenAll(tasks);
			var changes = await tasks[0];

			if (!changes.Success)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, null);

				this.UpdateSyncStatus(status, changes.Message);

				// Measure the full sync via SyncMetrics
				logger.Debug($"{typeof(T).Name}.PullAll() - {changes.Message}");

				SyncMetrics.Completed(logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullAll", false,
					errorMessage: changes.Message);

				return ResultMessage.Fail(changes.Message);
			}

			items = changes.Result.ToList();

			SyncMetrics.ApiCompleted(metrics);

			lastSyncTime = null;
			await store.ClearSyncInfo();
			if (!await store.ClearAsync())
				throw new Exception("Datastore clear failed");

			if (!await store.InsertManyAsync(items))
				throw new Exception("Datastore insert failed");

			// "Closer into the past for safety"
			lastSyncTime = serverTime.AddSeconds(-5);
			await store.SetSyncTimeAsync(lastSyncTime.Value);

			// Update memory store
			memstore.LoadAll(items);

			UpdateSyncStatus(SyncerStatus.OK);
			dataChangedSubject.OnNext(typeof(T));

			// Measure the full sync via SyncMetrics
			SyncMetrics.Completed(logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullAll", true,
				recordCount: items.Count());

			return ResultMessage.EmptySuccess;
		}
		catch (Exception ex)
		{
			var status = await SyncUtil.WotsMyStatus(this, webapi, null);

			this.UpdateSyncStatus(status, ex.Message);

			this.logger.Error(ex);

			// Measure the full sync via SyncMetrics
			SyncMetrics.Completed(this.logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullAll", false,
				recordCount: items?.Count(), errorMessage: ex.Message);

			return ResultMessage.Fail($"Failed to sync {typeof(T).FullName}: {ex.Message}");
		}
		finally
		{
			// Pruning runs on every outcome, including early failure returns. Its own exception is
			// logged so it cannot replace the result already returned.
			try
			{
				await store.ClearOldAsync();
			}
			catch (Exception ex)
			{
				logger.LogError(ex);
			}
		}
	}

	/// <summary>
	/// Incremental sync.
	/// </summary>
	public async Task<ResultMessage> PullChanges()
	{
		// Measure the full operation in a single place; API time is added via webapi.ApiStopwatch
		var metrics = SyncMetrics.Start(webapi);
		// Update Synclet Status to syncing
		UpdateSyncStatus(SyncerStatus.Syncing, SyncerStatus.Syncing.ToString());
		IEnumerable<T>? changes = null;
		IEnumerable<PK>? deleted = null;
		try
		{
			var syncTime = await store.GetSyncTimeAsync();

			// We have to limit sync to the memory "folding window" so that we get time to "foldover" records
			if (syncTime is null || syncTime < DateTimeOffset.Now.Add(-keepWindow))
			{
				// Do a HARD RESET!
				// Re-use existing code!
				try
				{
					// PullAll reports its own status, metrics and data-changed event. This method
					// returns its result unchanged.
					return await this.PullAll();
				}
				finally
				{
					// Measure the full sync via SyncMetrics
					 SyncMetrics.ApiCompleted(metrics);
				}
			}

			// We have to limit sync to the memory "folding window" so that we get time to "foldover" records
			var serverTime = await SyncUtil.GetCurrentServerTime(webapi);
			var keepSince = serverTime.Add(-keepWindow);

			// Updates and deletions are fetched in parallel, both since the same stored sync time.
			// The casts below depend on this array order.
			var tasks = new Task[]
						{
							this.query.PullChangesAsync(syncTime.Value, keepSince),
							this.query.GetDeletedAsync(syncTime.Value),
						};
			await Task.WhenAll(tasks);

			var updatesTask = (Task<ResultMessage<IEnumerable<T>>>)tasks[0];
			var deletesTask = (Task<ResultMessage<IEnumerable<PK>>>)tasks[1];

			var updatesRes = await updatesTask;
			var deletesRes = await deletesTask;

			// Either failure aborts before anything is written, so the stored sync time stays put
			// and the next call retries the same range.
			if (!updatesRes.Success)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, null);

				this.UpdateSyncStatus(status, updatesRes.Message);

				// Measure the full sync via SyncMetrics
				this.logger.Debug($"{typeof(T).Name}.PullChanges() - {updatesRes.Message}");

				SyncMetrics.Completed(this.logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullChanges", false,
					errorMessage: updatesRes.Message);

				return ResultMessage.Fail(updatesRes.Message);
			}

			if (!deletesRes.Success)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, null);

				this.UpdateSyncStatus(status, deletesRes.Message);

				// Measure the full sync via SyncMetrics
				this.logger.Debug($"{typeof(T).Name}.PullChanges() - {deletesRes.Message}");

				SyncMetrics.Completed(this.logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullChanges", false,
					recordCount: changes?.Count(), recordsPhysicallyDeleted: deleted?.Count(), errorMessage: deletesRes.Message);

				return ResultMessage.Fail(deletesRes.Message);
			}

			SyncMetrics.ApiCompleted(metrics);

			// The result is materialized once, since it is counted several times below.
			changes = updatesRes.Result.ToList();

			if (changes.Any())
			{
				if (!await store.MergeAsync(changes))
					throw new Exception("Merging to datastore failed");

				// Only update memory store if it has been initialized!!!!
				if (this.memstore.Initialized)
					this.memstore.Merge(changes);
			}

			// Deletions are applied after merges. A record that appears in both lists ends up
			// removed.
			deleted = deletesRes.Result.ToList();

			if (deleted.Any())
			{
				if (!await store.DeleteAsync(deleted))
					throw new Exception("Deleting from datastore failed");

				// Only update memory store if it has been initialized!!!!
				if (this.memstore.Initialized)
					this.memstore.Delete(deleted);
			}

			// "Closer into the past for safety"
			this.lastSyncTime 	= serverTime.AddSeconds(-5);
			// The sync time is advanced only after both merge and delete succeeded. Any exception
			// before this leaves it unchanged, so the same changes are pulled again.
			await store.SetSyncTimeAsync(this.lastSyncTime.Value);
		}
		catch (Exception ex)
		{
			var status = await SyncUtil.WotsMyStatus(this, webapi, null);

			this.UpdateSyncStatus(status, ex.Message);

			this.logger.LogError(ex);

			// Measure the full sync via SyncMetrics
			SyncMetrics.Completed(this.logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullChanges", false,
				recordCount: changes?.Count(), recordsPhysicallyDeleted: deleted?.Count(), errorMessage: ex.Message);

			return ResultMessage.Fail($"Failed to sync {typeof(T).FullName}: {ex.Message}");
		}
		finally
		{
			// Unlike PullAll, a failure here is not caught. It replaces the method's result,
			// including a failure already returned from the catch block.
			await store.ClearOldAsync();
		}

		// Execution reaches here only after the try block ran to its end, which always assigns
		// changes. The event is raised only when records were merged; deletions alone do not raise
		// it.
		if (changes!.Count() > 0)
			dataChangedSubject.OnNext(typeof(T));

		UpdateSyncStatus(SyncerStatus.OK);

		// Measure the full sync via SyncMetrics
		SyncMetrics.Completed(this.logger, metrics, this.Title, "RegularSyncSlave", typeof(T).Name, "PullChanges", true,
				recordCount: changes.Count(), recordsPhysicallyDeleted: deleted?.Count());

		return ResultMessage.EmptySuccess;
	}

	void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
	{
		// The plain status stream is always raised before the detailed stream for the same change.
		this.SyncroStatus = newStatus; // statusChangedSubject.OnNext(newStatus) is called in SyncroStatus set
		this.syncStatusChangedDetailedSubject.OnNext((this, newStatus, message));
	}

	public async Task RefreshStatus()
	{
		// No need to refresh if Syncing
		if(this.syncroStatus == SyncerStatus.Syncing)
			return;

		var newStatus = await SyncUtil.WotsMyStatus(this, webapi, null);

		// No change, no need to notify
		if (this.syncroStatus == newStatus)
			return;

		UpdateSyncStatus(newStatus);
	}
}
