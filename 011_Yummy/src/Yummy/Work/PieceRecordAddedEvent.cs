/*
 * Records that a piece quantity was added, mirroring the add-piece command's fields plus an
 * EventStream number that defaults to 5, and wraps itself in an envelope.
 */
using Yummy.Types;

namespace Yummy.Work;

public record PieceRecordAddedEvent(
    Guid Id, Guid RecordGuid, Guid SessionGuid, DateTimeOffset RecordedAt,
    int EmployeeId, int ActivityId, int LocationId, string StationName,
    string UnitName, string UnitMeasure, decimal Quantity,
    int? BlockId, int? RowId, int? CellId, int EventStream = 5
    ) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<PieceRecordAddedEvent>.Create(this, orgCode, username, stationName);
    }
}
