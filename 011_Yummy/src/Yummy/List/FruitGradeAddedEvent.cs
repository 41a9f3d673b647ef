/*
 * Event recording an added fruit grade, marked IStayLocal, with EventStream defaulting to 103;
 * Envelop wraps it with org, user and station.
 */
using System.Text.Json.Serialization;
using Yummy.Types;

namespace Yummy.List;

public record FruitGradeAddedEvent(
    Guid Id, 
    string GradeId, 
    string Description, 
    int EventStream = 103) : IYummyEvent, IStayLocal
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<FruitGradeAddedEvent>.Create(this, orgCode, username, stationName);
}
