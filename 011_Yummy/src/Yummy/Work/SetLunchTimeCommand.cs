namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// Sets LunchTime hours of lunch on the time rows named by RecordIds.
/// </summary>
public record SetLunchTimeCommand(Guid Id, float LunchTime, int[] RecordIds) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<SetLunchTimeCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// The event carries this command's id, lunch and rows unchanged.
    /// </summary>
    public LunchSetEvent Accept()
    {
        return new LunchSetEvent(Id, LunchTime, RecordIds);
    }
}
