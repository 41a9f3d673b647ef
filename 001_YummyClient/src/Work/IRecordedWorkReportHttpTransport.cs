/*
 * Fetches a relative path over HTTP with a byte limit and returns a recorded-work response.
 */
namespace Yummy.Client.Work;

public interface IRecordedWorkReportHttpTransport
{
    Task<RecordedWorkHttpResponse> GetAsync(
        string relativePath,
        long maximumBytes,
        CancellationToken cancellationToken = default);
}
