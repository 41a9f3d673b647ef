/*
 * Event with read-only fields that records a lunch time for a work date against a set of
 * consolidated timesheet ids, on stream 30, and wraps itself for sending through Envelop.
 */
namespace Yummy.Picking;

using Yummy.Types;

public class PickerLunchSetEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly DateTime workDate;
    private readonly float lunchTime;
    private readonly int[] timesheetConsolidatedIds;

    public PickerLunchSetEvent(Guid id, DateTime workDate, float lunchTime, int[] timesheetConsolidatedIds)
    {
        this.id = id;
        this.workDate = workDate;
        this.lunchTime = lunchTime;
        this.timesheetConsolidatedIds = timesheetConsolidatedIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PickerLunchSetEvent>.Create(this, orgCode, username, stationName);

    public int EventStream { get; } = 30;

    public Guid Id => id;

    public DateTime WorkDate => workDate;

    public float LunchTime => lunchTime;

    /// <summary>
    /// The array is kept and returned by reference, so later changes to the caller's array show
    /// through here.
    /// </summary>
    public int[] TimesheetConsolidatedIds => timesheetConsolidatedIds;
}
