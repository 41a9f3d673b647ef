/*
 * Summarises a work session across all contractors and serves it through ISessionStats. Start,
 * finish and lunch can change after construction through Apply or SetLunch. A time set by Apply is
 * also copied into the matching declared property. ToWorkSession totals the given workers' unit
 * quantities into a full WorkSession.
 */
using Yummy.Performance;
using Yummy.Work;
using System.Text.Json.Serialization;

namespace Yummy.Performance;

public record LightSession(
int?              SessionId,
string          SessionTitle,
DateTime          WorkDate,
string        DivisionCode,
string        DivisionName,
int          LocationId,
string         LocationName,
int              ActivityId,
string          ActivityName,
string           OrgCode,
int            WorkerCount,
DateTimeOffset        StartTime,
DateTimeOffset?       FinishTime,
bool               IsOngoing,
string?     PayCalculator,
WorkSourceTable      Table,
DateTimeOffset? DeclaredFinishTime = null,
DateTimeOffset? DeclaredStartTime = null) : ISessionStats
{
    /// <summary>
    /// This will only be set for contractor sessions.
    /// </summary>
    public DateTimeOffset StartTime { get; private set; } = StartTime;
    /// <summary>
    /// Only Apply changes these after construction.
    /// </summary>
    public DateTimeOffset? FinishTime { get; private set; } = FinishTime;
    public DateTimeOffset? DeclaredStartTime { get; private set; } = DeclaredStartTime;
    public DateTimeOffset? DeclaredFinishTime { get; private set; } = DeclaredFinishTime;

    /// <summary>
    /// Contractor fields are always null here and are left out of JSON.
    /// </summary>
    [JsonIgnore]
    public int? ContractorId => null;

    [JsonIgnore]
    public string? ContractorName => null;

    /// <summary>
    /// With title "North" and activity "Pruning" this gives "North Pruning". Without a title it
    /// gives the activity name, or "" if that is null.
    /// </summary>
    [JsonIgnore]
    public string SessionDescription =>
        SessionTitle != null ? $"{SessionTitle} {ActivityName}" : ActivityName ?? "";

    #region ISessionStats

    [JsonIgnore]
    public decimal? Cost => null;

    public WorkSessionVars GetVars()
        => new(SessionId, SessionTitle, WorkDate, DivisionCode, LocationId, ActivityId,
            Table);

    public WorkSession ToWorkSession(IEnumerable<IPerfWorker> workers)
    {
        // Flattens each worker's units into one row per unit and pay variant.
        var allUnitQuantities =
            from w in workers
            from u in w.WorkUnits
            from uq in u.PayVariants
            select new { Unit = u, Variant = uq };

        // If two workers each report 10 of the same variant on unit 5, their rows merge into one
        // row of 20.
        var unitSumQuantities =
            from uq in allUnitQuantities
            group uq by new { uq.Unit.UnitId, uq.Unit.UnitName, uq.Unit.PayBy, uq.Variant.PayById, uq.Variant.Name }
            into g
            select new
            {
                g.Key.UnitId,
                g.Key.UnitName,
                g.Key.PayBy,
                g.Key.PayById,
                g.Key.Name,
                Quantity = g.Sum(a => a.Variant.Quantity)
            };

        // Regroups those totals into one WorkSessionUnit per unit, each listing its variants. A
        // null PayBy becomes the default value of its type.
        var sessionUnitQuantities =
            from q in unitSumQuantities
            group q by new { q.UnitId, q.UnitName, q.PayBy }
            into g
            select new WorkSessionUnit(
                g.Key.UnitId, g.Key.UnitName,
                g.Select(a => new PayVariantQuantity(a.PayById, a.Name, a.Quantity)).ToArray(),
                g.Key.PayBy ?? default,
                Cost: null
            );

        // Time and lunch changes made through Apply are carried over here.
        return new WorkSession(
            SessionId, SessionTitle, WorkDate,
            DivisionCode, DivisionName,
            LocationId, LocationName,
            ActivityId, ActivityName,
            ContractorId, ContractorName,
            sessionUnitQuantities.ToArray(),
            WorkerCount,
            StartTime, FinishTime,
            IsOngoing,
            PayCalculator,
            Table,
            DeclaredFinishTime, DeclaredStartTime);
    }

    /// <summary>
    /// A light session carries no unit totals.
    /// </summary>
    public ISessionStatsUnit[] GetUnits() => [];

    public double GetLunch() => lunchHours;

    public void SetLunch(double lunchHours)
    {
        this.lunchHours = lunchHours;
    }

    /// <summary>
    /// As WorkSession.Apply: the times given keep the session's offset and count as declared; a
    /// missing time or lunch leaves the current one.
    /// </summary>
    public void Apply(SessionTimeSetEvent msg)
    {
        if (msg.StartTime.HasValue)
        {
            // The incoming time is read as wall-clock time in the session's current offset. The
            // DateTimeOffset constructor throws if the value's Kind conflicts with that offset,
            // such as Utc with a non-zero offset.
            StartTime = new(msg.StartTime.Value, StartTime.Offset);
            DeclaredStartTime = StartTime;
        }
        if (msg.FinishTime.HasValue)
        {
            // This takes StartTime's offset after any start change from the same message.
            FinishTime = new DateTimeOffset(msg.FinishTime.Value, StartTime.Offset);
            DeclaredFinishTime = FinishTime;
        }
        if (msg.LunchTime.HasValue)
        {
            lunchHours = msg.LunchTime.Value;
        }
    }

    /// <summary>
    /// Starts at zero hours until SetLunch or Apply sets it.
    /// </summary>
    private double lunchHours = 0d;

    #endregion
}
