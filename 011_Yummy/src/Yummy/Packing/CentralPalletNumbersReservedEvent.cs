/*
 * Event recording that central pallet numbers were reserved for an organisation up to a range
 * limit. EventStream is fixed at 50, and Envelop wraps the event with the caller's details.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class CentralPalletNumbersReservedEvent(Guid id, string orgCode, int rangeLimit) : IYummyEvent
{
    private readonly Guid id = id;
    private readonly string orgCode = orgCode;
    private readonly int rangeLimit = rangeLimit;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CentralPalletNumbersReservedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream => 50;

    public Guid Id => id;

    public string OrgCode => orgCode;

    public int RangeLimit => rangeLimit;
}
