/*
 * Models a batch of scanned pick boxes and the weight arithmetic for each box.
 * PickBoxesRecordedEvent groups ScannedPickBox trays with their batch data and gives field,
 * net-weight and count summaries over them. Each ScannedPickBox derives its net weight from a fill
 * factor, an empty weight or a share of the batch weight through SetFill, SetGross and SetWeights.
 * ToPure converts a box and its parent event into a PickBox.
 */
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Picking;

public class PickBoxesRecordedEvent : IYummyEvent, IBatchUnitNumberSource
{
    public PickBoxesRecordedEvent(
        Guid id,
        DateTimeOffset pickedAt,
        int? cage,
        int? batchUnitNumber,
        IEnumerable<ScannedPickBox> trays,
        string stationName,
        double? grossWeight,
        double? cageWeight,
        int eventStream = 40)
    {
        this.Id = id;
        this.PickedAt = pickedAt;
        this.Cage = cage;
        this.BatchUnitNumber = batchUnitNumber;
        this.Trays = trays;
        this.StationName = stationName;
        this.GrossWeight = grossWeight;
        this.CageWeight = cageWeight;
        this.EventStream = 40;
    }

    public Guid Id { get; private set; }

    public DateTimeOffset PickedAt { get; private set; }

    public int? Cage { get; private set; }

    public int? BatchUnitNumber { get; private set; }

    public IEnumerable<ScannedPickBox> Trays { get; private set; }

    public string StationName { get; private set; }

    public double? GrossWeight { get; private set; }

    public double? CageWeight { get; private set; }

    public int EventStream { get; private set; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickBoxesRecordedEvent>.Create(this, orgCode, username, stationName, this.Id);

    /// <summary>
    /// Gives one field number per tray, keeps duplicates, and copies them to an array at call time.
    /// </summary>
    public IEnumerable<int> GetFields() => Trays.Select(a => a.FieldNumber).ToArray();

    public float GetNetWeight() => Trays.Sum(a => a.NetWeight);

    public int GetTrayCount() => Trays.Count();
}

public class ScannedPickBox
{
    private List<string> warnings;

    public ScannedPickBox(
        Guid pickBoxGuid,
        int employeeId,
        int? sequenceNumber,
        int trayNumber,
        int fillFactorNumerator,
        int fillFactorDenominator,
        float netWeight,
        float emptyWeight,
        int fieldNumber,
        IEnumerable<string> warnings)
    {
        this.PickBoxGuid = pickBoxGuid;
        this.EmployeeId = employeeId;
        this.SequenceNumber = sequenceNumber;
        this.TrayNumber = trayNumber;
        this.FillFactorNumerator = fillFactorNumerator;
        this.FillFactorDenominator = fillFactorDenominator;
        this.NetWeight = netWeight;
        this.EmptyWeight = emptyWeight;
        this.FieldNumber = fieldNumber;
        // The warnings are copied into a private list, so AddWarning never changes the caller's
        // collection; null becomes an empty list.
        this.warnings = warnings == null ? new List<string>() : new List<string>(warnings);
    }

    public Guid PickBoxGuid { get; private set; }
    public int EmployeeId { get; private set; }
    public int? SequenceNumber { get; private set; }
    public int TrayNumber { get; private set; }
    public int FillFactorNumerator { get; private set; }
    public int FillFactorDenominator { get; private set; }
    public float NetWeight { get; private set; }
    public float EmptyWeight { get; private set; }
    public int FieldNumber { get; private set; }

    public IEnumerable<string> Warnings
    {
        get => warnings;
    }

    public void SetFill(int fillFactorNumerator, int fillFactorDenominator, float fullFruitWeight)
    {
        FillFactorNumerator = fillFactorNumerator;
        FillFactorDenominator = fillFactorDenominator;
        // Example: a 3/4 fill with a full-fruit weight of 10 gives a net of 0.75 × 10 = 7.5.
        NetWeight = GetFillFactor() * fullFruitWeight;
    }

