/*
 * Command asking for central pallet numbers for a client app, with the organisation, user, station
 * and a limit. Accept turns it into a CentralPalletNumbersForClientAppClaimedEvent that carries
 * the same values. Envelop wraps the command itself.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class ClaimCentralPalletNumbersForClientAppCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly string orgCode;
    private readonly string stationName;
    private readonly string username;
    private readonly int limit;

    public ClaimCentralPalletNumbersForClientAppCommand(Guid id, string orgCode, string username, string stationName, int limit)
    {
        this.id = id;
        this.orgCode = orgCode;
        this.username = username;
        this.stationName = stationName;
        this.limit = limit;
    }

    /// <summary>
    /// Each call makes a new event Guid, so accepting twice yields two events with different ids.
    /// </summary>
    public CentralPalletNumbersForClientAppClaimedEvent Accept()
    {
        return new CentralPalletNumbersForClientAppClaimedEvent(Guid.NewGuid(), orgCode, username, stationName, limit);
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ClaimCentralPalletNumbersForClientAppCommand>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;
    public string OrgCode => orgCode;
    public string Username => username;
    public string StationName => stationName;
    public int Limit => limit;
}
