/*
 * Carries a new contractor and an id through the command pipeline. Accept turns it into a
 * ContractorAddedEvent with the same id and contractor, plus the id assigned to the new record.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class AddContractorCommand : IYummyCommand
{
    public AddContractorCommand(Guid id, Contractor contractor)
    {
        this.id = id;
        this.contractor = contractor;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<AddContractorCommand>.Create(this, orgCode, username, stationName);

    public ContractorAddedEvent Accept(int newContractorId) => new ContractorAddedEvent(id, contractor, newContractorId);

    public Guid Id => id;
    public Contractor Contractor => contractor;

    /// <summary>
    /// The same stream value as every other contractor command and event here.
    /// </summary>
    public int EventStream => 20;

    private readonly Guid id;
    private readonly Contractor contractor;
}
