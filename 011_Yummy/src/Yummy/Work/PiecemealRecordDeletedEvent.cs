/*
 * Event produced when a piecemeal record deletion command is accepted. It carries the command's
 * id, the owning batch id and the deleted record itself.
 */
using Yummy.Types;

namespace Yummy.Work;

public class PiecemealRecordDeletedEvent : IYummyEvent
{
    private readonly Guid id;

    private readonly Guid batchId;

    private readonly CustomPieceworkRecord record;

    public PiecemealRecordDeletedEvent(Guid id, Guid batchId, CustomPieceworkRecord record) {
        this.id = id;
        this.batchId = batchId;
        this.record = record;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PiecemealRecordDeletedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public Guid BatchId => batchId;

    /// <summary>
    /// The whole record is kept, not just an id, so the event holds the deleted data.
    /// </summary>
    public CustomPieceworkRecord Record => record;

    public int EventStream => 30;
}
