/*
 * Coordinates a set of per-domain syncers under per-domain policies. It runs hard resets, full
 * pulls and change pulls over the domains enabled by default, in phase order and with bounded
 * concurrency, and it drives a background loop that refreshes statuses and pulls the domains whose
 * retry time has come. Hard-reset and change-pull runs are held in two task fields guarded by an
 * async lock, so concurrent callers join a running operation instead of starting another. Each
 * item's outcome is recorded in a per-domain runtime-stats map that sets its next retry time. When
 * the adaptive option is on, transient failures open a time-limited flaky mode that feeds the
 * concurrency limit and are retried in place.
 */
using System;
using System.Collections.Generic;
using Yummy.Client.App;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy;
using System.Threading;
using System.Threading.Tasks;
using Yummy.Logging;
using Yummy.Sync;
using Nito.AsyncEx;

using Yummy.Types;

namespace Yummy.Client.Sync
{
	public class PolicySyncMaster : ISyncMaster, IDisposable
	{
		/// <summary>
		/// Checked for duplicate domains once in the constructor and never changed afterwards, so
		/// every filter over it sees the same set.
		/// </summary>
		private readonly IReadOnlyList<PolicySyncItem> items;
		private readonly ConnectionManager connectionManager;
		private readonly ILoggerFacade logger;
		private readonly PolicySyncMasterOptions options;
		/// <summary>
		/// Holds the subscriptions to each syncer's three streams so Dispose can release them
		/// together.
		/// </summary>
		private readonly List<IDisposable> subs = new List<IDisposable>();
		/// <summary>
		/// Keyed by domain, ignoring case, to match Validate. Entries are replaced whole rather
		/// than changed. The monitor of this dictionary also guards flakyModeUntil.
		/// </summary>
		private readonly Dictionary<string, SyncRuntimeStats> runtimeStats = new Dictionary<string, SyncRuntimeStats>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Guards hardResetTask and pullChangesTask. It can be held across awaits but is not
		/// re-entrant, so code holding it must not wait on a task whose cleanup needs it.
		/// </summary>
		private readonly AsyncLock mutex = new AsyncLock();
		/// <summary>
		/// Random is not thread-safe, and draws can come from concurrent runs, so every draw is
		/// taken under a lock on this instance.
		/// </summary>
		private readonly Random jitter = new Random();
		private readonly Subject<SyncerStatus> syncStatusChangedSubject = new Subject<SyncerStatus>();
		private readonly Subject<(ISyncSlave Syncer, SyncerStatus Status, string Error)> syncStatusChangedDetailedSubject =
			new Subject<(ISyncSlave Syncer, SyncerStatus Status, string Error)>();
		private readonly Subject<Type> dataChangedSubject = new Subject<Type>();

		private CancellationTokenSource source;
		/// <summary>
		/// Stays CancellationToken.None until KeepSyncersUpdated runs. Run code reads this field,
		/// so cancelling the loop's source also stops phase progression and retry delays in runs
		/// that are in flight.
		/// </summary>
		private CancellationToken token;
		private DateTime lastConnectionsCheck;
		/// <summary>
		/// Null or a past time means flaky mode is off. ActivateFlakyMode only ever moves this
		/// value later.
		/// </summary>
		private DateTimeOffset? flakyModeUntil;
		/// <summary>
		/// Non-null while the shared operation runs; RunWithTaskResetAsync sets both task fields
		/// back to null when its run ends.
		/// </summary>
		private Task<ResultMessage> hardResetTask;
		private Task<ResultMessage> pullChangesTask;

		public PolicySyncMaster(
			IEnumerable<PolicySyncItem> items,
			ConnectionManager connectionManager,
			ILoggerFacade logger,
			PolicySyncMasterOptions options = null)
		{
			// Validate throws on a null list or duplicate domains before any subscription is made.
			this.items = Validate(items).ToArray();
			this.connectionManager = connectionManager;
			this.logger = logger;
			this.options = options ?? new PolicySyncMasterOptions();
			token = CancellationToken.None;
			// Starts the connection-check clock, so the first EnsureValidConnections call happens
			// only after ConnectionCheckPeriod has passed.
			lastConnectionsCheck = DateTime.Now;
			foreach (var syncer in Syncers)
			{
				// Subscribes to every item, including items whose policy is not enabled by
				// default, so events from all syncers reach the merged streams.
				subs.Add(syncer.SyncStatusChanged.Subscribe(SlaveStatusChangedHandler));
				subs.Add(syncer.SyncStatusChangedDetailed.Subscribe(SlaveStatusChangedDetailedHandler));
				subs.Add(syncer.DataChanged.Subscribe(DataChangedHandler));
			}
		}

