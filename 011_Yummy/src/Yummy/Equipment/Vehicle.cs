namespace Yummy.Equipment;

/// <summary>
/// A farm vehicle; VehicleType tells trucks from tractors.
/// </summary>
public record Vehicle(Guid VehicleGuid, string Name, string Registration, string VehicleType, bool Archived = false);

/// <summary>
/// When a station last synchronised its events, and how many it sent.
/// </summary>
public record StationSyncStatus(string StationName, DateTimeOffset? LastSyncedAt, int EventCount, string AppVersion);
