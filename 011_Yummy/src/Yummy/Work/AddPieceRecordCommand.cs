/*
 * Records one piece quantity for an employee, activity and location, optionally at a block, row
 * and cell, and converts into an event or envelope.
 */
using Yummy.Types;

namespace Yummy.Work;

public record AddPieceRecordCommand(
    Guid Id, Guid RecordGuid, Guid SessionGuid, DateTimeOffset RecordedAt,
    int EmployeeId, int ActivityId, int LocationId, string StationName,
    string UnitName, string UnitMeasure, decimal Quantity,
    int? BlockId, int? RowId, int? CellId
    ) : IYummyCommand
{
    /// <summary>
    /// The event gets a fresh Guid, not this command's Id.
    /// </summary>
    public PieceRecordAddedEvent Accept() => new(Guid.NewGuid(), RecordGuid, SessionGuid, RecordedAt, EmployeeId, ActivityId, LocationId, StationName, UnitName, UnitMeasure, Quantity, BlockId, RowId, CellId);

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<AddPieceRecordCommand>.Create(this, orgCode, username, stationName);
    }
}
