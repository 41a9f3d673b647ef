/*
 * Drives PolicySyncMaster against scripted slaves and checks the policy choices named in the class
 * summary. Each Slave hands back its canned results in call order and writes its title to a log,
 * which several slaves can share so a test sees the order of pulls across items. Item wraps a
 * slave with a phase, a staleness window and an enabled flag. Master builds the master with a zero
 * retry delay, so the retry test does not wait between attempts. Every test builds a fresh master
 * and reads only the combined result, the shared log and the call counts.
 */
using System.Reactive.Linq;
using Xunit;
using Yummy.Client.Sync;
using Yummy.Sync;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The choices PolicySyncMaster makes over its items: phase order, stopping at a real failure,
/// stale-but-recent data as a degraded success, the retry of transient failures, and disabled items.
/// </summary>
public class SyncPolicyTests
{
    /// <summary>
    /// Returns results[i] for the i-th pull and repeats the last one once they run out, so with two
    /// results a third pull gets the second again.
    /// </summary>
    sealed class Slave(string title, params ResultMessage[] results) : ISyncSlave
    {
        /// <summary>
        /// Counts pulls; it is changed with Interlocked so pulls running at once still get distinct
        /// indices.
        /// </summary>
        int calls;
        /// <summary>
        /// Defaults to a list of its own; tests pass one list to several slaves to record the order
        /// in which they were pulled.
        /// </summary>
        public List<string> Log { get; init; } = new();
        /// <summary>
        /// What GetLastSyncTime reports; left null it means there is no earlier sync.
        /// </summary>
        public DateTimeOffset? LastSync { get; init; }
        /// <summary>
        /// HardReset awaits this before it succeeds, so a test can hold a reset open by passing an
        /// unfinished task.
        /// </summary>
        public Task ResetDone { get; init; } = Task.CompletedTask;
        public int Calls => calls;

        public Task<ResultMessage> PullAll()
        {
            Log.Add(title);
            // Increment returns the new count, so subtracting one gives a zero-based index: the
            // first pull reads results[0].
            var i = Interlocked.Increment(ref calls) - 1;
            // Clamping to the last index keeps later pulls in range and makes the final result
            // stick.
            return Task.FromResult(results[Math.Min(i, results.Length - 1)]);
        }

        public IObservable<SyncerStatus> SyncStatusChanged => Observable.Never<SyncerStatus>();
        public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => Observable.Never<(ISyncSlave, SyncerStatus, string)>();
        public IObservable<Type> DataChanged => Observable.Never<Type>();
        public SyncerStatus SyncroStatus => SyncerStatus.Unknown;
        public bool RequiresPermanentConnection => false;
        public TimeSpan RefreshPeriod => TimeSpan.FromMinutes(5);
        public TimeSpan MaxTimeOffline => TimeSpan.FromDays(1);
        public string Title => title;
        /// <summary>
        /// Routing PullChanges through PullAll means both kinds of pull are logged and counted the
        /// same way.
        /// </summary>
        public Task<ResultMessage> PullChanges() => PullAll();
        public async Task<ResultMessage> HardReset()
        {
            await ResetDone;
            return ResultMessage.EmptySuccess;
        }
        public Task<DateTimeOffset?> GetLastSyncTime() => Task.FromResult(LastSync);
        public Task RefreshStatus() => Task.CompletedTask;
    }

    /// <summary>
    /// Refresh is five minutes, and the staleness window is one hour unless a test passes its own.
    /// </summary>
    static PolicySyncItem Item(ISyncSlave slave, SyncPhase phase, TimeSpan? maxStale = null, bool enabled = true) =>
        new(slave, new SyncDomainInfo(slave.Title, slave.Title, SyncShape.Basic, "All"),
            new AppSyncPolicy(slave.Title, phase, TimeSpan.FromMinutes(5), maxStale ?? TimeSpan.FromHours(1), DefaultEnabled: enabled));

    /// <summary>
    /// TransientRetryBaseDelay is zero so a retried pull runs again at once instead of waiting.
    /// </summary>
    static PolicySyncMaster Master(params PolicySyncItem[] items) =>
        new(items, null!, new TestLogger(), new PolicySyncMasterOptions { TransientRetryBaseDelay = TimeSpan.Zero });

