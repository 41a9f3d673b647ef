/*
 * Operation requesting deletion of one piecework record, identified by an integer record id rather
 * than a Guid. Its only behavior is wrapping itself in an envelope.
 */
using Yummy.Types;

namespace Yummy.Work;

public class DeletePieceworkRecordOperation : IYummyOperation
{
    private Guid id;

    private int recordId;

    public Guid Id => id;

    public int RecordId => recordId;

    public DeletePieceworkRecordOperation(Guid id, int recordId) {
        this.id = id;
        this.recordId = recordId;

    }

    /// <summary>
    /// No aggregate id is passed here, unlike the batch deletion operation.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeletePieceworkRecordOperation>.Create(this, orgCode, username, stationName);
}
