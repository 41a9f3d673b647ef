using Yummy.Payroll;
using Yummy.Performance;

namespace ZensaRix.Performance
{
    /// <summary>
    /// A Performance page: the composed screen that <see cref="PerfPageViewModel"/> builds from
    /// the parts below.
    /// </summary>
    public interface IPerfPage
    {
    }

    /// <summary>
    /// The page's overview of the day (and week); picking one of its sessions opens that session.
    /// </summary>
    public interface IPerfOverview
    {
        IObservable<ISessionStats> SessionSelected { get; }
        Task Load(DateTime workDate);
    }

    /// <summary>
    /// The list of the day's sessions, from which one is selected.
    /// </summary>
    public interface IPerfSessions
    {
        IObservable<ISessionStats> SessionSelected { get; }
        void LoadSessions(IEnumerable<ISessionStats> sessions);
        void SelectSession(ISessionStats session);
        void SelectFirst();
        void Clear();
    }

    /// <summary>
    /// The header above the selected session: its totals and statistics.
    /// </summary>
    public interface IPerfSessionHeader
    {
        void LoadSession(ISessionStats? session);
        void LoadPerformance(IEnumerable<PerfWorkerPay> perfRecords, HortAward2022 calculator);
        void Recalculate();
        void Clear();
    }

    /// <summary>
    /// Shows the selected session's units (and, for some, their rates).
    /// </summary>
    public interface IPerfUnitPresenter
    {
        void LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords, IEnumerable<SessionRate> sessionRates, HortAward2022 calculator);
        void Clear();
    }

    /// <summary>
    /// A unit presenter whose unit rates can be changed; each change is announced.
    /// </summary>
    public interface IPerfRateApprover
    {
        IObservable<WorkSessionUnitVM> RateChanged { get; }
    }

    /// <summary>
    /// The ranking of the session's workers, from which workers are selected.
    /// </summary>
    public interface IPerfRanking
    {
        IObservable<IEnumerable<PerfWorkerPay>> WorkersSelected { get; }
        void Load(IEnumerable<PerfWorkerPay> perfResults);
        void Clear();
    }

    /// <summary>
    /// An action that follows the workers selected in the ranking.
    /// </summary>
    public interface IWorkerAction
    {
        void SelectWorkers(IEnumerable<PerfWorkerPay> selected);
    }

    /// <summary>
    /// Edits one recorded event of one worker.
    /// </summary>
    public interface IPerfRecordEditor
    {
        Task LoadEvent(PerfEventRecordDisplay record, IPerfWorker worker);
        void Clear();
    }

    /// <summary>
    /// What the body under a session shows: the ranking, an opened session function, or an error.
    /// The names are the visual states of the page view.
    /// </summary>
    public enum SessionBodyMode
    {
        RankingState,
        BodyFunctionState,
        ErrorState,
    }

    /// <summary>
    /// The Performance page parts that a component fills (see <see cref="PerformanceComponentCatalog"/>).
    /// </summary>
    public enum PerformanceComponentSlot
    {
        Overview,
        SessionSelector,
        Header,
        UnitPresenter,
        Ranking,
        Reporter,
        SessionAction,
        MiniAction,
    }
}
