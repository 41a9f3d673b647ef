/*
 * Event holding a division's updated fields, marked IStayLocal, which wraps itself in an envelope
 * with org, user and station.
 */
using System.Text.Json.Serialization;
using Yummy.Types;

namespace Yummy.List
{
    /// <summary>
    /// EventStream is 5 unless a caller gives another value.
    /// </summary>
    public record DivisionUpdatedEvent(
        Guid Id, 
        string DivisionCode, 
        string Name, 
        bool IsDefault, 
        bool Archived, 
        string CostCentreCode,
        int EventStream = 5
    ) : IYummyEvent, IStayLocal
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName) =>
            Envelope<DivisionUpdatedEvent>.Create(this, orgCode, username, stationName);
    }
}
