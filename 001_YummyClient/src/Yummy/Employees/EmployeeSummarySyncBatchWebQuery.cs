/*
 * Answers employee sync requests by turning each pull into a relative GET path under
 * sync/employees. It asks the web API client for a packed ResultMessage holding a batch of
 * employee summaries keyed by int. Both public pulls go through GetBatchAsync, which turns any
 * thrown exception into a failed result, so callers receive a ResultMessage instead of an
 * exception.
 */
using Yummy.Client;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Client-side query that fetches employee sync batches over HTTP from the host.
/// </summary>
public class EmployeeSummarySyncBatchWebQuery : IEmployeeSummarySyncBatchQuery
{
    private readonly YummyWebApiClient webapi;
    private readonly string path = "sync/employees";

    public EmployeeSummarySyncBatchWebQuery(YummyWebApiClient webapi)
    {
        this.webapi = webapi;
    }

    public Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullSnapshotAsync(
        bool fresh, DateTimeOffset requestedAt)
    {
        var segment = fresh ? "fresh-snapshot" : "snapshot";
        return GetBatchAsync(segment);
    }

    public Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullChangesAsync(
        DateTimeOffset since, bool fresh, DateTimeOffset requestedAt)
    {
        var segment = fresh ? "fresh-changes" : "changes";
        // The since value is written in its own clock time to the millisecond, followed by its
        // offset in hours as a separate segment, so the host can rebuild the exact instant. For
        // example, an offset of +05:30 becomes 5.5.
        return GetBatchAsync(
            $"{segment}/{since:yyyy-MM-ddTHH:mm:ss.fff}/{since.Offset.TotalHours}");
    }

    private async Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> GetBatchAsync(string segment)
    {
        try
        {
            return await webapi.GetExpectResultMessageAsync<SyncBatch<EmployeeSummary, int>>(
                $"{path}/{segment}", SerializationMethod.Pack, 30);
        }
        catch (Exception ex)
        {
            // Only the exception message is kept in the failed result; the exception type and
            // stack trace are dropped.
            return ResultMessage<SyncBatch<EmployeeSummary, int>>.Fail(ex.Message);
        }
    }
}
