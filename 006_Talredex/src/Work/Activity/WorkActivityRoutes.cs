/*
 * Builds work activity routes by joining the base path to each sub-path, keeping current host
 * routes beside legacy host-farm ones.
 */
namespace Talredex.Work.Activity;

public static class WorkActivityRoutes
{
    public const string BasePath = "work/activity";
    public const string HostsSnapshotPath = "/hosts/snapshot";
    public const string CachedHostsSnapshotPath = "/hosts/cached-snapshot";
    public const string HostsSessionWorkersPath = "/hosts/session-workers";
    public const string LegacyHostFarmsSnapshotPath = "/host-farms/snapshot";
    public const string LegacyHostFarmsSessionWorkersPath = "/host-farms/session-workers";
    /// <summary>
    /// BasePath has no trailing slash and each sub-path starts with one, so HostsSnapshot becomes
    /// "work/activity/hosts/snapshot".
    /// </summary>
    public const string HostsSnapshot = BasePath + HostsSnapshotPath;
    public const string CachedHostsSnapshot = BasePath + CachedHostsSnapshotPath;
    public const string HostsSessionWorkers = BasePath + HostsSessionWorkersPath;
    public const string LegacyHostFarmsSnapshot = BasePath + LegacyHostFarmsSnapshotPath;
    public const string LegacyHostFarmsSessionWorkers = BasePath + LegacyHostFarmsSessionWorkersPath;
}