		public IEnumerable<ISyncSlave> Syncers => items.Select(a => a.Syncer);
		public IObservable<SyncerStatus> SyncStatusChanged => syncStatusChangedSubject.AsObservable();
		public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();
		public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();
		/// <summary>
		/// Recomputed from the syncers' current states on every read.
		/// </summary>
		public SyncerStatus SyncStatus => GetStatus();
		public bool IsDisposed { get; private set; }
		public IReadOnlyDictionary<string, SyncRuntimeStats> RuntimeStats => runtimeStats;

		public async Task<ResultMessage> HardReset()
		{
			Task<ResultMessage> action;
			// Waits for any running change pull first, so a reset does not overlap it. The lock is
			// released before awaiting because that run's cleanup needs the same lock.
			using (await mutex.LockAsync())
			{
				action = pullChangesTask;
			}
			if (action != null)
			{
				await action;
			}
			using (await mutex.LockAsync())
			{
				// With ??=, concurrent callers share one reset over the domains enabled by
				// default. The new task's cleanup awaits the mutex held here, so it can clear the
				// field only after this assignment is done.
				hardResetTask ??= RunWithTaskResetAsync(() => RunItemsAsync("HardReset", items.Where(a => a.Policy.DefaultEnabled), a => a.Syncer.HardReset()));
				action = hardResetTask;
			}
			return await action;
		}

		public Task<ResultMessage> PullAll()
		{
			// Does not go through the shared task fields, so it can run alongside a reset or a
			// change pull.
			return RunItemsAsync("PullAll", items.Where(a => a.Policy.DefaultEnabled), a => a.Syncer.PullAll());
		}

		public async Task<ResultMessage> PullChanges()
		{
			return await RunPullChangesForAsync("PullChanges", items.Where(a => a.Policy.DefaultEnabled));
		}

		public async Task<ResultMessage<SyncFreshnessResult>> PullFreshChanges(string domain, string reason = null)
		{
			// The lookup ignores case, as Validate does. Because duplicates are rejected, the
			// first match is the only match.
			var item = items.FirstOrDefault(a => string.Equals(a.DomainInfo.Domain, domain, StringComparison.OrdinalIgnoreCase));
			if (item == null)
			{
				return ResultMessage<SyncFreshnessResult>.Fail($"Unknown sync domain '{domain}'.");
			}

			// A fresh pull bypasses the phase runner, the shared tasks, retries and runtime stats;
			// the syncer's own result is returned.
			if (item.Syncer is not IFreshSyncSlave freshSyncer)
			{
				return ResultMessage<SyncFreshnessResult>.Fail($"Sync domain '{domain}' does not support fresh changes.");
			}

			logger?.LogInfo(
				"Policy sync freshness requested: context={0} domain={1} title={2} reason={3}",
				string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
				item.DomainInfo.Domain,
				item.DomainInfo.Title,
				reason ?? "");

			return await freshSyncer.PullFreshChanges();
		}

		private async Task<ResultMessage> RunPullChangesForAsync(string operation, IEnumerable<PolicySyncItem> candidateItems)
		{
			Task<ResultMessage> action;
			using (await mutex.LockAsync())
			{
				// A running hard reset takes priority: pull requests wait for its result rather
				// than starting their own run.
				// Only the first caller's item set is captured; later callers, including the
				// background loop with its own due list, share that run and its result even if
				// their candidates differ.
				if (hardResetTask == null && pullChangesTask == null)
				{
					// Copied now so the run keeps exactly this set, even if the enumerable would
					// later yield something different.
					var work = candidateItems.ToArray();
					pullChangesTask = RunWithTaskResetAsync(() => RunItemsAsync(operation, work, a => a.Syncer.PullChanges()));
				}
				action = hardResetTask ?? pullChangesTask;
			}

			return await action;
		}

