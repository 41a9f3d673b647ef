using System;

namespace Yummy.Client.Sync;

/// <summary>
/// Runtime options for the policy-based sync master.
///
/// MinimumConcurrency is intentionally part of configuration:
/// the master determines parallelism, slaves only sync one domain.
/// </summary>
public sealed class PolicySyncMasterOptions
{
    /// <summary>
    /// Default: 3 slaves in required phases.
    /// </summary>
    public int MinimumConcurrency { get; set; } = 3;

    /// <summary>
    /// Default: 2 slaves in warm reference phase.
    /// </summary>
    public int ReferenceConcurrency { get; set; } = 2;

    /// <summary>
    /// Default: 2 slaves in operational phase.
    /// </summary>
    public int OperationalConcurrency { get; set; } = 2;

    /// <summary>
    /// Default: 1 for heavy occasional jobs.
    /// </summary>
    public int HeavyConcurrency { get; set; } = 1;

    /// <summary>
    /// Default: 1 for manual jobs.
    /// </summary>
    public int ManualConcurrency { get; set; } = 1;

    /// <summary>
    /// Enables flaky-mode fallback after transport/SQLCE instability.
    /// In flaky mode the master acquires exactly one slave for every batch.
    /// </summary>
    public bool EnableAdaptiveFlakyMode { get; set; } = true;

    /// <summary>
    /// Transient retry settings, with 750 ms as the default base delay.
    /// </summary>
    public int TransientRetryCount { get; set; } = 1;
    public TimeSpan TransientRetryBaseDelay { get; set; } = TimeSpan.FromMilliseconds(750);

    public TimeSpan FlakyModeDuration { get; set; } = TimeSpan.FromMinutes(5);

    public TimeSpan BackgroundFailureRetryDelay { get; set; } = TimeSpan.FromMinutes(1);

    public TimeSpan ConnectionCheckPeriod { get; set; } = TimeSpan.FromMinutes(10);

    public TimeSpan EmptyGraphDelay { get; set; } = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Empty by default.
    /// </summary>
    public string LogContext { get; set; } = "";

    public int GetConcurrency(SyncPhase phase)
    {
        var value = phase switch
        {
            SyncPhase.Minimum => MinimumConcurrency,
            SyncPhase.Reference => ReferenceConcurrency,
            SyncPhase.Operational => OperationalConcurrency,
            SyncPhase.Heavy => HeavyConcurrency,
            SyncPhase.Manual => ManualConcurrency,
            _ => ReferenceConcurrency
        };

        // Zero or negative configured values are raised to 1, so a phase always gets at least one
        // slave; for example, ReferenceConcurrency = 0 yields 1.
        return Math.Max(1, value);
    }

    /// <summary>
    /// Effective slave count for a batch in the given phase, for example 3 for Minimum normally and
    /// 1 in flaky mode.
    /// </summary>
    public int GetEffectiveConcurrency(SyncPhase phase, bool flakyMode)
    {
        // Flaky mode only forces a single slave when the adaptive option is enabled; otherwise the
        // flag is ignored and the per-phase value applies.
        if (EnableAdaptiveFlakyMode && flakyMode)
            return 1;

        return GetConcurrency(phase);
    }
}
