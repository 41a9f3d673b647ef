/*
 * Downloads a Work-report ZIP bundle by posting the request, and accepts the reply only after
 * checking the request, the HTTP status, media type, size, filename and archive contents. The body
 * is buffered in memory up to a 100 MiB cap. The archive's single manifest.json must then match
 * the request and list exactly the other entries. Failures become WorkReportBundleResult failure
 * codes, while cancellation of the caller's token is rethrown.
 */
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Talredex.Work.Reports;

namespace Talredex.Client.Work;

public sealed class WorkReportBundleWebQuery : IWorkReportBundleDownloadQuery
{
  private readonly ApiClient apiClient;

  public WorkReportBundleWebQuery(ApiClient apiClient)
  {
    this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
  }

  public async Task<WorkReportBundleResult> DownloadAsync(
    WorkReportBundleRequest request,
    CancellationToken cancellationToken = default)
  {
    // A null request throws, while an out-of-range request returns InvalidRequest without touching
    // the network.
    ArgumentNullException.ThrowIfNull(request);
    if (!Valid(request))
      return WorkReportBundleResult.Fail(
        WorkReportBundleFailureCode.InvalidRequest,
        "A recognised Work report and an inclusive date range of at most 31 days are required.");

    try
    {
      using var response = await apiClient.PostForResponseAsync(
        "work/reports/artifacts/bundle",
        request,
        cancellationToken).ConfigureAwait(false);

      if (!response.IsSuccessStatusCode)
        return await FailureAsync(response, cancellationToken).ConfigureAwait(false);
      // MediaType leaves out parameters such as charset and is compared case-insensitively; a
      // missing Content-Type gives null and is rejected.
      if (!string.Equals(
            response.Content.Headers.ContentType?.MediaType,
            "application/zip",
            StringComparison.OrdinalIgnoreCase))
        return Invalid("The Work-report response is not a ZIP bundle.");
      // An oversized Content-Length fails before reading; with no header the lifted comparison is
      // false, and only the streamed cap applies.
      if (response.Content.Headers.ContentLength > WorkReportBundleQueryLimit.MaximumBytes)
        return TooLarge(response.Content.Headers.ContentLength.Value);

      var content = await ReadBoundedAsync(response, cancellationToken).ConfigureAwait(false);
      // Null means reading stopped at the cap, so the true size is unknown and the message reports
      // one byte over the limit.
      if (content is null)
        return TooLarge(WorkReportBundleQueryLimit.MaximumBytes + 1);

      var fileName = FileName(response.Content.Headers.ContentDisposition);
      if (!SafeFileName(fileName))
        return Invalid("The Work-report response has an unsafe or missing filename.");
      WorkReportBundleManifest manifest;
      try
      {
        // ZipArchive throws InvalidDataException for data that is not a ZIP; that and
        // JsonException both become InvalidResponse.
        manifest = ValidateArchive(content, request);
      }
      catch (Exception exception) when (exception is InvalidDataException or JsonException)
      {
        return Invalid(exception.Message);
      }

      return WorkReportBundleResult.Success(new WorkReportBundle(
        fileName,
        "application/zip",
        content,
        manifest));
    }
    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
    {
      throw;
    }
    catch (Exception exception) when (
      exception is HttpRequestException or TaskCanceledException)
    {
      return WorkReportBundleResult.Fail(
        WorkReportBundleFailureCode.NetworkError,
        exception.Message);
    }
  }

  /// <summary>
  /// A JSON null or malformed error body becomes InvalidResponse quoting the status code, e.g.
  /// "HTTP 503".
  /// </summary>
  private static async Task<WorkReportBundleResult> FailureAsync(
    HttpResponseMessage response,
    CancellationToken cancellationToken)
  {
    try
    {
      var json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
      var failure = JsonSerializer.Deserialize<WorkReportBundleFailure>(
        json,
        TalredexJsonSerializer.Options);
      return failure is null
        ? Invalid($"The Work-report request failed with HTTP {(int)response.StatusCode}.")
        : new WorkReportBundleResult(null, failure);
    }
    catch (JsonException)
    {
      return Invalid(
        $"The Work-report request failed with HTTP {(int)response.StatusCode} and an invalid error body.");
    }
  }

  /// <summary>
  /// Returns null once the running total would pass the cap, so exactly 104,857,600 bytes is
  /// accepted and one byte more is not.
  /// </summary>
  private static async Task<byte[]?> ReadBoundedAsync(
    HttpResponseMessage response,
    CancellationToken cancellationToken)
  {
    await using var source = await response.Content
      .ReadAsStreamAsync(cancellationToken)
      .ConfigureAwait(false);
    using var destination = new MemoryStream();
    var buffer = new byte[81920];
    while (true)
    {
      var read = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false);
      if (read == 0) break;
      if (destination.Length + read > WorkReportBundleQueryLimit.MaximumBytes)
        return null;
      destination.Write(buffer, 0, read);
    }

