/*
 * Holds one batch unit: pick and storage dates, division, source location, fields text, cultivar,
 * cage, net weight, tray count, pack time and batch number. Only the primary constructor sets
 * these values, because every setter is private.
 */
namespace Yummy.Packing;

public class BatchUnit(
    int? syncSequenceId,
    int batchUnitNumber,
    DateTimeOffset pickDate,
    DateTimeOffset storageDate,
    string divisionCode,
    int sourceLocationId,
    string fields,
    Guid? cultivarGuid,
    int? cage,
    double? netWeight,
    int? trayCount,
    DateTimeOffset? packTime,
    int? batchNumber)
{
    public int? SyncSequenceId { get; private set; } = syncSequenceId;
    public int BatchUnitNumber { get; private set; } = batchUnitNumber;
    public DateTimeOffset PickDate { get; private set; } = pickDate;
    public DateTimeOffset StorageDate { get; private set; } = storageDate;
    public string DivisionCode { get; private set; } = divisionCode;
    public int SourceLocationId { get; private set; } = sourceLocationId;
    public string Fields { get; private set; } = fields;
    public Guid? CultivarGuid { get; private set; } = cultivarGuid;
    public int? Cage { get; private set; } = cage;
    public double? NetWeight { get; private set; } = netWeight;
    public int? TrayCount { get; private set; } = trayCount;
    public DateTimeOffset? PackTime { get; private set; } = packTime;
    /// <summary>
    /// Nullable like the cage, weight, tray count and pack time, so a unit can exist before it has
    /// a batch number.
    /// </summary>
    public int? BatchNumber { get; private set; } = batchNumber;
}
