/*
 * Holds the values captured for one scanned pick record. After construction they change only
 * through SetFill, FixBlock and AddWarning. FromWorkerTag builds a full, single-container record
 * from a worker tag and tray definition. ToPure combines the record with a PickRecordAddedEvent's
 * pick time, station and cage into a PickRecord that has no record id yet.
 */
using System;
using System.Collections.Generic;

using Yummy.Work;

namespace Yummy.Picking;

/// <summary>
/// Domain object created when a tvt. is successfully scanned.
/// Contains all form data collected at scan time.
/// </summary>
public class ScannedPickRecord
{
    /// <summary>
    /// Warnings and trays are copied into new lists, so later changes to the caller's sequences do
    /// not reach this record. A null argument for either gives an empty list.
    /// </summary>
    public ScannedPickRecord(Guid pickRecordGuid, int employeeId, (int? SequenceYear, Guid SequenceId) sequenceNumber, int unitId, int fillFactorNumerator, int fillFactorDenominator, float netWeight, float emptyWeight,
                             int blockId, int? rowId, int? cellId, int containerCount, IEnumerable<string> warnings, IEnumerable<(int TrayId, Guid TrayGuid)>? trays = null)
    {
        PickRecordGuid = pickRecordGuid;
        EmployeeId = employeeId;
        SequenceNumber = sequenceNumber;
        UnitId = unitId;
        FillFactorNumerator = fillFactorNumerator;
        FillFactorDenominator = fillFactorDenominator;
        NetWeight = netWeight;
        EmptyWeight = emptyWeight;
        BlockId = blockId;
        RowId = rowId;
        CellId = cellId;
        ContainerCount = containerCount;
        this.warnings = warnings is null ? [] : [.. warnings];
        Trays = trays is null ? new List<(int TrayId, Guid TrayGuid)>() : new List<(int TrayId, Guid TrayGuid)>(trays);
    }

    public Guid PickRecordGuid { get; private set; }
    public int EmployeeId { get; private set; }
    public (int? SequenceYear, Guid SequenceId) SequenceNumber { get; private set; }
    public int UnitId { get; private set; }
    public int FillFactorNumerator { get; private set; }
    public int FillFactorDenominator { get; private set; }
    public float NetWeight { get; private set; }
    public float EmptyWeight { get; private set; }
    public int BlockId { get; private set; }
    public int? RowId { get; private set; }
    public int? CellId { get; private set; }
    public int ContainerCount { get; private set; }
    /// <summary>
    /// Warnings returns the internal list itself, so it reflects any AddWarning call made after it
    /// was read.
    /// </summary>
    public IEnumerable<string> Warnings => warnings;
    public IEnumerable<(int TrayId, Guid TrayGuid)> Trays { get; private set; }

    /// <summary>
    /// NetWeight is recomputed from the full fruit weight, for example 3/4 with 20 gives 0.75 × 20
    /// = 15. EmptyWeight and ContainerCount are left unchanged.
    /// </summary>
    public void SetFill(int fillFactorNumerator, int fillFactorDenominator, float fullFruitWeight)
    {
        FillFactorNumerator = fillFactorNumerator;
        FillFactorDenominator = fillFactorDenominator;
        NetWeight = GetFillFactor() * fullFruitWeight;
    }

    /// <summary>
    /// Only BlockId changes, while RowId and CellId keep their old values.
    /// </summary>
    public void FixBlock(int newBlockId)
    {
        BlockId = newBlockId;
    }

    /// <summary>
    /// The cast to float comes before the division, so 50/100 yields 0.5 instead of integer 0. A
    /// zero denominator gives infinity or NaN instead of throwing.
    /// </summary>
    public float GetFillFactor() => (float)FillFactorNumerator / FillFactorDenominator;
    public void AddWarning(string warning) => warnings.Add(warning);

    private readonly List<string> warnings;

    /// <summary>
    /// The record starts at a fill of 100/100 with one container. The unit is the tray range start,
    /// and the net weight is the tray's fruit weight, or 0 when that is null. The sequence pairs
    /// the tag's sequence with a fresh Guid.
    /// </summary>
    public static ScannedPickRecord FromWorkerTag(WorkerTag tag, TrayDefinition trayDef, int blockId, int? rowId = null, int? cellId = null)
    {
        var pickRecordGuid = Guid.NewGuid();
        var employeeId = tag.EmployeeId;
        var sequenceNumber = ((int?)tag.Sequence, Guid.NewGuid());
        var unitId = trayDef.RangeStart;
        var fillFactorNumerator = 100;
        var fillFactorDenominator = 100;
        var netWerght = (float?)trayDef.FruitWeight ?? 0f;
        var emptyWeight = trayDef.EmptyWeight;
        var containerCount = 1;

        return new ScannedPickRecord(pickRecordGuid, employeeId, sequenceNumber, unitId, fillFactorNumerator, fillFactorDenominator, netWerght, emptyWeight, blockId, rowId, cellId, containerCount, [], []);
    }

    /// <summary>
    /// The pick time, station and cage come from the event, and everything else comes from this
    /// record. Warnings and trays are not passed on.
    /// </summary>
    public PickRecord ToPure(PickRecordAddedEvent msg)
    {
        return new PickRecord(PickRecordId: null, PickRecordGuid, EmployeeId, msg.PickedAt, UnitId, FillFactorNumerator, FillFactorDenominator, NetWeight, EmptyWeight, ContainerCount, BlockId, RowId, CellId, msg.StationName, msg.Cage);
    }
}
