/*
 * Event that carries a newly created BatchNumber. Envelop wraps the event with organisation, user
 * and station details, and passes the batch's BatchNumberGuid to Envelope.Create.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class BatchNumberCreatedEvent : IYummyEvent
{
    public int EventStream { get; private set; }
    public Guid Id { get; private set; }
    public BatchNumber Batch { get; private set; }

    public BatchNumberCreatedEvent(Guid id, BatchNumber batch, int eventStream = 50)
    {
        Id = id;
        Batch = batch;
        EventStream = 50;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<BatchNumberCreatedEvent>.Create(this, orgCode, username, stationName, Batch.BatchNumberGuid);
    }
}
