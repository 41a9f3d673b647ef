/*
 * Command holding an occupancy id and the date a key was returned.
 */
namespace Yummy.Employees;

using System;
using Yummy.Types;

public class ReturnKeyAndUnassignFromDongaCommand(Guid id, int occupancyId, DateTime keyReturnedOn) : IYummyCommand
{
    /// <summary>
    /// Envelop passes a new Guid on each call instead of Id, so two calls on the same command give
    /// different last arguments.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ReturnKeyAndUnassignFromDongaCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());

    public Guid Id { get; private set; } = id;
    public int OccupancyId { get; private set; } = occupancyId;
    public DateTime KeyReturnedOn { get; private set; } = keyReturnedOn;
}
