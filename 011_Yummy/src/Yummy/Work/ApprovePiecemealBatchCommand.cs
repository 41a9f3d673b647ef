/*
 * Asks for a piecework batch to be approved, wrapping itself in an envelope or yielding an
 * approved event.
 */
using System;
using Yummy.Types;

namespace Yummy.Work;

public class ApprovePiecemealBatchCommand : IYummyCommand
{
    public Guid Id { get; private set; }
    public PieceworkBatch Batch { get; private set; }

    public ApprovePiecemealBatchCommand(Guid id, PieceworkBatch batch)
    {
        Id = id;
        Batch = batch;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ApprovePiecemealBatchCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// The event keeps only the batch id, not the whole batch.
    /// </summary>
    public PiecemealBatchApprovedEvent Accept() => new(Id, Batch.BatchId);

}
