using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Client.Sales;

/// <summary>
/// Answers sale lookups from a memory store, filled from the central sales, named from the
/// customers, on first use and again on each RefreshAsync.
/// </summary>
public class SaleLocalQuery(ICentralSaleRepository centralSales, MemorySaleStore memstore, Yummy.List.ICustomerQuery customers) : ISaleQuery
{
    private bool loaded;

    /// <summary>
    /// Reloads every sale from central.
    /// </summary>
    public async Task RefreshAsync()
    {
        memstore.LoadCustomers(await customers.GetAllAsync());
        memstore.ReplaceAll(await centralSales.GetAllAsync());
        loaded = true;
    }

    public async Task<IEnumerable<Sale>> GetSeasonAsync(YummySeason season)
    {
        await initMemstore();
        return memstore.GetSeason(season);
    }

    public async Task<IEnumerable<Sale>> SearchAsync(string searchString)
    {
        await initMemstore();
        return memstore.Search(searchString);
    }

    /// <summary>
    /// The sales billed to the customer or delivered to it.
    /// </summary>
    public async Task<int> GetCustomerSaleCountAsync(int customerId)
    {
        await initMemstore();
        return memstore.GetAll().Count(s => s.CustomerId == customerId || s.DeliverToCustomer == customerId);
    }

    /// <summary>
    /// The sale's number, once central has given the opened sale one.
    /// </summary>
    public async Task<ResultMessage<int>> GetSaleIdAsync(Guid saleGuid)
    {
        await initMemstore();
        if (memstore.Get(saleGuid) == null)
            await RefreshAsync();
        var sale = memstore.Get(saleGuid);
        if (sale == null)
            return ResultMessage<int>.Fail($"No sale {saleGuid} yet");
        return ResultMessage<int>.Succeed(sale.GrowerSaleId);
    }

    private async Task initMemstore()
    {
        if (loaded) return;
        await RefreshAsync();
    }
}
