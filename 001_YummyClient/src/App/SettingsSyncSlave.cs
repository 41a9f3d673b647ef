/*
 * Pulls app settings for the configured domains from the server and writes them into local
 * configuration through injected delegates. A pull asks for the server time, fetches the settings
 * dated today, stores each key/value pair and then saves the config. The server time becomes the
 * last-sync time. Each status change goes out on a plain stream and on a detailed stream that
 * carries this slave and a message. PullChanges is just a full pull.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.App
{
	public class SettingsSyncSlave:ISyncSlave
	{


		/// <summary>
		/// Hooks into app configuration: write one setting, write or read a sync time under a key,
		/// and persist all of it; a false result means the write failed.
		/// </summary>
		private readonly Func<string, string, bool> SetKeyValue;
		private readonly Func<string, DateTimeOffset, bool> SetSyncTime;
		private readonly Func<string, DateTimeOffset?> GetSyncTime;
		private readonly Func<Task<bool>> SaveConfig;
		private readonly YummyWebApiClient webapi;
		private readonly ILoggerFacade logger;
		private readonly IAppSettingsQuery query;
		private readonly ApplicationDomain[] domains;
		private readonly string SettingsLastSyncedAtKey;
		readonly Subject<SyncerStatus> statusChangedSubject = new Subject<SyncerStatus>();
		readonly Subject<(ISyncSlave, SyncerStatus, string)> syncStatusChangedDetailedSubject = new Subject<(ISyncSlave, SyncerStatus, string)>();
		readonly Subject<Type> dataChangedSubject = new Subject<Type>();
		/// <summary>
		/// Stays InvalidConnection until a pull or RefreshStatus assigns a status.
		/// </summary>
		SyncerStatus syncroStatus = SyncerStatus.InvalidConnection;
		private DateTimeOffset? lastSyncTime;

		public SettingsSyncSlave(
			Func<string, string, bool> setSettingHandle,
			Func<string, DateTimeOffset, bool> setSyncTimeHandle,
			Func<string, DateTimeOffset?> getSyncTimeHandle,
			Func<Task<bool>> saveConfigHandle,
			YummyWebApiClient webapi,
			TimeSpan maxTimeOffline,
			TimeSpan refreshPeriod,
			ILoggerFacade logger,
			IAppSettingsQuery settingsWebQuery,
			string title,
			ApplicationDomain[] domains,
			string lastSyncedAtKey = "AppSettingsLastSyncedAt")

		{
			SetKeyValue = setSettingHandle;
			SetSyncTime = setSyncTimeHandle;
			GetSyncTime = getSyncTimeHandle;
			SaveConfig = saveConfigHandle;
			this.webapi = webapi;
			MaxTimeOffline = maxTimeOffline;
			RefreshPeriod = refreshPeriod;
			this.logger = logger;
			query = settingsWebQuery;
			Title = title;
			this.domains = domains;
			SettingsLastSyncedAtKey = lastSyncedAtKey;
		}

		public bool RequiresPermanentConnection => false;

		public TimeSpan RefreshPeriod { get; private set; }

		public TimeSpan MaxTimeOffline { get; private set; }

		public string Title { get; private set; }

		public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();

		public IObservable<(ISyncSlave, SyncerStatus, string)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();

		public IObservable<Type> DataChanged=> dataChangedSubject.AsObservable();

		public SyncerStatus SyncroStatus
		{
			get { return syncroStatus; }
			// Every assignment emits on SyncStatusChanged, even when the value is unchanged.
			private set
			{
				syncroStatus = value;
				statusChangedSubject.OnNext(value);
			}
		}

		public async Task<DateTimeOffset?> GetLastSyncTime()
		{
			// The in-memory time wins; before any pull or after HardReset, the value persisted
			// under SettingsLastSyncedAtKey is returned, and it may be null.
			return lastSyncTime.HasValue ? lastSyncTime : GetSyncTime(SettingsLastSyncedAtKey);
		}


		public virtual async Task<ResultMessage> HardReset()
		{
			// Clears only the cached time; the persisted sync time and settings remain, so
			// GetLastSyncTime falls back to the stored value.
			lastSyncTime = null;
			return ResultMessage.EmptySuccess;
		}

		public virtual async Task<ResultMessage> PullAll()
		{
			Dictionary<string, string> settings;
			UpdateSyncStatus(SyncerStatus.PullingData, SyncerStatus.PullingData.ToString());
			// Server time is taken before the settings request and later recorded as the sync
			// time.
			var serverTime = await SyncUtil.GetCurrentServerTime(this.webapi);
			try
			{
				var result = await this.query.GetSettings(DateTime.Now.Date, domains);
				if (!result.Success)
				{
					// The status is re-derived from connectivity rather than set to a fixed error,
					// and the server's message is passed on.
					var status = await SyncUtil.WotsMyStatus(this, webapi);
					UpdateSyncStatus(status, result.Message);
					return ResultMessage.Fail(result.Message);
				}
				settings = result.Result;

			}
			catch (Exception ex)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
				UpdateSyncStatus(status, ex.Message);
				logger.Error(ex);
				return ResultMessage.Fail(ex.Message);
			}
			try
			{
				// The sync time and Ok status are recorded before any setting is written, so if a
				// write or the save fails afterwards the status changes but the stored sync time
				// stays.
				this.lastSyncTime = serverTime;
				SetSyncTime(this.SettingsLastSyncedAtKey, serverTime);
				UpdateSyncStatus(SyncerStatus.Ok, "");
				foreach (var k in settings.Keys)
				{
					if (!this.SetKeyValue(k, settings[k]))
					{
						var status = await SyncUtil.WotsMyStatus(this, webapi, null);
						UpdateSyncStatus(status, "Failed to save a setting");
						return ResultMessage.Fail("Failed to save a setting");
					}
				}

				// A false result from saving fails the pull, even though each setting was already
				// written.
				if(!await this.SaveConfig())
				{
					var status = await SyncUtil.WotsMyStatus(this, webapi, null);
					UpdateSyncStatus(status, "Failed to save config");
					return ResultMessage.Fail("Failed to save config");
				}
				return ResultMessage.EmptySuccess;
			}
			catch (Exception ex)
			{
				var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
				UpdateSyncStatus(status, ex.Message);
				logger.Error(ex);
				return ResultMessage.Fail("Failed to sync " + this.Title + ". info: " + ex.Message);
			}
		}

		public virtual Task<ResultMessage> PullChanges()
		{
			return this.PullAll();
		}

		void UpdateSyncStatus(SyncerStatus newStatus, string message="")
		{
			SyncroStatus = newStatus;
			syncStatusChangedDetailedSubject.OnNext((this, newStatus, message));
		}
		public async Task RefreshStatus()
		{
			// Skipped mid-pull so a connectivity check cannot overwrite PullingData.
			if (syncroStatus == SyncerStatus.PullingData)
				return;
			var newStatus = await SyncUtil.WotsMyStatus(this, webapi);
			if (syncroStatus == newStatus)
				return;//nothing changed - no need to do anything.

			UpdateSyncStatus(newStatus);
		}


	}
}
