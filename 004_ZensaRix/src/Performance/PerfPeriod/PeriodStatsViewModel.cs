/*
 * Holds summary figures for a set of performance sessions: per-division statistics built by
 * DivisionWorkStats.FromSessions and the number of distinct employees. LoadSessions clears the
 * previous figures before computing new ones and then marks a session as loaded.
 */
using System.Collections.ObjectModel;
using Yummy.Central;
using Yummy.Performance;
using Yummy.Types;

namespace ZensaRix.Performance.PerfPeriod
{
    public class PeriodStatsViewModel : BindableBase
    {
        /// <summary>
        /// Filled only by processStats; Clear empties it between loads.
        /// </summary>
        public ObservableCollection<DivisionWorkStats> DivStats { get; private set; } = [];
        public string Title { get; private set; }
        private bool hasSession = false;
        public bool HasSession
        {
            get { return hasSession; }
            set { hasSession = value; RaisePropertyChanged(nameof(HasSession)); }
        }
        private bool hasOne = false;
        public bool HasOne
        {
            get => hasOne;
            set
            {
                hasOne = value; RaisePropertyChanged(nameof(HasOne));
            }
        }
        public int? WorkerCount { get; private set; }
        public decimal AvgShiftLength { get; private set; }
        public decimal AvgShiftWorkerCount { get; private set; }
        public decimal AvgShiftKgs { get; private set; }

        public PeriodStatsViewModel()
        {
            Title = "Stats";
        }

        public void LoadSessions(IEnumerable<PerfSession> sessions)
        {
            if (sessions == null)
                throw new ArgumentNullException(nameof(sessions));

            Clear();
            processStats(sessions);
            HasSession = true;
            HasOne = false;
        }

        // `public void Clear()` method is used to clear the data and reset the view model
        public void Clear()
        {
            DivStats.Clear();
            // null means no data has been loaded, which is distinct from a loaded set with zero
            // workers.
            WorkerCount = null;
        }

        public void processStats(IEnumerable<PerfSession> sessions)
        {
            // Division stats are built only for a non-empty set, while the worker count below
            // still runs and yields 0.
            if (sessions.Any())
            {
                var newStats = DivisionWorkStats.FromSessions(sessions);
                foreach (var s in newStats)
                    DivStats.Add(s);
            }

            // Counts each employee once across all sessions; for example, workers A and B in one
            // session and B and C in another give 3.
            WorkerCount = sessions
                .SelectMany(a => a.PerfWorkers)
                .Select(a => a.Perf.EmployeeId)
                .Distinct().Count();

            // WorkerCount's setter raises no notification, so the change is raised here.
            RaisePropertyChanged(nameof(WorkerCount));
        }
    }
}
