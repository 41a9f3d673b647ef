/*
 * Declares a picked item source: pick time, optional batch unit number and cage, fields, net
 * weight and tray count.
 */
namespace Yummy.Picking;

public interface IBatchUnitNumberSource
{
    DateTimeOffset PickedAt { get; }
    int? BatchUnitNumber { get; }
    int? Cage { get; }
    IEnumerable<int> GetFields();
    float GetNetWeight();
    int GetTrayCount();
}
