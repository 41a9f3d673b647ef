namespace Yummy.Packing.PunnetScanning;

/// <summary>
/// One scan of a punnet tag at a packing station, with how it was decoded and counted.
/// </summary>
public record PunnetScan(Guid ScanId, DateTimeOffset ScannedAt, string StationName, string RawValue, int? EmployeeId,
    int? PunnetTypeId, int? Sequence, bool Decoded, bool IsDuplicate, string? Error);

/// <summary>
/// One packer's punnets for the day.
/// </summary>
public record PackerStats(int EmployeeId, string EmployeeName, int PunnetCount, int DuplicateCount, DateTimeOffset? FirstScan, DateTimeOffset? LastScan);

/// <summary>
/// The day's punnet scanning at a glance.
/// </summary>
public record DailyScanStats(DateTime Day, int ScanCount, int PunnetCount, int PackerCount, int DuplicateCount, int DecodeErrorCount);
