/*
 * Command carrying a new Organisation under a Guid id; it wraps itself for transport through
 * Envelope<T>.Create with organisation code, user name and station name.
 */
using Yummy.Central;
using Yummy.Types;

namespace Yummy.QuabeTo;

public class NewFarmCommand : IYummyCommand
{
    public NewFarmCommand(Guid id, Organisation org)
    {
        Id = id;
        Org = org;
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<NewFarmCommand>.Create(this, orgCode, username, stationName);
    }

    public Guid Id { get; private set; }
    public Organisation Org { get; private set; }
}