    /// <summary>
    /// A failure that the retry test shows is not retried.
    /// </summary>
    static readonly ResultMessage ServerError = ResultMessage.Fail("Response status code does not indicate success: 500");

    [Fact]
    public async Task PhasesRunInOrderAndARealFailureStopsTheLaterOnes()
    {
        var log = new List<string>();
        var reference = new Slave("reference", ResultMessage.EmptySuccess) { Log = log };
        var minimum = new Slave("minimum", ServerError) { Log = log };
        var operational = new Slave("operational", ResultMessage.EmptySuccess) { Log = log };

        // The items are given out of phase order, so a log holding only "minimum" shows that
        // Minimum ran first and that its failure kept Reference and Operational from running.
        var result = await Master(Item(operational, SyncPhase.Operational), Item(reference, SyncPhase.Reference), Item(minimum, SyncPhase.Minimum)).PullAll();

        Assert.False(result.Success);
        Assert.Equal(ServerError.Message, result.Message);
        Assert.Equal(new[] { "minimum" }, log);
    }

    [Fact]
    public async Task AFailureWithRecentLocalDataIsADegradedSuccess()
    {
        var log = new List<string>();
        // Last synced five minutes ago, inside its ten-minute window, so its failure counts as
        // degraded.
        var recent = new Slave("lists", ServerError) { Log = log, LastSync = DateTimeOffset.Now.AddMinutes(-5) };
        var later = new Slave("picking", ResultMessage.EmptySuccess) { Log = log };
        // Eleven minutes exceeds the ten-minute window, so the same failure stays a failure.
        var tooOld = new Slave("weather", ServerError) { Log = log, LastSync = DateTimeOffset.Now.AddMinutes(-11) };

        var degraded = await Master(Item(recent, SyncPhase.Reference, TimeSpan.FromMinutes(10)), Item(later, SyncPhase.Operational)).PullAll();
        var failed = await Master(Item(tooOld, SyncPhase.Reference, TimeSpan.FromMinutes(10))).PullAll();

        Assert.True(degraded.Success);
        // A degraded success still carries a message, unlike a plain empty success.
        Assert.False(string.IsNullOrEmpty(degraded.Message));
        // The Operational item still ran after the degraded Reference item.
        Assert.Contains("picking", log);
        Assert.False(failed.Success);
    }

    [Fact]
    public async Task TransientFailuresAreRetriedOthersAreNot()
    {
        // The timeout message counts as transient: the first pull fails, the retry gets the
        // success, making two calls.
        var timedOut = new Slave("timesheets", ResultMessage.Fail("The request timed out"), ResultMessage.EmptySuccess);
        // A success is queued behind the 500 too, but it is never reached because that failure is
        // not retried.
        var server = new Slave("payroll", ServerError, ResultMessage.EmptySuccess);

        Assert.True((await Master(Item(timedOut, SyncPhase.Operational)).PullAll()).Success);
        Assert.Equal(2, timedOut.Calls);
        Assert.False((await Master(Item(server, SyncPhase.Operational)).PullAll()).Success);
        Assert.Equal(1, server.Calls);
    }

    [Fact]
    public async Task APullThatArrivesDuringAHardResetWaitsForItAndBothFinish()
    {
        // RunContinuationsAsynchronously keeps SetResult from running the reset's continuation
        // inline on the test thread.
        var resetDone = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var master = Master(Item(new Slave("lists", ResultMessage.EmptySuccess) { ResetDone = resetDone.Task }, SyncPhase.Reference));

        var reset = master.HardReset();
        // Started while the reset is still blocked on ResetDone, so the pull has to wait for it.
        var pull = master.PullChanges();
        resetDone.SetResult();

        // The timeouts turn a deadlock between reset and pull into a failed test rather than a
        // hang.
        Assert.True((await reset.WaitAsync(TimeSpan.FromSeconds(10))).Success);
        Assert.True((await pull.WaitAsync(TimeSpan.FromSeconds(10))).Success);
    }

    [Fact]
    public async Task ItemsNotEnabledByDefaultAreLeftOut()
    {
        var off = new Slave("heavy", ServerError);

        // A disabled item's failing result is never asked for: the slave sees no calls and the run
        // succeeds.
        Assert.True((await Master(Item(off, SyncPhase.Heavy, enabled: false)).PullAll()).Success);
        Assert.Equal(0, off.Calls);
    }
}