		public async Task KeepSyncersUpdated()
		{
			if (source != null)
			{
				// A second call cancels and replaces the earlier loop's source. That loop sees its
				// captured token cancelled and exits.
				source.Cancel();
				source.Dispose();
			}
			source = new CancellationTokenSource();
			token = source.Token;
			// Captured so this loop watches its own token even after a later call overwrites the
			// field.
			var loopToken = token;
			logger?.LogInfo("Policy sync background loop started: context={0}",
				string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim());
			try
			{
				while (!loopToken.IsCancellationRequested)
				{
					try
					{
						await EnsureConnectionsAsync();

						// Statuses are refreshed one syncer at a time before the due list is
						// built, so the selection uses current states.
						foreach (var item in items.Where(a => a.Policy.DefaultEnabled))
						{
							if (loopToken.IsCancellationRequested)
							{
								break;
							}
							await item.Syncer.RefreshStatus();
						}

						// A domain is due when its status is known and it has no pending retry
						// time, or that time has passed. For example, a failure with a 5-minute
						// BackgroundFailureRetryDelay keeps the domain out of the list for five
						// minutes.
						var due = items
							.Where(a => a.Policy.DefaultEnabled)
							.Where(a => a.Syncer.SyncroStatus != SyncerStatus.Unknown && IsRetryDue(a))
							.ToArray();
						if (due.Length > 0)
						{
							logger?.LogInfo(
								"Policy sync background due: context={0} count={1} domains={2}",
								string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
								due.Length,
								string.Join(",", due.Select(a => $"{a.DomainInfo.Domain}:{a.Syncer.SyncroStatus}")));
							// If a reset or pull is already running, this waits for it and takes
							// its result rather than pulling the due list.
							await RunPullChangesForAsync("BackgroundPullChanges", due);
						}

						var delay = GetBackgroundDelay();
						logger?.LogInfo(
							"Policy sync background delay: context={0} delayMs={1} statuses={2}",
							string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
							(long)delay.TotalMilliseconds,
							BuildBackgroundStatusSummary());
						await Task.Delay(delay, loopToken);
					}
					catch (OperationCanceledException) when (loopToken.IsCancellationRequested)
					{
						break;
					}
					catch (Exception ex)
					{
						logger?.Warn(
							"Policy sync background loop error: context={0} exceptionType={1} message={2}",
							string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
							ex.GetType().FullName,
							ex.Message);
						// Waits BackgroundFailureRetryDelay, or 30 seconds when that is not
						// positive, so a repeating error does not spin the loop.
						await DelayAfterBackgroundErrorAsync();
					}
				}
			}
			finally
			{
				logger?.LogInfo("Policy sync background loop stopped: context={0} cancelled={1}",
					string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
					loopToken.IsCancellationRequested);
			}
		}

		public Task StopSyncer()
		{
			if (source != null)
			{
				// Besides ending the loop, this cancels the token that in-flight runs read, so
				// they stop after their current phase and skip further retries.
				source.Cancel();
				source.Dispose();
				source = null;
			}
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			// Repeated calls do nothing.
			if (IsDisposed)
			{
				return;
			}
			// Cancelled before subscriptions and subjects are torn down; the source itself is
			// disposed last.
			source?.Cancel();
			foreach (var sub in subs)
			{
				sub.Dispose();
			}
			subs.Clear();
			syncStatusChangedSubject.Dispose();
			syncStatusChangedDetailedSubject.Dispose();
			dataChangedSubject.Dispose();
			source?.Dispose();
			IsDisposed = true;
		}

		/// <summary>
		/// Converts an exception into a failed result, so every caller that joined the shared task
		/// gets a ResultMessage rather than a fault. The finally block clears both shared fields,
		/// whichever run ended, so the next HardReset or PullChanges starts a new run.
		/// </summary>
		private async Task<ResultMessage> RunWithTaskResetAsync(Func<Task<ResultMessage>> action)
		{
			try
			{
				return await action();
			}
			catch (Exception ex)
			{
				return ResultMessage.Fail(ex.Message);
			}
			finally
			{
				// Awaiting the mutex here makes the clearing wait until the caller that stored
				// this task has released it.
				using var _ = await mutex.LockAsync();
				hardResetTask = null;
				pullChangesTask = null;
			}
		}

