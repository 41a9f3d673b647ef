using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Client.Sales;

/// <summary>
/// A season's punnet sales by day, from the "sales/reporting" endpoint.
/// </summary>
public class SalesReportingWebQuery(YummyWebApiClient api) : ISalesReportingQuery
{
    const string path = "sales/reporting";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<PunnetSaleDay>> GetPunnetSalesAsync(YummySeason season)
    {
        return await webapi.GetAsync<IEnumerable<PunnetSaleDay>>($"{path}/punnets/{season.StartDate:yyyy-MM-dd}/{season.EndDate:yyyy-MM-dd}");
    }
}
