using ProtoBuf;

namespace Yummy.Work;

/// <summary>
/// One time row of a worker in a session: clock-on and clock-off, lunch in hours, and whether the
/// time is paid by the piece. Corrections from snap and lunch events change it in place.
/// </summary>
[ProtoContract]
public class WorkerTime
{
    public WorkerTime(int? timesheetConsolidatedId, DateTime startedAt, DateTime finishedAt, decimal lunchTime,
        bool clockedOn, bool clockedOff, bool isPiecework)
    {
        TimesheetConsolidatedId = timesheetConsolidatedId;
        StartedAt = startedAt;
        FinishedAt = finishedAt;
        LunchTime = lunchTime;
        ClockedOn = clockedOn;
        ClockedOff = clockedOff;
        IsPiecework = isPiecework;
    }

    /// <summary>
    /// For protobuf-net, which sets the members after construction.
    /// </summary>
    private WorkerTime()
    {
    }

    [ProtoMember(1)] public int? TimesheetConsolidatedId { get; private set; }
    [ProtoMember(2)] public DateTime StartedAt { get; private set; }
    [ProtoMember(3)] public DateTime FinishedAt { get; private set; }
    [ProtoMember(4)] public decimal LunchTime { get; private set; }
    [ProtoMember(5)] public bool ClockedOn { get; private set; }
    [ProtoMember(6)] public bool ClockedOff { get; private set; }
    [ProtoMember(7)] public bool IsPiecework { get; private set; }
    [ProtoMember(8)] public string? DivisionCode { get; private set; }

    public void SetClockOn(DateTime startTime)
    {
        StartedAt = startTime;
        ClockedOn = true;
    }

    public void SetClockOff(DateTime finishTime)
    {
        FinishedAt = finishTime;
        ClockedOff = true;
    }

    public void SetLunch(decimal lunchTime) => LunchTime = lunchTime;

    /// <summary>
    /// The hours between start and finish less lunch, never below zero.
    /// </summary>
    public decimal GetHoursWorked() => Math.Max(0m, (decimal)(FinishedAt - StartedAt).TotalHours - LunchTime);

    public void SetPieceworkFlag(bool isPiecework) => IsPiecework = isPiecework;
}
