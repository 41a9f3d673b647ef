/*
 * Reads and posts sales under "sale" through YummyWebApiClient. The reads return what GetAsync
 * deserialises, with no result wrapping. Only the post checks the reply, and it throws when that
 * reply reports failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Sales;

namespace Yummy.Client.Sales;

/// <summary>
/// The sales held centrally, from the "sale" endpoint.
/// </summary>
public class CentralSaleWebQuery(YummyWebApiClient api) : ICentralSaleRepository
{
    const string path = "sale";
    private readonly YummyWebApiClient webapi = api;

    public async Task<Sale> GetAsync(int id)
    {
        return await webapi.GetAsync<Sale>($"{path}/{id}");
    }

    public async Task<IEnumerable<Sale>> SearchAsync(string numberString)
    {
        // The number string is escaped because it is free text typed by the user.
        return await webapi.GetAsync<IEnumerable<Sale>>($"{path}/search/{Uri.EscapeDataString(numberString)}");
    }

    public async Task<IEnumerable<Sale>> GetHistoryAsync(int saleId)
    {
        // The history comes back as a list of Sale values for the one sale id.
        return await webapi.GetAsync<IEnumerable<Sale>>($"{path}/{saleId}/history");
    }

    public async Task<IEnumerable<Sale>> GetAllAsync()
    {
        // The whole list is read from "sale/", with a trailing slash and no filter.
        return await webapi.GetAsync<IEnumerable<Sale>>($"{path}/");
    }

    public async Task<IEnumerable<Sale>> GetIncoming()
    {
        return await webapi.GetAsync<IEnumerable<Sale>>($"{path}/incoming");
    }

    /// <summary>
    /// Throws when the API refuses the sale, so a caller never takes it as posted.
    /// </summary>
    public async Task PostToCentralCommandAsync(Sale sale)
    {
        // The failure message from the reply goes into the exception text.
        var result = await webapi.PostAsync($"{path}/central", sale);
        if (!result.Success)
        {
            throw new InvalidOperationException("Sale was not posted: " + result.Message);
        }
    }
}
