/*
 * Declares cage reads: every cage, and the scans between two times, each as a nullable packet
 * inside a ResultMessage.
 */
using Yummy.Types;

namespace Yummy.Picking
{
    public interface ICageQuery
    {
        Task<ResultMessage<CagePacket?>> GetCagesAsync();
        Task<ResultMessage<CageScanPacket?>> GetScansAsync(DateTime start, DateTime end);
    }
}
