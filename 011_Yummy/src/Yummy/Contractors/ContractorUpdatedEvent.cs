/*
 * Records an update of a contractor under the command's id. The contractor is held by reference
 * and wrapped for sending by Envelop.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class ContractorUpdatedEvent : IYummyEvent
{
    public ContractorUpdatedEvent(Guid id, Contractor contractor)
    {
        this.id = id;
        this.contractor = contractor;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<ContractorUpdatedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public Contractor Contractor => contractor;

    /// <summary>
    /// The same stream value as the other contractor commands and events.
    /// </summary>
    public int EventStream => 20;

    private readonly Guid id;
    private readonly Contractor contractor;
    
}
