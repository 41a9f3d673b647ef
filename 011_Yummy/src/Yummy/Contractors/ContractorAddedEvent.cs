/*
 * Records that a contractor was added. It keeps the command's id and contractor, and adds the id
 * assigned to the new record. Envelop wraps it with the org code, username and station name.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class ContractorAddedEvent : IYummyEvent
{
    public ContractorAddedEvent(Guid id, Contractor contractor, int newContractorId)
    {
        this.id = id;
        // The contractor is stored by reference, so later changes to that same object show through
        // this event.
        this.contractor = contractor;
        this.newContractorId = newContractorId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<ContractorAddedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;
    public Contractor Contractor => contractor;
    public int NewContractorId => newContractorId;
    public int EventStream => 20;

    private readonly Guid id;
    private readonly Contractor contractor;
    private readonly int newContractorId;
}
