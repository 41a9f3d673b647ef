/*
 * Reads donga accommodation data from the web API: each method issues one GET under the donga path
 * and returns the deserialised result as is, with no caching or local state. Employee-keyed calls
 * put the id after occupancy/employee or rent/audit; donga-keyed calls put the id straight after
 * the path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Employees;

namespace Yummy.Client.Employees;

/// <summary>
/// Dongas (worker accommodation), their occupants, occupancy records and rent, from the "donga"
/// endpoint.
/// </summary>
public class DongasWebQuery(YummyWebApiClient api) : IDongasQuery
{
    /// <summary>
    /// Shared route prefix; GetDongasAsync adds only a trailing slash, giving donga/ for the full
    /// list.
    /// </summary>
    const string path = "donga";
    private readonly YummyWebApiClient webapi = api;

    public async Task<List<Donga>> GetDongasAsync()
    {
        return await webapi.GetAsync<List<Donga>>($"{path}/");
    }

    public async Task<DongaOccupancyRecord> GetDongaOccupancyRecordAsync(int employeeId)
    {
        return await webapi.GetAsync<DongaOccupancyRecord>($"{path}/occupancy/employee/{employeeId}");
    }

    public async Task<List<DongaOccupancyRecord>> GetPreviousOccupancyRecordsAsync(int employeeId)
    {
        // The current-occupancy route with /previous appended.
        return await webapi.GetAsync<List<DongaOccupancyRecord>>($"{path}/occupancy/employee/{employeeId}/previous");
    }

    public async Task<List<EmployeeSummary>> GetDongaOccupants(int dongaId)
    {
        return await webapi.GetAsync<List<EmployeeSummary>>($"{path}/{dongaId}/occupants");
    }

    public async Task<List<DongaOccupancyRecord>> GetDongaOccupancyRecordsAsync(int dongaId)
    {
        return await webapi.GetAsync<List<DongaOccupancyRecord>>($"{path}/{dongaId}/occupancy");
    }

    public async Task<List<DongaOccupancyRecord>> GetDongasOccupancyOverviewAsync()
    {
        return await webapi.GetAsync<List<DongaOccupancyRecord>>($"{path}/occupancy/overview");
    }

    public async Task<List<RentInfoRecord>> GetCurrentRentInfoAsync()
    {
        return await webapi.GetAsync<List<RentInfoRecord>>($"{path}/rent/current");
    }

    public async Task<List<WeeklyRentReport>> GetWeeklyRentAudit(int employeeId)
    {
        return await webapi.GetAsync<List<WeeklyRentReport>>($"{path}/rent/audit/{employeeId}");
    }
}
