/*
 * Read-only record of one team pick: which team and location, when and where it was picked, which
 * tray, its net and empty weights, and a fill factor kept as an integer fraction. GetFillFactor
 * turns that fraction into a float.
 */
namespace Yummy.Picking
{
    public class TeamPick
    {
        public TeamPick(System.Guid teamPickGuid, int? teamPickId, int teamId, int locationId, int? sequenceNumber, DateTimeOffset pickedAt, int trayNumber, int fillFactorNumerator, int fillFactorDenominator, float netWeight, float emptyWeight, int fieldNumber, string stationName, int? batchUnitNumber)
        {
            TeamPickGuid = teamPickGuid;
            TeamPickId = teamPickId;
            TeamId = teamId;
            LocationId = locationId;
            SequenceNumber = sequenceNumber;
            PickedAt = pickedAt;
            TrayNumber = trayNumber;
            FillFactorNumerator = fillFactorNumerator;
            FillFactorDenominator = fillFactorDenominator;
            NetWeight = netWeight;
            EmptyWeight = emptyWeight;
            FieldNumber = fieldNumber;
            StationName = stationName;
            BatchUnitNumber = batchUnitNumber;
        }

        public Guid TeamPickGuid { get; private set; }
        /// <summary>
        /// Nullable, as are SequenceNumber and BatchUnitNumber, so a pick can exist before these
        /// numbers are assigned.
        /// </summary>
        public int? TeamPickId { get; private set; }
        public int TeamId { get; private set; }
        public int LocationId { get; private set; }
        public int? SequenceNumber { get; private set; }
        public DateTimeOffset PickedAt { get; private set; }
        public int TrayNumber { get; private set; }
        public int FillFactorNumerator { get; private set; }
        public int FillFactorDenominator { get; private set; }
        public float NetWeight { get; private set; }
        public float EmptyWeight { get; private set; }
        public int FieldNumber { get; private set; }
        public string StationName { get; private set; }
        public int? BatchUnitNumber { get; private set; }

        /// <summary>
        /// Casts the denominator to float so the division is not integer division, e.g. 3 and 4
        /// give 0.75 rather than 0. A zero denominator does not throw: float division yields
        /// infinity, or NaN when the numerator is also 0.
        /// </summary>
        public float GetFillFactor()
        {
            return FillFactorNumerator / (float)FillFactorDenominator;
        }
    }
}
