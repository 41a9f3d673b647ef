/*
 * Pairs a command that asks to match midnight clock-offs for one work date within a maximum hours
 * limit with the event that records the result. The command's Accept takes timesheet record ids
 * supplied by its caller and copies its own id, date and limit into the event, so both carry the
 * same values. Both types keep their state in read-only fields behind getters and report event
 * stream 30.
 */
using System;
using Yummy.Types;

namespace Yummy.Work.Timesheet;

public class MatchMidnightClockOffsCommand : IYummyCommand
{
    public int EventStream => 30;
    private readonly Guid id;
    private readonly DateTime workDate;
    private readonly decimal maximumWorkHours;

    public MatchMidnightClockOffsCommand(Guid id, DateTime workDate, decimal maximumWorkHours)
    {
        this.id = id;
        this.workDate = workDate;
        this.maximumWorkHours = maximumWorkHours;
    }

    public Guid Id => id;
    public DateTime WorkDate => workDate;
    public decimal MaximumWorkHours => maximumWorkHours;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<MatchMidnightClockOffsCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// The array is stored by reference, not copied, so later changes to its elements show through
    /// the event.
    /// </summary>
    public MidnightClockOffsMatchedEvent Accept(int[] timesheetRecordIds)
    {
        return new MidnightClockOffsMatchedEvent(id, workDate, maximumWorkHours, timesheetRecordIds);
    }
}

public class MidnightClockOffsMatchedEvent : IYummyEvent
{
    public int EventStream => 30;
    private readonly Guid id;
    private readonly DateTime workDate;
    private readonly decimal maximumWorkHours;
    private readonly int[] timesheetRecordIds;

    public MidnightClockOffsMatchedEvent(Guid id, DateTime workDate, decimal maximumWorkHours, int[] timesheetRecordIds)
    {
        this.id = id;
        this.workDate = workDate;
        this.maximumWorkHours = maximumWorkHours;
        this.timesheetRecordIds = timesheetRecordIds;
    }

    public Guid Id => id;
    public DateTime WorkDate => workDate;
    public decimal MaximumWorkHours => maximumWorkHours;
    /// <summary>
    /// Returns the same array instance passed to the constructor.
    /// </summary>
    public int[] TimesheetRecordIds => timesheetRecordIds;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<MidnightClockOffsMatchedEvent>.Create(this, orgCode, username, stationName);
    }
}
