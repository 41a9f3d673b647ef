/*
 * Event saying that an employee's packing punnets for the week beginning WeekStart were deleted,
 * and listing their ids. Its values are fixed in the constructor, and Envelop wraps the instance
 * for sending.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public class PunnetPackerDeletedEvent : IYummyEvent
{
    public PunnetPackerDeletedEvent(Guid id, DateTime weekStart, int employeeId, Guid[] packingPunnetIds, int eventStream = 53)
    {
        Id = id;
        WeekStart = weekStart;
        EmployeeId = employeeId;
        // The caller's array is kept by reference, so later changes by the caller show through the
        // event.
        PackingPunnetIds = packingPunnetIds;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<PunnetPackerDeletedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream { get; private set; }
    public Guid Id { get; private set; }
    public DateTime WeekStart { get; private set; }
    public int EmployeeId { get; private set; }
    public Guid[] PackingPunnetIds { get; private set; }
}
