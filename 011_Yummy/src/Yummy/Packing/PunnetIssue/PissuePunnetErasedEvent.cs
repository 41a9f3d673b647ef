/*
 * Event built by ErasePissuePunnetCommand.Accept. It repeats the command's pack date and punnet
 * types and lists the packing punnet ids that were removed. Its properties are set only in the
 * constructor, and Envelop wraps the instance.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Of the types here, only this one also implements IStayLocal.
/// </summary>
public class PissuePunnetErasedEvent : IYummyEvent, IStayLocal
{
    public PissuePunnetErasedEvent(Guid id, DateTime packDate, int punnetTypeId, int? targetPunnetTypeId, Guid[] packingPunnetIds, int eventStream = 53)
    {
        Id = id;
        PackDate = packDate;
        PunnetTypeId = punnetTypeId;
        TargetPunnetTypeId = targetPunnetTypeId;
        // The array is stored as given, not copied, so later changes by the caller show through
        // the event.
        PackingPunnetIds = packingPunnetIds;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<PissuePunnetErasedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream { get; private set; }
    public Guid Id { get; private set; }
    public DateTime PackDate { get; private set; }
    public int PunnetTypeId { get; private set; }
    public int? TargetPunnetTypeId { get; private set; }
    public Guid[] PackingPunnetIds { get; private set; }
}
