/*
 * Describes work sessions for reporting: a flat session row record, the read-only ISessionStats
 * and ISessionStatsUnit views, a WorkSessionVars identity key, a list that totals session cost,
 * and WorkSession, which implements ISessionStats. WorkSession works out cost, approval and
 * description from its units and names, and GetVars builds an identity key from its current
 * fields. Its start and finish times change only through Apply. Its lunch hours are held in a
 * private field that Apply and SetLunch both write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Yummy.Performance;

public record SessionTableRecord(
    int SessionId,
    string SessionTitle,
    DateTime WorkDate,
    string DivisionCode,
    int LocationId,
    int ActivityId,
    string SystemCode,
    DateTime StartTime,
    DateTime? FinishTime,
    DateTimeOffset CreatedAt,
    DateTimeOffset ModifiedAt,
    string HostCode,
    int? HostSessionId,
    string PayCalculator,
    DateTime? DeclaredFinishTime = default,
    DateTime? DeclaredStartTime = default
);

public interface ISessionStats
{
    public int? SessionId { get; }
    public string? SessionTitle { get; }
    public DateTime WorkDate { get; }
    public string? DivisionCode { get; }
    public string? DivisionName { get; }
    public int LocationId { get; }
    public string? LocationName { get; }
    public int ActivityId { get; }
    public string? ActivityName { get; }
    public int? ContractorId { get; }
    public string? ContractorName { get; }
    public string? PayCalculator { get; }
    public ISessionStatsUnit[] GetUnits();
    public int WorkerCount { get; }
    public DateTimeOffset StartTime { get; }
    /// <summary>
    /// These default members return null, so an implementer that declares no such property reports
    /// no declared times; WorkSession declares its own and overrides them.
    /// </summary>
    public DateTimeOffset? DeclaredStartTime => null;
    public DateTimeOffset? DeclaredFinishTime => null;
    public DateTimeOffset? FinishTime { get; }
    public bool IsOngoing { get; }
    public WorkSourceTable Table { get; }
    public WorkSessionVars GetVars();

    public decimal? Cost { get; }

    public string? SessionDescription { get; }

    public double GetLunch();
    public void SetLunch(double lunchHours);
    public void Apply(Yummy.Work.SessionTimeSetEvent msg);

    public string GetPayMode(Yummy.App.GlobalAppSettings settings)
    {
        // Falls back to a mode string built from the global setting: the text "PieceRateMode:"
        // followed by settings.PieceRateMode.
        return this.PayCalculator ?? ("PieceRateMode:" + settings.PieceRateMode);
    }
}

public interface ISessionStatsUnit
{
    public int UnitId { get; }
    public string? UnitName { get; }
    public PayVariantQuantity[] PayVariants { get; }
    /// <summary>
    /// Takes the first variant whose PayById is 1 for the outer name or 2 for the inner one; null
    /// when no variant carries that id.
    /// </summary>
    public string? OuterVariantName => PayVariants.FirstOrDefault(v => v.PayById == 1)?.Name;
    public string? InnerVariantName => PayVariants.FirstOrDefault(v => v.PayById == 2)?.Name;
    public int PayBy { get; }
    public decimal? Rate { get; }
    public decimal Cost { get; }
    public decimal PayableQty { get; }
    public string? PayableVariantName { get; }
}
public class PayVariantQuantity(int payById, string name, decimal quantity)
{
    public int PayById { get; private set; } = payById;
    public string Name { get; private set; } = name;
    public decimal Quantity { get; private set; } = quantity;

}
#nullable enable
public class WorkSessionVars(
    int? sessionId,
    string sessionTitle,
    DateTime workDate,
    string divisionCode,
    int locationId,
    int activityId,
    WorkSourceTable table) : IEquatable<WorkSessionVars?>
{
    public int? SessionId { get; set; } = sessionId;
    public string? SessionTitle { get; set; } = sessionTitle;
    public DateTime WorkDate { get; set; } = workDate;
    public string? DivisionCode { get; set; } = divisionCode;
    public int LocationId { get; set; } = locationId;
    public int ActivityId { get; set; } = activityId;
    public WorkSourceTable Table { get; set; } = table;

    public override bool Equals(object? obj) => Equals(obj as WorkSessionVars);

    public bool Equals(WorkSessionVars? other)
    {
        if (other is null) return false;

        // When either side has a SessionId, only the ids are compared and every other field is
        // ignored; if both ids are null, all six descriptive fields must match instead.
        if (SessionId.HasValue || other.SessionId.HasValue)
            return SessionId == other.SessionId;

        // Titles and division codes compare ordinally, so case and culture differences make two
        // unsaved sessions unequal.
        return string.Equals(SessionTitle, other.SessionTitle, StringComparison.Ordinal) &&
               WorkDate == other.WorkDate &&
               string.Equals(DivisionCode, other.DivisionCode, StringComparison.Ordinal) &&
               LocationId == other.LocationId &&
               ActivityId == other.ActivityId &&
               Table == other.Table;
    }

    public override int GetHashCode()
    {
        // Mirrors Equals: a stored session hashes by id alone. A session with an id never equals
        // one without, so equal sessions always hash alike.
        if (SessionId.HasValue)
            return SessionId.Value.GetHashCode();

        // The multiply-and-add combination may overflow an int; unchecked lets it wrap instead of
        // throwing.
        unchecked
        {
            int hash = 17;
            hash = hash * 23 + (SessionTitle?.GetHashCode() ?? 0);
            hash = hash * 23 + WorkDate.GetHashCode();
            hash = hash * 23 + (DivisionCode?.GetHashCode() ?? 0);
            hash = hash * 23 + LocationId.GetHashCode();
            hash = hash * 23 + ActivityId.GetHashCode();
            hash = hash * 23 + Table.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// ReferenceEquals covers the same instance and both-null cases. A null left side equals only a
    /// null right side, so null == non-null gives false.
    /// </summary>
    public static bool operator ==(WorkSessionVars? left, WorkSessionVars? right) =>
        ReferenceEquals(left, right) || (left?.Equals(right) ?? right is null);

    public static bool operator !=(WorkSessionVars? left, WorkSessionVars? right) =>
        !(left == right);
}

public class SessionStatsPeriod : List<ISessionStats>
{
    public SessionStatsPeriod() { }
    public SessionStatsPeriod(IEnumerable<ISessionStats> sessions) : base(sessions) { }

    /// <summary>
    /// Summing nullable decimals skips null costs. An empty period, or one with only null costs,
    /// totals 0 rather than null.
    /// </summary>
    public decimal? TotalCost => this.Sum(a => a.Cost);
}
public class WorkSession(
    int? sessionId,
    string? sessionTitle,
    DateTime workDate,
    string? divisionCode,
    string? divisionName,
    int locationId,
    string? locationName,
    int activityId,
    string? activityName,
    int? contractorId,
    string? contractorName,
    WorkSessionUnit[] unitStats,
    int workerCount,
    DateTimeOffset startTime,
    DateTimeOffset? finishTime,
    bool isOngoing,
    string? payCalculator,
    WorkSourceTable table,
    DateTimeOffset? declaredFinishTime = default,
    DateTimeOffset? declaredStartTime = default
) : ISessionStats
{
    public int? SessionId { get; private set; } = sessionId;
    public string? SessionTitle { get; set; } = sessionTitle;
    public DateTime WorkDate { get; private set; } = workDate;
    public string? DivisionCode { get; private set; } = divisionCode;
    public string? DivisionName { get; private set; } = divisionName;
    public int LocationId { get; private set; } = locationId;
    public string? LocationName { get; private set; } = locationName;
    public int ActivityId { get; private set; } = activityId;
    public string? ActivityName { get; private set; } = activityName;
    public int? ContractorId { get; private set; } = contractorId;
    public string? ContractorName { get; private set; } = contractorName;
    public WorkSessionUnit[] UnitStats { get; private set; } = unitStats;
    public ISessionStatsUnit[] GetUnits()
    {
        ISessionStatsUnit[] x = this.UnitStats;
        return x;
    }
    public int WorkerCount { get; private set; } = workerCount;
    public DateTimeOffset StartTime { get; private set; } = startTime;
    public DateTimeOffset? DeclaredStartTime { get; private set; } = declaredStartTime;
    public DateTimeOffset? DeclaredFinishTime { get; private set; } = declaredFinishTime;
    public DateTimeOffset? FinishTime { get; private set; } = finishTime;
    public bool IsOngoing { get; private set; } = isOngoing;
    public string? PayCalculator { get; private set; } = payCalculator;
    public WorkSourceTable Table { get; private set; } = table;

    [JsonIgnore]
    public decimal? Cost => this.UnitStats.Sum(a => a.Cost);

    [JsonIgnore]
    public bool Approved => this.UnitStats.All(a => a.Rate.HasValue);

    [JsonIgnore]
    public string? SessionDescription =>
        this.SessionTitle != null
            ? this.SessionTitle + " " + this.ActivityName
            : this.ActivityName ?? "";

    /// <summary>
    /// Snapshots the current fields into a new key. Because SessionTitle is settable, a key taken
    /// before a rename still matches this session only when SessionId is set.
    /// </summary>
    public WorkSessionVars GetVars() => new(
        SessionId,
        SessionTitle,
        WorkDate,
        DivisionCode,
        LocationId,
        ActivityId,
        Table
    );
    public double GetLunch()
    {
        return this.lunchHours;
    }
    public void SetLunch(double lunchHours)
    {
        this.lunchHours = lunchHours;
    }
    public void Apply(Yummy.Work.SessionTimeSetEvent msg)
    {
        DateTimeOffset x;
        if (msg.StartTime.HasValue)
        {
            // Keeps the event's clock time but stamps it with the offset of the current start, so
            // the session's offset never changes. The DateTimeOffset constructor throws if the
            // value's Kind conflicts with that offset, for example a UTC value with a nonzero
            // offset.
            x = new(msg.StartTime.Value, this.StartTime.Offset);
            this.StartTime = x;
            this.DeclaredStartTime = x;
        }
        if (msg.FinishTime.HasValue)
        {
            // Uses the same offset as the start time, so both times stay in one offset. The
            // declared fields record that these values came from an event.
            DateTimeOffset? d = new DateTimeOffset(msg.FinishTime.Value, this.StartTime.Offset);
            this.FinishTime = d;
            this.DeclaredFinishTime = d;
        }
        if (msg.LunchTime.HasValue)
        {
            // Each part of the event is applied only when present, so an event carrying just a
            // finish time leaves the start time and lunch hours untouched.
            this.lunchHours = msg.LunchTime.Value;
        }
    }
    /// <summary>
    /// Starts at zero because the constructor takes no lunch value; it changes only through
    /// SetLunch or an event carrying LunchTime.
    /// </summary>
    private double lunchHours = 0d;
}
