using Yummy.Types;

namespace ZensaRix.Shed;

/// <summary>
/// User has opened a sale for udates, as a way of claiming it
/// When another edit sends ths message, the original pilot unclaims sale
/// </summary>
/// <param name="saleGuid"></param>
public class SaleBeingWorkedOnMessage(Guid? saleGuid) : IMessage
{
    /// <summary>
    /// Null is allowed and passed through unchanged.
    /// </summary>
    public Guid? SaleGuid { get; private set; } = saleGuid;

    /// <summary>
    /// A fresh id per instance, so two messages for the same sale stay distinct.
    /// </summary>
    public Guid Id { get; private set; } = Guid.NewGuid();

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<SaleBeingWorkedOnMessage>.Create(this, orgCode, username, stationName);
    }
}