		/// <summary>
		/// Groups items by DefaultPhase and runs the phases one after another in PhaseOrder, with
		/// the items of each phase running concurrently. It returns the first hard failure's result
		/// if there is one; otherwise a success carrying a degraded message when any item fell back
		/// to stale local data; otherwise EmptySuccess. Example: Shell item A succeeds, and Minimum
		/// item B fails with data 10 minutes old under a 1-hour MaxStaleTime, so the run is
		/// degraded and later phases still run.
		/// </summary>
		private async Task<ResultMessage> RunItemsAsync(string operation, IEnumerable<PolicySyncItem> sourceItems, Func<PolicySyncItem, Task<ResultMessage>> action)
		{
			var work = sourceItems.ToArray();
			// An empty set returns at once, with no timing or logging.
			if (work.Length == 0)
			{
				return ResultMessage.EmptySuccess;
			}

			var runTimer = System.Diagnostics.Stopwatch.StartNew();
			var results = new List<PolicySyncRunResult>();
			foreach (var phaseGroup in work.GroupBy(a => a.Policy.DefaultPhase).OrderBy(a => PhaseOrder(a.Key)))
			{
				var phase = phaseGroup.Key;
				var phaseItems = phaseGroup.ToArray();
				var flakyModeActive = IsFlakyModeActive();
				// The limit depends on the phase and on whether flaky mode is active when the
				// phase starts. Activation during a phase affects only later phases.
				var limit = options.GetEffectiveConcurrency(phase, flakyModeActive);
				var phaseTimer = System.Diagnostics.Stopwatch.StartNew();
				var phaseResults = await RunPhaseAsync(operation, phase, phaseItems, limit, action);
				var retryAttempts = 0;
				if (options.EnableAdaptiveFlakyMode)
				{
					// Retries run after the whole phase finishes and update the phase results in
					// place, so the stop check below sees the retried outcomes.
					retryAttempts = await RetryTransientFailuresAsync(operation, phase, phaseResults, action);
				}
				phaseTimer.Stop();
				results.AddRange(phaseResults);
				LogPhase(operation, phase, phaseItems.Length, limit, phaseTimer.Elapsed, phaseResults, retryAttempts);

				// Any failure without usable stale data stops later phases. Cancellation stops
				// them as well, but the results gathered so far are still judged below.
				if (phaseResults.Any(a => !a.Result.Success && !a.IsDegradedStaleUsable) || token.IsCancellationRequested)
				{
					break;
				}
			}
			runTimer.Stop();
			var fail = results.FirstOrDefault(a => !a.Result.Success && !a.IsDegradedStaleUsable);
			LogRun(operation, work.Length, runTimer.Elapsed, results, fail);
			if (fail != null)
			{
				return fail.Result;
			}

			var degraded = results.Where(a => a.IsDegradedStaleUsable).ToArray();
			if (degraded.Length > 0)
			{
				var message = BuildDegradedSyncMessage(degraded);
				LogDegradedRun(operation, degraded, message);
				return ResultMessage.Succeed(message);
			}

			return ResultMessage.EmptySuccess;
		}

		private async Task<IReadOnlyList<PolicySyncRunResult>> RunPhaseAsync(string operation, SyncPhase phase, IReadOnlyList<PolicySyncItem> phaseItems, int concurrency, Func<PolicySyncItem, Task<ResultMessage>> action)
		{
			// Every item task is created up front and waits for one of the concurrency slots.
			// WhenAll returns the results in item order.
			using var semaphore = new SemaphoreSlim(concurrency);
			return await Task.WhenAll(phaseItems.Select(async item =>
			{
				await semaphore.WaitAsync();
				try
				{
					var timer = System.Diagnostics.Stopwatch.StartNew();
					ResultMessage result;
					try
					{
						result = await action(item);
					}
					catch (Exception ex)
					{
						// Turning exceptions into failed results keeps one item from faulting
						// WhenAll and losing the other results.
						result = ResultMessage.Fail(ex.Message);
					}
					timer.Stop();
					var failureKind = result.Success ? SyncFailureKind.None : SyncFailureClassifier.Classify(result.Message);
					if (SyncFailureClassifier.IsTransient(failureKind))
					{
						ActivateFlakyMode(operation, item, failureKind, result.Message);
					}
					// The stale check runs only on failure, so a success is never marked degraded.
					var staleUsable = !result.Success && await IsStaleLocalDataUsableAsync(item);
					RecordRuntime(item, result, timer.Elapsed, failureKind, staleUsable);
					// Created with zero retries; RetryTransientFailuresAsync may later overwrite
					// this entry.
					return new PolicySyncRunResult(item, phase, result, timer.Elapsed, failureKind, staleUsable, SyncFailureClassifier.IsTransient(failureKind), 0);
				}
				finally
				{
					semaphore.Release();
				}
			}));
		}

