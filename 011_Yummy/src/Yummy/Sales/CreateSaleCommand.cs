using Yummy.Types;

namespace Yummy.Sales;

/// <summary>
/// Create (open) a sale with its header; SaleGuid is the new sale's guid, by which its id is then
/// fetched.
/// </summary>
public record CreateSaleCommand(Guid SaleGuid, SalePrimeInfo Info) : IYummyCommand
{
    public Guid Id { get; } = Guid.NewGuid();

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<CreateSaleCommand>.Create(this, orgCode, username, stationName, SaleGuid);
}
