using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// A sale query with no sales, for screens shown without a farm (design time).
/// </summary>
public class SaleNullQuery : ISaleQuery
{
    public Task<IEnumerable<Sale>> GetSeasonAsync(YummySeason season) => Task.FromResult(Enumerable.Empty<Sale>());

    public Task<IEnumerable<Sale>> SearchAsync(string searchString) => Task.FromResult(Enumerable.Empty<Sale>());

    public Task<int> GetCustomerSaleCountAsync(int customerId) => Task.FromResult(0);

    public Task<ResultMessage<int>> GetSaleIdAsync(Guid saleGuid) => Task.FromResult(ResultMessage<int>.Fail("no sales here"));
}

/// <summary>
/// Sample pallets for screens shown without a farm (design time).
/// </summary>
public class PalletNullQuery
{
    /// <summary>
    /// Three pallets packed this morning, the last not yet numbered by central.
    /// </summary>
    public IEnumerable<Pallet> createTestPallets()
    {
        var punnet = Guid.NewGuid();
        return Enumerable.Range(1, 3).Select(i => new Pallet(i < 3 ? 20000 + i : null, null, Guid.NewGuid(),
            new DateTimeOffset(DateTime.Today.AddHours(6 + i)), "DEV-PACK", "Sam", null, null, "yummyfarm", DateTime.Today,
            null, null, null, null, [new PalletTray(i, Guid.NewGuid(), 1, punnet, "L", "Firsts", 40 * i, null, 12m)])).ToArray();
    }
}
