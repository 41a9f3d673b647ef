/*
 * Reads punnet types and their rates, base rates and packaging costs from the web API under
 * "punnettype". The rate queries return the result wrapper so that failures reach the caller.
 * Package types come from local defaults, not from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Packing;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

public class PunnetTypeWebQuery(YummyWebApiClient api) : Yummy.Sync.IBasicSyncQuery<Yummy.List.PunnetType>, Yummy.List.IPunnetTypeQuery
{
    const string path = "punnettype";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<Yummy.List.PunnetType>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<Yummy.List.PunnetType>>($"{path}/");
    }

    public async Task<Yummy.List.PunnetType> GetAsync(int key)
    {
        var all = await GetAllAsync();
        // Downloads the full list on each call; First throws InvalidOperationException when no
        // type has this id.
        return all.First(a => a.PunnetTypeId == key);
    }

    public Task<ResultMessage<IEnumerable<PunnetPayRate>>> GetRatesAsync()
    {
        // The rates, base rates and costs calls return the server's ResultMessage so that failures
        // reach the caller instead of being thrown.
        return webapi.GetExpectResultMessageAsync<IEnumerable<PunnetPayRate>>($"{path}/rates");
    }

    public Task<ResultMessage<IEnumerable<PunnetTypeBaseRate>>> GetBaseRatesAsync()
    {
        return webapi.GetExpectResultMessageAsync<IEnumerable<PunnetTypeBaseRate>>($"{path}/baserates");
    }

    public Task<ResultMessage<IEnumerable<PackagingCost>>> GetPackagingCostsAsync()
    {
        return webapi.GetExpectResultMessageAsync<IEnumerable<PackagingCost>>($"{path}/costs");
    }

    public Task<ResultMessage<IEnumerable<PackageType>>> GetPackageTypesAsync()
    {
        // Never calls the server; it returns the built-in defaults as an already completed
        // success.
        return Task.FromResult(ResultMessage<IEnumerable<PackageType>>.Succeed(PackageType.GetDefaultPackageTypes()));
    }

    public async Task<ResultMessage<IEnumerable<Yummy.List.PunnetType>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<Yummy.List.PunnetType>>(path, SerializationMethod.Newtonsoft);
    }
}
