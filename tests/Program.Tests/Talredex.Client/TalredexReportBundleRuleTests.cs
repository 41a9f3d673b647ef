/*
 * Tests the report bundle download's refusals by sending an ApiClient through a handler that
 * answers with a response built in the test and counts the requests it gets. Zip builds a one-host
 * archive and manifest that match the January request. Each failing case changes one part of it:
 * the manifest's end date, an extra archive entry, the declared content length, or an error status
 * with a JSON body. DownloadAsync wires a new handler, HttpClient and ApiClient for each call. It
 * returns the handler along with the result, so a test can also check how many requests were sent.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using Talredex;
using Talredex.Client;
using Talredex.Client.Work;
using Talredex.Work.Reports;
using Xunit;

namespace Program.Tests;

/// <summary>
/// The bundle download's checks, with the server's answer made up in the test.
/// </summary>
public class TalredexReportBundleRuleTests
{
    /// <summary>
    /// A 31-day range covering the whole month; the range test pushes the end one day past it.
    /// </summary>
    static readonly WorkReportBundleRequest January = new()
    {
        StartDate = new DateOnly(2026, 1, 1),
        EndDate = new DateOnly(2026, 1, 31),
        ArtifactKind = WorkReportArtifactKind.WorkerSessionCsv
    };

    /// <summary>
    /// Calls the delegate once per request and never looks at the request, so repeated calls each
    /// get what the delegate builds.
    /// </summary>
    sealed class Answer(Func<HttpResponseMessage> respond) : HttpMessageHandler
    {
        public int Calls { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Counted before answering, so a test can show that a refused request never reached
            // the handler.
            Calls++;
            return Task.FromResult(respond());
        }
    }

    /// <summary>
    /// The manifest lists a single host file with one row and the CSV's byte length. The archive
    /// holds that file plus any extra entries, so an extra name is one the manifest does not list.
    /// </summary>
    static HttpResponseMessage Zip(DateOnly manifestEnd, params string[] extraEntries)
    {
        var csv = "WorkDate,Worker\n2026-01-02,Ana\n"u8.ToArray();
        var manifest = new WorkReportBundleManifest
        {
            StartDate = January.StartDate,
            EndDate = manifestEnd,
            ArtifactKind = January.ArtifactKind,
            Hosts = [new WorkReportHostManifest { FileName = "BERRY1.csv", RowCount = 1, ContentLength = csv.Length }]
        };
        using var output = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed. Disposing writes
        // the archive's central directory, so the bytes are read only once this block has closed.
        using (var zip = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
        {
            // Every entry gets the same CSV bytes, and the host file is always first.
            foreach (var name in extraEntries.Prepend("BERRY1.csv"))
                using (var entry = zip.CreateEntry(name).Open()) entry.Write(csv);
            using var manifestEntry = zip.CreateEntry("manifest.json").Open();
            JsonSerializer.Serialize(manifestEntry, manifest, TalredexJsonSerializer.Options);
        }
        var content = new ByteArrayContent(output.ToArray());
        content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
        content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "work-report.zip" };
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
    }

    static async Task<(WorkReportBundleResult Result, Answer Server)> DownloadAsync(WorkReportBundleRequest request, Func<HttpResponseMessage> respond)
    {
        var server = new Answer(respond);
        var api = new ApiClient(new HttpClient(server) { BaseAddress = new Uri("http://127.0.0.1/") }, NullLogger<ApiClient>.Instance);
        return (await new WorkReportBundleWebQuery(api).DownloadAsync(request), server);
    }

    [Fact]
    public async Task ARangeOverThirtyOneDays_IsRefusedBeforeAnyCall()
    {
        // Ending one day after the month's end makes a 32-day range. The handler would still
        // return a matching bundle, so the expected InvalidRequest can only come from the request
        // check, with zero calls made.
        var (result, server) = await DownloadAsync(January with { EndDate = new DateOnly(2026, 2, 1) }, () => Zip(January.EndDate));
        Assert.Equal(WorkReportBundleFailureCode.InvalidRequest, result.Failure!.Code);
        Assert.Equal(0, server.Calls);
    }

    [Theory]
    [InlineData("manifest for another range")]
    [InlineData("entry the manifest does not name")]
    [InlineData("declared length over 100 MiB")]
    [InlineData("server failure body")]
    public async Task ABundleFailingACheck_IsRejected(string fault)
    {
        // Each fault picks one response builder; the default arm is the forbidden reply with a
        // JSON error body.
        var (result, _) = await DownloadAsync(January, fault switch
        {
            "manifest for another range" => () => Zip(new DateOnly(2026, 1, 30)),
            "entry the manifest does not name" => () => Zip(January.EndDate, "HILL2.csv"),
            "declared length over 100 MiB" => () =>
            {
                var response = Zip(January.EndDate);
                // Only the declared header is raised, to one byte over 100 MiB (104,857,601). The
                // body stays small, so the expected BundleTooLarge rests on the header alone.
                response.Content.Headers.ContentLength = 100L * 1024 * 1024 + 1;
                return response;
            },
            _ => () => new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("""{"code":3,"message":"No access to HILL2."}""")
            }
        });

        Assert.False(result.Succeeded);
        // A range or entry mismatch is expected as InvalidResponse, the oversized header as
        // BundleTooLarge, and the forbidden reply with code 3 as PermissionDenied.
        Assert.Equal(fault switch
        {
            "declared length over 100 MiB" => WorkReportBundleFailureCode.BundleTooLarge,
            "server failure body" => WorkReportBundleFailureCode.PermissionDenied,
            _ => WorkReportBundleFailureCode.InvalidResponse
        }, result.Failure!.Code);
    }
}
