/*
 * Wraps the server's contractor endpoints. Each method builds a path under "contractor" and hands
 * it to the shared YummyWebApiClient. The plain reads return whatever GetAsync deserializes. The
 * payday super status read turns a thrown exception into a failed Result. The two payday super
 * posts read the response's message text: on success it is deserialized into a Result with
 * Utils.JsonSettings, and on failure the text becomes the failure reason. The client is the only
 * state kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talredex;
using Talredex.Super;
using Yummy.Contractors;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Contractors;

/// <summary>
/// Contractors (the farm's employing entities) from the "contractor" endpoint, and each
/// contractor's payday super setup under "contractor/{id}/payday-super".
/// </summary>
public class ContractorWebQuery(YummyWebApiClient api) : IContractorQuery, IContractorPaydaySuperStatusQuery, IContractorPaydaySuperVerificationClient, IContractorPaydaySuperSetupClient
{
    /// <summary>
    /// Prefix of every request path, so GetAsync(31) asks for "contractor/31".
    /// </summary>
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
        // The yyyy-MM-dd format drops the time of day, so the server gets the year's first and
        // last calendar days.
        return await webapi.GetAsync<IEnumerable<Contractor>>($"{path}/paid/{finYearEnd.StartDate:yyyy-MM-dd}/{finYearEnd.EndDate:yyyy-MM-dd}");
    }

    /// <summary>
    /// Same "paid" route as the year overload; only the span of days sent differs, so the server
    /// cannot tell the two calls apart.
    /// </summary>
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

    public async Task<Result<ContractorSuperProviderStatusView>> GetPaydaySuperStatusAsync(int contractorId, CancellationToken cancellationToken = default)
    {
        try
        {
            // The server's Result itself is the response body, so a failure reported by the server
            // comes back as that Result, not as an exception.
            return await webapi.GetAsync<Result<ContractorSuperProviderStatusView>>($"{path}/{contractorId}/payday-super/status");
        }
        catch (Exception exception)
        {
            // Any exception from the request or from deserializing becomes a failed Result with
            // the exception's message, so callers never see a throw here.
            return Result.Fail<ContractorSuperProviderStatusView>(exception.Message);
        }
    }

    /// <summary>
    /// The server checks the setup it holds with the provider and records the check.
    /// </summary>
    public async Task<Result<OzediClientVerificationView>> VerifyExistingPaydaySuperClientAsync(int contractorId, CancellationToken cancellationToken = default)
    {
        // Posts with no body. On success the response text in posted.Message is the server's
        // serialized Result.
        var posted = await webapi.PostAsync<object>($"{path}/{contractorId}/payday-super/verify", null, cancellationToken);
        // A successful post is decoded with the same JSON settings as the rest of the client. On a
        // failed post its message is wrapped as the failure reason without any decoding.
        return posted.Success
            ? JsonConvert.DeserializeObject<Result<OzediClientVerificationView>>(posted.Message, Utils.JsonSettings)
            : Result.Fail<OzediClientVerificationView>(posted.Message);
    }

    public async Task<Result> ConfigurePaydaySuperSetupAsync(int contractorId, ConfigureContractorPaydaySuperSetupRequest request, CancellationToken cancellationToken = default)
    {
        // The setup request is sent as the post body, and the reply is handled like the verify
        // reply.
        var posted = await webapi.PostAsync($"{path}/{contractorId}/payday-super/setup", request, cancellationToken);
        return posted.Success
            ? JsonConvert.DeserializeObject<Result>(posted.Message, Utils.JsonSettings)
            : Result.Fail(posted.Message);
    }
}
