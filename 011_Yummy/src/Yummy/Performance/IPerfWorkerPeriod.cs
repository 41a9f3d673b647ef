/*
 * Extends a performance worker with a sequence of further performance workers.
 */
namespace Yummy.Performance
{
    public interface IPerfWorkerPeriod : IPerfWorker
    {
        IEnumerable<IPerfWorker> PerfWorkers { get; }
    }
}
