using Yummy.Types;

namespace Yummy.Picking;

/// <summary>
/// Sets the average net weight of a unit's trays picked on a day in a division at a location;
/// Recalculate asks for the day's kilograms to be worked out again from it.
/// </summary>
public record SetAverageTrayWeightCommand(Guid Id, DateTime WorkDate, string DivisionCode, int LocationId, decimal TrayNetWeight, string UnitName, bool Recalculate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SetAverageTrayWeightCommand>.Create(this, orgCode, username, stationName);
}
