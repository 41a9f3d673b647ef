/*
 * Carries a changed contractor and an id. Accept produces a ContractorUpdatedEvent with the same
 * id and the same contractor reference.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class UpdateContractorCommand : IYummyCommand
{
    public UpdateContractorCommand(Guid id, Contractor contractor)
    {
        this.id = id;
        this.contractor = contractor;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<UpdateContractorCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// Each call builds a new event, and every such event shares this command's contractor object.
    /// </summary>
    public ContractorUpdatedEvent Accept()
            => new ContractorUpdatedEvent(id, contractor);

    public Guid Id => id;
    public Contractor Contractor => contractor;

    public int EventStream => 20;

    private readonly Guid id;
    private readonly Contractor contractor;

}