    return destination.ToArray();
  }

  private static WorkReportBundleManifest ValidateArchive(
    byte[] content,
    WorkReportBundleRequest request)
  {
    using var archive = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read);
    var manifestEntries = archive.Entries.Where(entry => string.Equals(
      entry.FullName,
      "manifest.json",
      StringComparison.Ordinal)).ToArray();
    // The name must be exactly manifest.json at the archive root, compared case-sensitively; zero
    // copies or several are rejected.
    if (manifestEntries.Length != 1)
      throw new InvalidDataException("The Work-report ZIP must contain exactly one manifest.json.");

    WorkReportBundleManifest manifest;
    using (var manifestStream = manifestEntries[0].Open())
      manifest = JsonSerializer.Deserialize<WorkReportBundleManifest>(
        manifestStream,
        TalredexJsonSerializer.Options)
        ?? throw new InvalidDataException("The Work-report manifest is empty.");
    // The contract version, date range and artifact kind must all match, so a bundle for another
    // scope is refused.
    if (manifest.ContractVersion != "work-report-bundle-v1"
      || manifest.StartDate != request.StartDate
      || manifest.EndDate != request.EndDate
      || manifest.ArtifactKind != request.ArtifactKind)
      throw new InvalidDataException(
        "The Work-report manifest does not match the requested contract and scope.");

    // Hosts with a null FileName have no artifact entry and stay out of the expected set.
    var expected = manifest.Hosts
      .Where(host => host.FileName is not null)
      .Select(host => host.FileName!)
      .ToArray();
    // Names must be bare file names (e.g. "a/b.csv" fails) and distinct, so the sorted comparison
    // below acts as a set comparison.
    if (expected.Any(fileName => !SafeEntryName(fileName))
      || expected.Distinct(StringComparer.Ordinal).Count() != expected.Length)
      throw new InvalidDataException("The Work-report manifest contains an unsafe or duplicate artifact entry.");

    var actual = archive.Entries
      .Where(entry => entry.FullName != "manifest.json")
      .Select(entry => entry.FullName)
      .ToArray();
    // Sorting both lists ordinally makes this an exact match: any extra, missing or repeated ZIP
    // entry makes the sequences differ.
    if (!actual.Order(StringComparer.Ordinal).SequenceEqual(expected.Order(StringComparer.Ordinal)))
      throw new InvalidDataException("The Work-report ZIP entries do not match its manifest.");

    foreach (var host in manifest.Hosts.Where(host => host.FileName is not null))
    {
      var entry = archive.GetEntry(host.FileName!);
      // Length is the uncompressed size and must equal the manifest's ContentLength; a negative
      // RowCount is also refused.
      if (entry is null || entry.Length != host.ContentLength || host.RowCount < 0)
        throw new InvalidDataException("A Work-report host artifact does not match its manifest metadata.");
    }

    return manifest;
  }

  private static bool Valid(WorkReportBundleRequest request)
  {
    // Both dates are inclusive: 1 to 31 January gives 31 days and is accepted, while 1 January to
    // 1 February gives 32 and is not.
    var days = request.EndDate.DayNumber - request.StartDate.DayNumber + 1;
    // The default date is rejected as unset, and Enum.IsDefined rejects numeric ArtifactKind
    // values that have no named member.
    return request.StartDate != default
      && request.EndDate >= request.StartDate
      && days is > 0 and <= 31
      && Enum.IsDefined(request.ArtifactKind);
  }

  private static string FileName(ContentDispositionHeaderValue? disposition) =>
    disposition?.FileNameStar?.Trim('"') ?? disposition?.FileName?.Trim('"') ?? "";

  /// <summary>
  /// Comparing with Path.GetFileName rejects any directory part: "../r.zip" reduces to "r.zip" and
  /// fails. The name must also end in .zip.
  /// </summary>
  private static bool SafeFileName(string fileName) =>
    !string.IsNullOrWhiteSpace(fileName)
    && fileName == Path.GetFileName(fileName)
    && fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
    && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

  private static bool SafeEntryName(string fileName) =>
    !string.IsNullOrWhiteSpace(fileName)
    && fileName == Path.GetFileName(fileName)
    && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

  private static WorkReportBundleResult Invalid(string message) =>
    WorkReportBundleResult.Fail(WorkReportBundleFailureCode.InvalidResponse, message);

  private static WorkReportBundleResult TooLarge(long bytes) =>
    WorkReportBundleResult.Fail(
      WorkReportBundleFailureCode.BundleTooLarge,
      $"The Work-report response exceeds the {WorkReportBundleQueryLimit.MaximumBytes}-byte client limit ({bytes} bytes reported).");

  private static class WorkReportBundleQueryLimit
  {
    public const long MaximumBytes = 100L * 1024L * 1024L;
  }
}
