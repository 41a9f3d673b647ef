/*
 * Command naming a pack date, a punnet type and an optional target punnet type. Accept turns it
 * into a PissuePunnetErasedEvent that repeats those fields and adds the ids that were removed,
 * while Envelop wraps the command itself with org, user and station details.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public class ErasePissuePunnetCommand : IYummyCommand
{
    public ErasePissuePunnetCommand(Guid id, DateTime packDate, int punnetTypeId, int? targetPunnetTypeId, int eventStream = 53)
    {
        Id = id;
        PackDate = packDate;
        PunnetTypeId = punnetTypeId;
        TargetPunnetTypeId = targetPunnetTypeId;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ErasePissuePunnetCommand>.Create(this, orgCode, username, stationName);
    }

    public int EventStream { get; private set; }
    public Guid Id { get; private set; }
    public DateTime PackDate { get; private set; }
    public int PunnetTypeId { get; private set; }
    public int? TargetPunnetTypeId { get; private set; }

    /// <summary>
    /// ToArray copies removedIds, so a lazy sequence is enumerated only once here and later changes
    /// to the source do not reach the event.
    /// </summary>
    public PissuePunnetErasedEvent Accept(IEnumerable<Guid> removedIds) =>
        new PissuePunnetErasedEvent(Id, PackDate, PunnetTypeId, TargetPunnetTypeId, removedIds.ToArray(), EventStream);
}
