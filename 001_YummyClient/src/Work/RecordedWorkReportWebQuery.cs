/*
 * Downloads one recorded-work report as CSV. DownloadAsync normalises and validates the request,
 * then builds the path from this query's OrgCode, the artifact id and the period. It fetches the
 * reply through GetAsync, which buffers the whole body up to a 20 MiB cap. A non-2xx status is
 * mapped to an error code, and a success is wrapped in a read-only stream with a descriptor built
 * from headers, each with a fallback. An invalid request, an oversize body, an
 * HttpRequestException, a bad status and a descriptor failure all come back as failure results,
 * while any other exception, such as cancellation, is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Yummy.Work.Reporting;

namespace Yummy.Client.Work;

/// <summary>
/// Downloads recorded-work report artifacts (CSV) from the "work" endpoint for one organisation.
/// The scope's organisation code names the host whose recorded work is reported; the contractor
/// ids and the period go into the path and query.
/// </summary>
public class RecordedWorkReportWebQuery(YummyWebApiClient api, string orgCode) : IRecordedWorkReportDownloadQuery, IRecordedWorkReportHttpTransport
{
    const string path = "work/reports";
    /// <summary>
    /// 20 × 1024 × 1024 = 20,971,520 bytes.
    /// </summary>
    const long MaximumBytes = 20L * 1024L * 1024L;
    private readonly YummyWebApiClient webapi = api;

    public string OrgCode { get; } = orgCode;

    public async Task<RecordedWorkReportDownloadResult> DownloadAsync(
        RecordedWorkReportDownloadRequest request,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // Normalize returns a new request that replaces the local one, and an
            // InvalidOperationException from it or from Validate becomes InvalidRequest.
            request = request.Normalize();
            request.Validate();
        }
        catch (InvalidOperationException ex)
        {
            return Failure(RecordedWorkReportDownloadErrorCode.InvalidRequest, ex.Message, null);
        }
        var scope = request.Scope;
        // This query's OrgCode goes in the path, and the scope's code goes in as the host
        // parameter. Contractor ids are comma-joined, so ids 3 and 7 give contractorIds=3,7.
        var relativePath = $"{path}/{Uri.EscapeDataString(OrgCode)}/recorded/{(int)request.ArtifactId}/{scope.PeriodStart:yyyy-MM-dd}/{scope.PeriodEnd:yyyy-MM-dd}"
            + $"?host={Uri.EscapeDataString(scope.OrgCode)}&contractorIds={string.Join(",", scope.ContractorIds)}";
        RecordedWorkHttpResponse response;
        try
        {
            response = await GetAsync(relativePath, MaximumBytes, cancellationToken);
        }
        catch (InvalidDataException ex)
        {
            return Failure(RecordedWorkReportDownloadErrorCode.ArtifactTooLarge, ex.Message, null);
        }
        catch (HttpRequestException ex)
        {
            return Failure(RecordedWorkReportDownloadErrorCode.NetworkError, ex.Message, null);
        }
        // 1xx and 3xx replies land here too and fall to InvalidResponse.
        if (response.StatusCode < 200 || response.StatusCode > 299)
        {
            // The specific codes are matched before the 500-and-above range, so 404 gives
            // ArtifactUnavailable, 503 gives ServerError and 302 gives InvalidResponse.
            var code = response.StatusCode switch
            {
                400 => RecordedWorkReportDownloadErrorCode.InvalidRequest,
                401 => RecordedWorkReportDownloadErrorCode.AuthenticationRequired,
                403 => RecordedWorkReportDownloadErrorCode.PermissionDenied,
                404 => RecordedWorkReportDownloadErrorCode.ArtifactUnavailable,
                413 => RecordedWorkReportDownloadErrorCode.ArtifactTooLarge,
                >= 500 => RecordedWorkReportDownloadErrorCode.ServerError,
                _ => RecordedWorkReportDownloadErrorCode.InvalidResponse
            };
            return Failure(code, response.ReasonPhrase, response.StatusCode);
        }
        try
        {
            // Fallbacks: the version falls back to the artifact id's text, the content type to
            // text/csv, and the file name to "<artifact>-<period start>.csv". The row count is 0
            // when its header is missing or is not an integer, and the length is the size of the
            // body actually received.
            var descriptor = new RecordedWorkReportDownloadDescriptor(
                request.ArtifactId,
                Header(response, "X-Artifact-Version") ?? request.ArtifactId.ToString(),
                Header(response, "Content-Type") ?? "text/csv",
                FileName(response) ?? $"{request.ArtifactId}-{scope.PeriodStart:yyyy-MM-dd}.csv",
                int.TryParse(Header(response, "X-Row-Count"), out var rows) ? rows : 0,
                response.Body.LongLength);
            // The stream is read-only so a consumer cannot change the buffered bytes.
            return RecordedWorkReportDownloadResult.Success(
                new RecordedWorkReportDownload(descriptor, new MemoryStream(response.Body, writable: false)));
        }
        catch (InvalidOperationException ex)
        {
            return Failure(RecordedWorkReportDownloadErrorCode.InvalidResponse, ex.Message, response.StatusCode);
        }
    }

    public async Task<RecordedWorkHttpResponse> GetAsync(
        string relativePath,
        long maximumBytes,
        CancellationToken cancellationToken = default)
    {
        // The client and the reply are disposed when the method returns, which is fine because the
        // body is fully copied into an array first.
        using var client = webapi.CreateHttpClient(new MediaTypeWithQualityHeaderValue("text/csv"));
        // ResponseHeadersRead lets the body be streamed, so the cap is checked while reading
        // instead of after the whole reply is buffered.
        using var reply = await client.GetAsync(relativePath, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        // Names are matched case-insensitively, and a content header with the same name as a
        // response header overwrites it, since content headers come second.
        var headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        foreach (var header in reply.Headers.Concat(reply.Content.Headers))
            headers[header.Key] = header.Value.ToArray();
        using var body = await reply.Content.ReadAsStreamAsync(cancellationToken);
        using var buffer = new MemoryStream();
        var chunk = new byte[81920];
        int read;
        while ((read = await body.ReadAsync(chunk, cancellationToken)) > 0)
        {
            // The check comes before the write, so a body of exactly maximumBytes passes and one
            // byte more throws.
            if (buffer.Length + read > maximumBytes)
                throw new InvalidDataException($"The report is larger than {maximumBytes} bytes.");
            buffer.Write(chunk, 0, read);
        }
        // Replies of any status are returned, and DownloadAsync decides what a non-success status
        // means.
        return new RecordedWorkHttpResponse((int)reply.StatusCode, reply.ReasonPhrase, headers, buffer.ToArray());
    }

    /// <summary>
    /// Several values of one header are joined with commas, and the result is null when the header
    /// is absent or has no values.
    /// </summary>
    private static string Header(RecordedWorkHttpResponse response, string name) =>
        response.Headers.TryGetValue(name, out var values) && values.Length > 0 ? string.Join(",", values) : null;

    private static string FileName(RecordedWorkHttpResponse response)
    {
        var disposition = Header(response, "Content-Disposition");
        // An unparseable disposition gives null, so the default file name is used.
        if (disposition == null || !ContentDispositionHeaderValue.TryParse(disposition, out var parsed))
            return null;
        // The filename* value is preferred over filename, and surrounding quotes are trimmed.
        var name = (parsed.FileNameStar ?? parsed.FileName)?.Trim('"');
        // GetFileName keeps only the last path part, so "reports/a.csv" becomes "a.csv".
        return string.IsNullOrWhiteSpace(name) ? null : Path.GetFileName(name);
    }

    private static RecordedWorkReportDownloadResult Failure(RecordedWorkReportDownloadErrorCode code, string message, int? status) =>
        RecordedWorkReportDownloadResult.Failure(new RecordedWorkReportDownloadError(code, null, message, status));
}
