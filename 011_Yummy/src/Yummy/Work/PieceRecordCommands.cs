/*
 * Defines a piece-record update command, the event it turns into, and a batch update operation.
 * Each can wrap itself in an envelope carrying an organisation code, username and station name.
 * Calling Accept on the command produces the matching event.
 */
using System;
using Yummy.Types;

namespace Yummy.Work
{
    public record PieceRecordUpdatedEvent(Guid Id, Guid RecordGuid, Guid SessionGuid, Int32 EmployeeId, Decimal Quantity, Int32 EventStream = 30) : IYummyEvent
    {
        public IEnvelope Envelop(String orgCode, String username, String stationName)
            => Envelope<PieceRecordUpdatedEvent>.Create(this, orgCode, username, stationName);
    }

    public record UpdatePieceRecordCommand(Guid Id, Guid RecordGuid, Guid SessionGuid, Int32 EmployeeId, Decimal Quantity) : IYummyCommand
    {
        /// <summary>
        /// Each call creates a new event Id and does not copy the command's own Id. The record,
        /// session, employee and quantity values pass through unchanged, and EventStream keeps its
        /// default.
        /// </summary>
        public PieceRecordUpdatedEvent Accept() 
            => new(Guid.NewGuid(), RecordGuid, SessionGuid, EmployeeId, Quantity);

        public IEnvelope Envelop(String orgCode, String username, String stationName) 
            => Envelope<UpdatePieceRecordCommand>.Create(this, orgCode, username, stationName);
    }

    public class UpdatePieceworkBatchOperation(Guid id, PieceworkLocalBatch note) : IYummyOperation
    {
        public Guid Id => id;
        public PieceworkLocalBatch Note => note;

        public IEnvelope Envelop(String orgCode, String username, String stationName)
            => Envelope<UpdatePieceworkBatchOperation>.Create(this, orgCode, username, stationName, note.BatchId);

    }
}
