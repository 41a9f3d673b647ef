/*
 * Caches dashboard snapshots as JSON files in a "dashboard-cache" folder, one file per
 * organisation code and work date. GetPath builds the same file name for reads and writes, so a
 * snapshot written for a pair is found by a later read of that pair. A read returns null for a
 * missing file, a null JSON document, or an IO, JSON or access error, which callers can treat as a
 * cache miss. A write serialises to a ".tmp" sibling and then moves it over the target, so the
 * final file is replaced only after serialisation has finished. The temp file is removed
 * afterwards whatever the outcome.
 */
using System.IO;
using System.Text.Json;
using Yummy.Dashboard;
using Yummy.Logging;

namespace ZensaRix.Blazor;

public sealed class FmsDashboardSnapshotDiskCache : IFmsDashboardSnapshotDiskCache
{
    private readonly string cacheFolder;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// A single options instance serves both serialising and deserialising, so files round-trip
    /// with the same settings.
    /// </summary>
    private readonly JsonSerializerOptions jsonOptions = new()
    {
        WriteIndented = false
    };

    public FmsDashboardSnapshotDiskCache(string localAppFolder, ILoggerFacade logger)
    {
        // The folder is not created here; WriteAsync creates it on demand.
        cacheFolder = Path.Combine(localAppFolder, "dashboard-cache");
        this.logger = logger;
    }

    public async Task<FarmDashboardSnapshot?> TryReadAsync(string organisationCode, DateOnly workDate, CancellationToken cancellationToken = default)
    {
        string path = GetPath(organisationCode, workDate);
        // A missing file is an ordinary miss and is not logged.
        if (!File.Exists(path)) return null;

        try
        {
            await using FileStream stream = File.OpenRead(path);
            FarmDashboardSnapshot? snapshot = await JsonSerializer.DeserializeAsync<FarmDashboardSnapshot>(stream, jsonOptions, cancellationToken);
            if (snapshot is null) return null;

            logger.Info("FMS dashboard disk cache hit for {0} {1:yyyy-MM-dd}; generated {2:O}; data as of {3:O}",
                organisationCode,
                workDate,
                snapshot.GeneratedAt,
                snapshot.DataAsOf);
            return snapshot;
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            logger.Warn("FMS dashboard disk cache read failed for {0} {1:yyyy-MM-dd}: {2}", organisationCode, workDate, ex.Message);
            return null;
        }
    }

    public async Task WriteAsync(FarmDashboardSnapshot snapshot, CancellationToken cancellationToken = default)
    {
        // Without this guard, a blank code would be sanitised to the fallback "farm" name and
        // written there.
        if (snapshot is null || string.IsNullOrWhiteSpace(snapshot.OrganisationCode)) return;

        string path = GetPath(snapshot.OrganisationCode, snapshot.WorkDate);
        string tempPath = path + ".tmp";

        try
        {
            Directory.CreateDirectory(cacheFolder);

            // The inner block closes the stream before File.Move, which needs the temp file to be
            // released.
            await using (FileStream stream = File.Create(tempPath))
            {
                await JsonSerializer.SerializeAsync(stream, snapshot, jsonOptions, cancellationToken);
            }

            // With overwrite set, the move replaces any earlier snapshot for the same organisation
            // and date.
            File.Move(tempPath, path, overwrite: true);
            logger.Info("FMS dashboard disk cache wrote {0} {1:yyyy-MM-dd}; generated {2:O}; data as of {3:O}",
                snapshot.OrganisationCode,
                snapshot.WorkDate,
                snapshot.GeneratedAt,
                snapshot.DataAsOf);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            logger.Warn("FMS dashboard disk cache write failed for {0} {1:yyyy-MM-dd}: {2}", snapshot.OrganisationCode, snapshot.WorkDate, ex.Message);
        }
        finally
        {
            // After a successful move the temp file no longer exists, so this cleans up only after
            // failed or cancelled writes.
            TryDeleteTempFile(tempPath);
        }
    }

    private string GetPath(string organisationCode, DateOnly workDate)
    {
        string safeOrganisationCode = GetSafeFilePart(organisationCode);
        // For example, the code "AB/C" gives "AB_C-" followed by the yyyy-MM-dd work date and
        // ".json".
        return Path.Combine(cacheFolder, $"{safeOrganisationCode}-{workDate:yyyy-MM-dd}.json");
    }

    private static string GetSafeFilePart(string? value)
    {
        char[] invalid = Path.GetInvalidFileNameChars();
        // Runs of invalid characters collapse into one underscore, because empty pieces are
        // dropped. Leading and trailing invalid characters vanish, so "/x//y/" becomes "x_y".
        string result = string.Join("_", (value ?? "farm").Split(invalid, StringSplitOptions.RemoveEmptyEntries));
        // A value made only of invalid characters, such as "//", leaves an empty string and falls
        // back to "farm".
        return string.IsNullOrWhiteSpace(result) ? "farm" : result;
    }

    private void TryDeleteTempFile(string tempPath)
    {
        try
        {
            if (File.Exists(tempPath)) File.Delete(tempPath);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A cleanup failure is only logged at debug level and swallowed, so it never replaces
            // the outcome of the write.
            logger.Debug("FMS dashboard disk cache temp cleanup failed for {0}: {1}", tempPath, ex.Message);
        }
    }
}
