/*
 * Fetches cage data and cage scans from the web API for ICageQuery callers. CageWebQuery sends GET
 * requests under the "cage" route with camel-case JSON. It turns any exception into a logged,
 * failed ResultMessage, so callers get a result object instead of an exception. CageLocalQuery
 * wraps a CageWebQuery and forwards both queries to it unchanged. Its cage-scanned and
 * cage-weighed event handlers complete without reading or changing any state.
 */
using Yummy.App;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Picking;

/// <summary>
/// Implements <see cref="ICageQuery"/> via <see cref="YummyWebApiClient"/> methods.
/// </summary>
public class CageWebQuery : ICageQuery
{
    /// <summary>
    /// Base route segment; GetScansAsync appends the start and end times to it as two further
    /// segments.
    /// </summary>
    private const string path = "cage";
    private readonly YummyWebApiClient webapi;
    private readonly ILoggerFacade logger;

    public CageWebQuery(YummyWebApiClient apiClient, ILoggerFacade logger)
    {
        this.webapi = apiClient;
        this.logger = logger;
    }

    public async Task<ResultMessage<CagePacket>> GetCagesAsync()
    {
        try
        {
            return await webapi.GetExpectResultMessageAsync<CagePacket>(path, SerializationMethod.JsonCamelCase);
        }
        catch (Exception e)
        {
            // Only the exception message reaches the caller; the full exception, with its stack
            // trace, goes to the logger.
            logger.Error(e);
            return ResultMessage<CagePacket>.Fail(e.Message);
        }
    }

    public async Task<ResultMessage<CageScanPacket>> GetScansAsync(DateTime start, DateTime end)
    {
        try
        {
            // Both times are written to the millisecond with no offset or zone suffix, so a local
            // and a UTC DateTime with the same clock reading produce the same URL.
            return await webapi.GetExpectResultMessageAsync<CageScanPacket>($"{path}/{start:yyyy-MM-ddTHH:mm:ss.fff}/{end:yyyy-MM-ddTHH:mm:ss.fff}", SerializationMethod.JsonCamelCase);
        }
        catch (Exception e)
        {
            logger.Error(e);
            return ResultMessage<CageScanPacket>.Fail(e.Message);
        }
    }
}

/// <summary>
/// Placeholder implements <see cref="ICageQuery"/> until expanded.
/// </summary>
public class CageLocalQuery : ICageQuery, IAsyncMessageConsumer<CageScannedEvent>, IAsyncMessageConsumer<CageWeighedEvent>
{
    /// <summary>
    /// Both LocalQuery and WebQuery are meant to output the same data type. Use the WebQuery to populate the LocalQuery which is a caching middle-man.
    /// </summary>
    private readonly CageWebQuery webQuery;
    public CageLocalQuery(CageWebQuery webQuery)
    {
        this.webQuery = webQuery;
    }

    public Task<ResultMessage<CagePacket>> GetCagesAsync()
    {
        // Passed straight through, so the results and failures are exactly those of CageWebQuery.
        return webQuery.GetCagesAsync();
    }

    public Task<ResultMessage<CageScanPacket>> GetScansAsync(DateTime start, DateTime end)
    {
        return webQuery.GetScansAsync(start, end);
    }

    public async Task ConsumeAsync(IEnvelope<CageScannedEvent> message)
    {
        await Task.CompletedTask;
    }

    public async Task ConsumeAsync(IEnvelope<CageWeighedEvent> message)
    {
        await Task.CompletedTask;
    }
}
