using Yummy.Dashboard;

namespace ZensaRix.Blazor;

/// <summary>
/// Keeps the last FMS dashboard snapshot of each organisation and work date on disk.
/// </summary>
public interface IFmsDashboardSnapshotDiskCache
{
    Task<FarmDashboardSnapshot?> TryReadAsync(string organisationCode, DateOnly workDate, CancellationToken cancellationToken = default);

    Task WriteAsync(FarmDashboardSnapshot snapshot, CancellationToken cancellationToken = default);
}
