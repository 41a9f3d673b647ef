/*
 * Event recording that central pallet numbers were claimed for a client app, with the
 * organisation, user, station and a limit. EventStream is fixed at 50. Envelop's parameters hide
 * the fields of the same name, so the envelope uses the values passed in, not the stored ones.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class CentralPalletNumbersForClientAppClaimedEvent(Guid id, string orgCode, string username, string stationName, int limit) : IYummyEvent
{
    private readonly Guid id = id;
    private readonly string orgCode = orgCode;
    private readonly string stationName = stationName;
    private readonly string username = username;
    private readonly int limit = limit;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CentralPalletNumbersForClientAppClaimedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream => 50;

    public Guid Id => id;

    public string OrgCode => orgCode;

    public string StationName => stationName;

    public string Username => username;

    public int Limit => limit;
}
