using Yummy.Work;

namespace Yummy.Packing.PunnetScanning;

/// <summary>
/// Punnet scan reporting for one day, also exposing the checks for workers who did not clock.
/// </summary>
public interface IPunnetScanQuery : IDidntClockQuery
{
    /// <summary>
    /// High-level daily stats for the commercial dashboard.
    /// </summary>
    Task<DailyScanStats> GetDailyScanStats(DateTime day);

    /// <summary>
    /// Per-packer performance breakdown.
    /// </summary>
    Task<IEnumerable<PackerStats>> GetPackerStats(DateTime day);

    /// <summary>
    /// Full scan history for a specific packer on a specific day.
    /// </summary>
    Task<IEnumerable<PunnetScan>> GetPackerHistory(DateTime day, int employeeId);

    /// <summary>
    /// Decode errors for the day.
    /// </summary>
    Task<IEnumerable<PunnetScan>> GetDecodeErrors(DateTime day);

    /// <summary>
    /// Duplicate scans for the day.
    /// </summary>
    Task<IEnumerable<PunnetScan>> GetDuplicates(DateTime day);

    /// <summary>
    /// Internal review surface for P001 punnets that were decoded and counted
    /// but could not be commercially mapped.
    /// </summary>
    Task<IEnumerable<PunnetScan>> GetUnknownPunnetTypes(DateTime day);
}
