using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Performance;

namespace ZensaRix.Shell
{
    /// <summary>
    /// A function a performance page shows beside a session, by its title: it is loaded with the
    /// selected session and its workers' pay records, and cleared when the page clears.
    /// </summary>
    public interface ISessionAction
    {
        string Title { get; }

        Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords);

        void Clear();
    }
}