		/// <summary>
		/// Retries each transient failure in turn, up to TransientRetryCount times, and stops early
		/// for an item once it succeeds. Returns the total attempts. Example: with a count of 2 and
		/// two failures, where the first succeeds on retry 1 and the second fails twice, the result
		/// is 3.
		/// </summary>
		private async Task<int> RetryTransientFailuresAsync(string operation, SyncPhase phase, IReadOnlyList<PolicySyncRunResult> phaseResults, Func<PolicySyncItem, Task<ResultMessage>> action)
		{
			var transientFailures = phaseResults
				.Where(a => !a.Result.Success && SyncFailureClassifier.IsTransient(a.FailureKind))
				.ToArray();
			if (transientFailures.Length == 0 || options.TransientRetryCount <= 0)
			{
				return 0;
			}

			var attempts = 0;
			foreach (var original in transientFailures)
			{
				for (var retry = 1; retry <= options.TransientRetryCount; retry++)
				{
					// On cancellation the count so far is returned, and each result keeps the last
					// outcome applied to it.
					if (token.IsCancellationRequested)
					{
						return attempts;
					}

					attempts++;
					await DelayTransientRetryAsync(retry);
					var timer = System.Diagnostics.Stopwatch.StartNew();
					ResultMessage result;
					try
					{
						result = await action(original.Item);
					}
					catch (Exception ex)
					{
						result = ResultMessage.Fail(ex.Message);
					}
					timer.Stop();

					var failureKind = result.Success ? SyncFailureKind.None : SyncFailureClassifier.Classify(result.Message);
					if (SyncFailureClassifier.IsTransient(failureKind))
					{
						ActivateFlakyMode(operation, original.Item, failureKind, result.Message);
					}

					var staleUsable = !result.Success && await IsStaleLocalDataUsableAsync(original.Item);
					// Overwrites the stored outcome, so the last attempt decides how the phase is
					// judged.
					original.ApplyRetry(result, timer.Elapsed, failureKind, staleUsable, retry);
					RecordRuntime(original.Item, result, timer.Elapsed, failureKind, staleUsable);

					logger?.LogInfo(
						"Policy sync transient retry: context={0} operation={1} phase={2} domain={3} attempt={4} result={5} failureKind={6} elapsedMs={7} staleUsable={8}",
						string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
						operation,
						phase,
						original.Item.DomainInfo.Domain,
						retry,
						result.Success ? "Success" : "Fail",
						failureKind,
						(long)timer.Elapsed.TotalMilliseconds,
						staleUsable);

					if (result.Success)
					{
						break;
					}
				}
			}

			return attempts;
		}

		/// <summary>
		/// Linear backoff: the base delay times the retry number, plus 0–499 ms of jitter. Example:
		/// a 1 s base on retry 3 waits between 3000 and 3499 ms. A non-positive base means no wait
		/// at all. The wait observes the shared token and throws when it is cancelled.
		/// </summary>
		private async Task DelayTransientRetryAsync(int retry)
		{
			var baseDelay = options.TransientRetryBaseDelay <= TimeSpan.Zero
				? TimeSpan.Zero
				: TimeSpan.FromMilliseconds(options.TransientRetryBaseDelay.TotalMilliseconds * retry);
			if (baseDelay == TimeSpan.Zero)
			{
				return;
			}

			int jitterMilliseconds;
			lock (jitter)
			{
				jitterMilliseconds = jitter.Next(0, 500);
			}
			await Task.Delay(baseDelay + TimeSpan.FromMilliseconds(jitterMilliseconds), token);
		}

		/// <summary>
		/// Stale data is usable only if the syncer reports a last sync time within MaxStaleTime.
		/// Example: a 1-hour limit with the last sync 40 minutes ago gives true. No time, a
		/// non-positive limit or a lookup error gives false.
		/// </summary>
		private async Task<bool> IsStaleLocalDataUsableAsync(PolicySyncItem item)
		{
			try
			{
				var lastSync = await item.Syncer.GetLastSyncTime();
				if (!lastSync.HasValue)
				{
					return false;
				}

				var maxStale = item.Policy.MaxStaleTime;
				if (maxStale <= TimeSpan.Zero)
				{
					return false;
				}
				return DateTimeOffset.Now - lastSync.Value <= maxStale;
			}
			catch (Exception ex)
			{
				logger?.LogInfo(
					"Policy sync stale check failed: context={0} domain={1} message={2}",
					string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
					item.DomainInfo.Domain,
					ex.Message);
				return false;
			}
		}

		private bool IsRetryDue(PolicySyncItem item)
		{
			var stats = GetExisting(item.DomainInfo.Domain);
			// With no stats or no scheduled retry, the domain is due.
			if (stats?.NextRetryAfter is not { } nextRetryAfter)
			{
				return true;
			}
			return nextRetryAfter <= DateTimeOffset.Now;
		}

		private bool IsFlakyModeActive()
		{
			// Requires the option to be on and the end time to be still in the future.
			return options.EnableAdaptiveFlakyMode
				&& flakyModeUntil.HasValue
				&& flakyModeUntil.Value > DateTimeOffset.Now;
		}

