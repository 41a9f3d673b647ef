/*
 * Declares one cage scan as a cage number and a scan time.
 */
namespace Yummy.Picking
{
    public interface ICageScan
    {
        int CageNumber { get; }
        DateTimeOffset ScannedAt { get; }
    }
}
