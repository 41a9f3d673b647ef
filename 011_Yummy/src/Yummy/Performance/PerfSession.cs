namespace Yummy.Performance;

/// <summary>
/// A work session with the pay of each worker in it.
/// </summary>
public class PerfSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfWorkers)
{
    public ISessionStats Session { get; } = session;
    public IEnumerable<PerfWorkerPay> PerfWorkers { get; } = perfWorkers;

    public string DivisionCode => Session.DivisionCode;
    public string DivisionName => Session.DivisionName;
    public string ActivityName => Session.ActivityName;

    /// <summary>
    /// What the session's workers were paid above their piece rates to reach the hourly floor.
    /// </summary>
    public decimal TopUp => PerfWorkers.Sum(a => a.TopUp);
}
