/*
 * Wraps a piecework batch for adding, producing an envelope keyed by the batch or an added event.
 */
using System;
using Yummy.Types;

namespace Yummy.Work;

public class AddPiecemealBatchCommand : IYummyCommand
{
    public Guid Id { get; private set; }
    public PieceworkBatch Batch { get; private set; }

    public AddPiecemealBatchCommand(Guid id, PieceworkBatch batch)
    {
        Id = id;
        Batch = batch;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Unlike the approve command, this passes the batch id to the envelope.
        return Envelope<AddPiecemealBatchCommand>.Create(this, orgCode, username, stationName, Batch.BatchId);
    }

    public PiecemealBatchAddedEvent Accept() => new(Id, Batch, 30);

}
