using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Contractors;
using Yummy.Types;

namespace Yummy.Client.Contractors;

/// <summary>
/// Contractors (the farm's employing entities) from the "contractor" endpoint.
/// </summary>
public class ContractorWebQuery(YummyWebApiClient api) : IContractorQuery
{
    const string path = "contractor";
    private readonly YummyWebApiClient webapi = api;

    public async Task<Contractor?> GetAsync(int id)
    {
        return await webapi.GetAsync<Contractor>($"{path}/{id}");
    }

    public async Task<IEnumerable<Contractor>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<Contractor>>($"{path}/");
    }

    /// <summary>
    /// Contractors that paid anyone in the financial year ending at finYearEnd.
    /// </summary>
    public async Task<IEnumerable<Contractor>> GetPaidAsync(YummyYear finYearEnd)
    {
        return await webapi.GetAsync<IEnumerable<Contractor>>($"{path}/paid/{finYearEnd.StartDate:yyyy-MM-dd}/{finYearEnd.EndDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<Contractor>> GetPaidAsync(YummyWeek week)
    {
        return await webapi.GetAsync<IEnumerable<Contractor>>($"{path}/paid/{week.StartDate:yyyy-MM-dd}/{week.EndDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<Contractor>> GetWorkingAsync(YummyWeek week)
    {
        return await webapi.GetAsync<IEnumerable<Contractor>>($"{path}/working/{week.StartDate:yyyy-MM-dd}/{week.EndDate:yyyy-MM-dd}");
    }

    public async Task<Contractor?> GetPrimaryCompanyAsync()
    {
        return await webapi.GetAsync<Contractor>($"{path}/primary");
    }
}