		private void ActivateFlakyMode(string operation, PolicySyncItem item, SyncFailureKind failureKind, string message)
		{
			if (!options.EnableAdaptiveFlakyMode)
			{
				return;
			}

			// Keeps the later of the current end and now plus FlakyModeDuration, so overlapping
			// failures extend the window and never shorten it.
			var candidate = DateTimeOffset.Now.Add(options.FlakyModeDuration);
			lock (runtimeStats)
			{
				if (!flakyModeUntil.HasValue || flakyModeUntil.Value < candidate)
				{
					flakyModeUntil = candidate;
				}
			}
			logger?.LogInfo(
				"Policy sync flaky mode activated: context={0} operation={1} domain={2} failureKind={3} until={4:O} message={5}",
				string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim(),
				operation,
				item.DomainInfo.Domain,
				failureKind,
				flakyModeUntil,
				message ?? "");
		}

		private async Task EnsureConnectionsAsync()
		{
			if (connectionManager is null)
			{
				return;
			}
			// Rate-limited by ConnectionCheckPeriod. The timestamp moves only after the manager
			// call returns, so if the call throws, the check is attempted again on the next pass.
			if ((DateTime.Now - lastConnectionsCheck) <= options.ConnectionCheckPeriod)
			{
				return;
			}
			await connectionManager.EnsureValidConnections();
			lastConnectionsCheck = DateTime.Now;
		}

		private void RecordRuntime(PolicySyncItem item, ResultMessage result, TimeSpan elapsed, SyncFailureKind failureKind, bool staleUsable)
		{
			// A success sets LastSuccess to now and keeps the previous LastFailure; a failure does
			// the reverse. GetExisting locks the same monitor again, which Monitor allows on the
			// same thread.
			lock (runtimeStats)
			{
				runtimeStats[item.DomainInfo.Domain] = new SyncRuntimeStats(
					item.DomainInfo.Domain,
					result.Success ? DateTimeOffset.Now : GetExisting(item.DomainInfo.Domain)?.LastSuccess,
					result.Success ? GetExisting(item.DomainInfo.Domain)?.LastFailure : DateTimeOffset.Now,
					elapsed,
					ClassifyCost(elapsed),
					GetNextRetryAfter(result, failureKind, staleUsable));
			}
		}

		private SyncRuntimeStats GetExisting(string domain)
		{
			SyncRuntimeStats stats;
			lock (runtimeStats)
			{
				runtimeStats.TryGetValue(domain, out stats);
			}
			return stats;
		}

		/// <summary>
		/// A success clears the retry time. A failure schedules now plus
		/// BackgroundFailureRetryDelay, or nothing when that is not positive, which leaves the
		/// domain due on the next pass.
		/// </summary>
		private DateTimeOffset? GetNextRetryAfter(ResultMessage result, SyncFailureKind failureKind, bool staleUsable)
		{
			if (result.Success)
			{
				return null;
			}

			var delay = options.BackgroundFailureRetryDelay;
			if (delay <= TimeSpan.Zero)
			{
				return null;
			}
			return DateTimeOffset.Now.Add(delay);
		}

		private string BuildDegradedSyncMessage(IReadOnlyList<PolicySyncRunResult> degraded)
		{
			// Lists the distinct titles and the earliest retry time among the degraded domains,
			// shown as a short local time.
			var domains = degraded.Select(a => a.Item.DomainInfo.Title).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
			var nextRetry = degraded
				.Select(a => GetExisting(a.Item.DomainInfo.Domain)?.NextRetryAfter)
				.Where(a => a.HasValue)
				.OrderBy(a => a.Value)
				.FirstOrDefault();
			var message = $"Sync completed with local data for {string.Join(", ", domains)}.";
			if (nextRetry.HasValue)
			{
				message += $" Retrying after {nextRetry.Value.LocalDateTime:t}.";
			}
			return message;
		}

		/// <summary>
		/// The base delay is the shortest RefreshPeriod among enabled policies, or EmptyGraphDelay
		/// when none are enabled or that period is not positive. A pending retry sooner than the
		/// base shortens the delay. Example: periods of 5 and 15 minutes with a retry due in 90 s
		/// give 90 s. The result is at least 1 ms.
		/// </summary>
		private TimeSpan GetBackgroundDelay()
		{
			var policies = items.Where(a => a.Policy.DefaultEnabled).ToArray();
			if (policies.Length == 0)
			{
				return options.EmptyGraphDelay;
			}

			var now = DateTimeOffset.Now;
			var baseDelay = policies.Min(a => a.Policy.RefreshPeriod);
			if (baseDelay <= TimeSpan.Zero)
			{
				baseDelay = options.EmptyGraphDelay;
			}

			var nextRetry = policies
				.Where(a => a.Syncer.SyncroStatus != SyncerStatus.Unknown)
				.Select(a => GetExisting(a.DomainInfo.Domain)?.NextRetryAfter)
				.Where(a => a.HasValue && a.Value > now)
				.Select(a => a.Value - now)
				.DefaultIfEmpty(baseDelay)
				.Min();
			var delay = nextRetry < baseDelay ? nextRetry : baseDelay;
			return delay <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : delay;
		}