    /// <summary>
    /// This is float division, so a denominator of 0 gives Infinity, or NaN for 0/0, instead of
    /// throwing.
    /// </summary>
    public float GetFillFactor()
        => ((float)FillFactorNumerator) / ((float)FillFactorDenominator);

    public void SetNet(float newNet)
    {
        NetWeight = newNet;
    }

    public void SetGross(float newGross)
    {
        // Keeps gross = net + empty: a gross of 5.2 with an empty weight of 0.4 stores a net of
        // 4.8, and GetGross then returns 5.2.
        NetWeight = newGross - EmptyWeight;
    }

    public float GetGross()
        => NetWeight + EmptyWeight;

    public void AddWarning(string warning) => warnings.Add(warning);

    public static ScannedPickBox FromWorkerTag(Work.WorkerTag tag, TrayDefinition trayDef, int fieldNumber)
    {
        // The new box takes the first number of the definition's range as its tray number, a full
        // 100/100 fill, and the definition's fruit weight as its net, or 0 when that is null.
        var singleTray = new ScannedPickBox(
            Guid.NewGuid(),
            tag.EmployeeId,
            tag.Sequence,
            trayDef.RangeStart,
            fillFactorNumerator: 100,
            fillFactorDenominator: 100,
            netWeight: (float? )trayDef.FruitWeight ?? 0,
            emptyWeight: trayDef.EmptyWeight,
            fieldNumber: fieldNumber,
            // nothing to warn about, at this point
            warnings: Array.Empty<string>()
        );

        return singleTray;
    }

    public static void SetWeights(IEnumerable<ScannedPickBox> trays, double grossBatchWeight, double cageWeight, IEnumerable<TrayDefinition> trayDefs, string divisionCode)
    {
        double allContainerWeights = trays.Sum(t => (double)t.NetWeight);
        double emptyWeights = trays.Sum(t => (double)t.EmptyWeight);
        // Outstanding is the fruit weight left after the cage and the empty containers: a gross of
        // 100, a cage of 20 and two trays with an empty weight of 1 each leave 78.
        double outstanding = grossBatchWeight - cageWeight - emptyWeights;

        // With no net weights to share by, the remainder is split evenly: 78 over two trays gives
        // each a net of 39. An empty tray list leaves nothing to set.
        if (allContainerWeights == 0)
        {
            float total = (float)(outstanding / trays.Count());
            foreach (var t in trays)
                t.SetNet(total);
        }
        else
        {
            // Calculate the fraction of outstanding weight needed to account for all difference
            double outstandingFactor = outstanding / allContainerWeights;
            foreach (var t in trays)
            {
                // Lookup uses the division code; an unknown tray gets a net of 0.
                var tDef = TrayDefinition.FromTrayNumber(t.TrayNumber, trayDefs, divisionCode);
                // Rebuilds each tray's net from its definition's fruit weight times its fill
                // factor, scaled by outstanding over the trays' previous net total. For example,
                // nets of 30 and 40 give a factor of 78/70, so a full tray defined at 35 becomes
                // 39.
                t.SetNet((float)((float)(tDef?.FruitWeight ?? 0m) * t.GetFillFactor() * outstandingFactor));
            }
        }
    }

    /// <summary>
    /// Combines the box's own values with the event's pick time, station name and batch unit
    /// number; two constructor slots get null.
    /// </summary>
    public PickBox ToPure(PickBoxesRecordedEvent msg)
        => new PickBox(
            this.PickBoxGuid,
            null,
            this.EmployeeId,
            this.SequenceNumber,
            msg.PickedAt,
            this.TrayNumber,
            this.FillFactorNumerator,
            this.FillFactorDenominator,
            this.NetWeight,
            this.EmptyWeight,
            this.FieldNumber,
            msg.StationName,
            msg.BatchUnitNumber,
            null);
}
