using System;

namespace Yummy.Client.Sync;

/// <summary>
/// Static description of a domain.
/// </summary>
public sealed record SyncDomainInfo(
    string Domain,
    string Title,
    SyncShape Shape,
    string WindowKind,
    bool SupportsCancellation = false,
    bool AllowsFutureHorizon = false);

/// <summary>
/// Static app-level sync policy independent from slave implementation.
/// </summary>
public sealed record AppSyncPolicy(
    string Domain,
    SyncPhase DefaultPhase,
    TimeSpan RefreshPeriod,
    TimeSpan MaxStaleTime,
    string RetryClass = "Normal",
    bool DefaultEnabled = true);

/// <summary>
/// Screen-level requirement.
///
/// PageLoaded is intentionally absent.
/// Do not pre-sync on page load.
/// </summary>
public sealed record ScreenSyncRequirement(
    string Domain,
    ScreenSyncNeed Need,
    bool BlocksNavigation);

/// <summary>
/// Runtime state for one domain.
/// </summary>
public sealed record SyncRuntimeStats(
    string Domain,
    DateTimeOffset? LastSuccess,
    DateTimeOffset? LastFailure,
    TimeSpan? LastElapsed,
    string ObservedCost,
    DateTimeOffset? NextRetryAfter);

/// <summary>
/// Input item for the master sync engine.
/// </summary>
public sealed class PolicySyncItem
{
    /// <summary>
    /// Binds a slave to the static description and policy of one domain.
    /// </summary>
    public PolicySyncItem(
        Yummy.Sync.ISyncSlave syncer,
        SyncDomainInfo domainInfo,
        AppSyncPolicy policy)
    {
        // All three inputs are required and checked before the domain comparison, so that
        // comparison never sees a null record.
        Syncer = syncer ?? throw new ArgumentNullException(nameof(syncer));
        DomainInfo = domainInfo ?? throw new ArgumentNullException(nameof(domainInfo));
        Policy = policy ?? throw new ArgumentNullException(nameof(policy));

        // Domain names are compared case-insensitively, so "Orders" and "orders" match; any other
        // mismatch throws and no item is built.
        if (!string.Equals(domainInfo.Domain, policy.Domain, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException($"Policy domain '{policy.Domain}' does not match syncer domain '{domainInfo.Domain}'.");
    }

    public Yummy.Sync.ISyncSlave Syncer { get; }
    public SyncDomainInfo DomainInfo { get; }
    public AppSyncPolicy Policy { get; }
}