		private async Task DelayAfterBackgroundErrorAsync()
		{
			var delay = options.BackgroundFailureRetryDelay;
			if (delay <= TimeSpan.Zero)
			{
				delay = TimeSpan.FromSeconds(30);
			}
			try
			{
				await Task.Delay(delay, token);
			}
			catch (OperationCanceledException) when (token.IsCancellationRequested)
			{
			}
		}

		private string BuildBackgroundStatusSummary()
		{
			// Produces a summary such as "Updated:3,Error:1" for the loop's delay log.
			return string.Join(",", items
				.Where(a => a.Policy.DefaultEnabled)
				.GroupBy(a => a.Syncer.SyncroStatus)
				.Select(a => $"{a.Key}:{a.Count()}"));
		}

		private SyncerStatus GetStatus()
		{
			var statuses = Syncers.ToArray();
			// All is true on an empty list, so no syncers reports Unknown.
			if (statuses.All(a => a.SyncroStatus == SyncerStatus.Unknown))
			{
				return SyncerStatus.Unknown;
			}

			// The precedence after Unknown is Syncing, then Error, then Updated; any other mix
			// falls to the final Syncing.
			if (statuses.Any(a => a.SyncroStatus == SyncerStatus.Syncing))
			{
				return SyncerStatus.Syncing;
			}
			if (statuses.Any(a => a.SyncroStatus == SyncerStatus.Error))
			{
				return SyncerStatus.Error;
			}
			if (statuses.Any(a => a.SyncroStatus == SyncerStatus.Updated))
			{
				return SyncerStatus.Updated;
			}

			return SyncerStatus.Syncing;
		}

		private void SlaveStatusChangedHandler(SyncerStatus status)
		{
			// The incoming value is not used; the merged status is recomputed from every syncer.
			syncStatusChangedSubject.OnNext(GetStatus());
		}

		private void SlaveStatusChangedDetailedHandler((ISyncSlave Syncer, SyncerStatus Status, string Error) response)
		{
			syncStatusChangedDetailedSubject.OnNext(response);
		}

		private void DataChangedHandler(Type dataTypeChanged)
		{
			dataChangedSubject.OnNext(dataTypeChanged);
		}

		private static IEnumerable<PolicySyncItem> Validate(IEnumerable<PolicySyncItem> items)
		{
			if (items is null)
			{
				throw new ArgumentNullException(nameof(items));
			}
			// Materialised once, so a lazy sequence is not enumerated twice. Duplicates are
			// compared ignoring case.
			var itemArray = items.ToArray();
			var duplicate = itemArray
				.GroupBy(a => a.DomainInfo.Domain, StringComparer.OrdinalIgnoreCase)
				.FirstOrDefault(a => a.Count() > 1);
			if (duplicate != null)
			{
				throw new ArgumentException($"Duplicate sync policy domain '{duplicate.Key}'.");
			}
			return itemArray;
		}

		private static int PhaseOrder(SyncPhase phase)
		{
			// Values not listed sort after Manual.
			return phase switch
			{
				SyncPhase.Shell => 0,
				SyncPhase.Minimum => 1,
				SyncPhase.Reference => 2,
				SyncPhase.Operational => 3,
				SyncPhase.Heavy => 4,
				SyncPhase.Manual => 5,
				_ => 9,
			};
		}

		private static string ClassifyCost(TimeSpan elapsed)
		{
			// Example: 2.5 s is Medium, and exactly 10 s is Heavy.
			if (elapsed >= TimeSpan.FromSeconds(10))
			{
				return "Heavy";
			}
			if (elapsed >= TimeSpan.FromSeconds(2))
			{
				return "Medium";
			}
			return "Light";
		}

