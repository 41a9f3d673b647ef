using Yummy.Dashboard;

namespace ZensaRix.Blazor;

/// <summary>
/// Keeps the last farm dashboard snapshot on disk, so the dashboard can show it at once while a
/// fresh one loads.
/// </summary>
public interface IFmsDashboardSnapshotDiskCache
{
    Task<FarmDashboardSnapshot?> TryReadAsync(string organisationCode, DateOnly workDate, CancellationToken cancellationToken = default);

    Task WriteAsync(FarmDashboardSnapshot snapshot, CancellationToken cancellationToken = default);
}