		private void LogPhase(string operation, SyncPhase phase, int count, int concurrency, TimeSpan elapsed, IEnumerable<PolicySyncRunResult> results, int retryAttempts)
		{
			var resultArray = results.ToArray();
			var context = string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim();
			logger?.LogInfo(
				"Policy sync phase: context={0} operation={1} phase={2} count={3} concurrency={4} effectiveConcurrency={5} elapsedMs={6} succeeded={7} failed={8} degraded={9} transientFailures={10} flakyMode={11} retryAttempts={12}",
				context,
				operation,
				phase,
				count,
				concurrency,
				concurrency,
				(long)elapsed.TotalMilliseconds,
				resultArray.Count(a => a.Result.Success),
				resultArray.Count(a => !a.Result.Success && !a.IsDegradedStaleUsable),
				resultArray.Count(a => a.IsDegradedStaleUsable),
				resultArray.Count(a => a.HadTransientFailure),
				IsFlakyModeActive(),
				retryAttempts);
		}

		private void LogRun(string operation, int count, TimeSpan elapsed, IReadOnlyList<PolicySyncRunResult> results, PolicySyncRunResult fail)
		{
			var context = string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim();
			// Takes the three slowest items. Health is Failed when there is a failure, otherwise
			// DegradedStaleUsable if any item fell back to stale data, otherwise Healthy.
			var slowest = results.OrderByDescending(a => a.Elapsed).Take(3).Select(a => $"{a.Item.DomainInfo.Domain}:{(long)a.Elapsed.TotalMilliseconds}ms").ToArray();
			logger?.LogInfo(
				"Policy sync summary: context={0} operation={1} count={2} elapsedMs={3} result={4} health={5} failedDomain={6} degradedDomains={7} transientFailures={8} flakyMode={9} slowest={10}",
				context,
				operation,
				count,
				(long)elapsed.TotalMilliseconds,
				fail == null ? "Success" : "Fail",
				fail != null ? SyncRunHealth.Failed : results.Any(a => a.IsDegradedStaleUsable) ? SyncRunHealth.DegradedStaleUsable : SyncRunHealth.Healthy,
				fail?.Item.DomainInfo.Domain ?? "",
				string.Join(",", results.Where(a => a.IsDegradedStaleUsable).Select(a => a.Item.DomainInfo.Domain).Distinct(StringComparer.OrdinalIgnoreCase)),
				results.Count(a => a.HadTransientFailure),
				IsFlakyModeActive(),
				string.Join(",", slowest));
		}

		private void LogDegradedRun(string operation, IReadOnlyList<PolicySyncRunResult> degraded, string message)
		{
			var context = string.IsNullOrWhiteSpace(options.LogContext) ? "" : options.LogContext.Trim();
			var details = degraded.Select(a =>
			{
				var stats = GetExisting(a.Item.DomainInfo.Domain);
				return $"{a.Item.DomainInfo.Domain}:failureKind={a.FailureKind}:nextRetryAfter={stats?.NextRetryAfter:O}";
			}).ToArray();
			logger?.LogInfo(
				"Policy sync degraded: context={0} operation={1} health={2} domains={3} message={4}",
				context,
				operation,
				SyncRunHealth.DegradedStaleUsable,
				string.Join(",", details),
				message);
		}

		/// <summary>
		/// Mutable so transient retries can update an entry in place; Item and Phase never change.
		/// </summary>
		private sealed class PolicySyncRunResult
		{
			public PolicySyncRunResult(PolicySyncItem item, SyncPhase phase, ResultMessage result, TimeSpan elapsed, SyncFailureKind failureKind, bool isDegradedStaleUsable, bool hadTransientFailure, int retryAttempts)
			{
				Item = item;
				Phase = phase;
				Result = result;
				Elapsed = elapsed;
				FailureKind = failureKind;
				IsDegradedStaleUsable = isDegradedStaleUsable;
				HadTransientFailure = hadTransientFailure;
				RetryAttempts = retryAttempts;
			}

			public PolicySyncItem Item { get; }
			public SyncPhase Phase { get; }
			public ResultMessage Result { get; private set; }
			public TimeSpan Elapsed { get; private set; }
			public SyncFailureKind FailureKind { get; private set; }
			public bool IsDegradedStaleUsable { get; private set; }
			public bool HadTransientFailure { get; private set; }
			public int RetryAttempts { get; private set; }

			public void ApplyRetry(ResultMessage result, TimeSpan elapsed, SyncFailureKind failureKind, bool isDegradedStaleUsable, int retryAttempts)
			{
				Result = result;
				Elapsed = elapsed;
				FailureKind = failureKind;
				IsDegradedStaleUsable = isDegradedStaleUsable;
				// Once a transient failure is seen, the flag stays set even if a later retry
				// succeeds.
				HadTransientFailure = HadTransientFailure || SyncFailureClassifier.IsTransient(failureKind);
				RetryAttempts = retryAttempts;
			}
		}
	}
}
