/*
 * Checks for a newer FMS version and downloads its installer from Azure Blob Storage, reporting
 * results through Rx subjects exposed as observables. CheckForUpdatesAsync asks the optional
 * release manifest query first and falls back to comparing the org's CurrentFMSVersion with the
 * installed version. The release it picks is kept in manifestRelease and sets TargetVersion.
 * BeginDownloadAsync starts downloadLoopAsync when no download task is held. That loop takes its
 * container, blob name and checksum from the manifest release when there is one, and otherwise
 * finds the blob by a name built from the version. It resumes a partial file in ranged chunks,
 * verifies it and publishes the saved path or an error message.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Talredex;
using Talredex.Central;
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Newtonsoft.Json;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.Central;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.App;

public class FMSUpdateService : BindableBase
{
    /// <summary>
    /// Default container, used when there is no manifest release or it names no container.
    /// </summary>
    const string InstallerContainerName = "fms";
    const string InstallerPrefix = "FMSInstaller";
    const string BootstrapperPrefix = "FMSBootstrapper";

    readonly ILoggerFacade logger;
    readonly string platform;
    readonly FarmAppSettings farmApp;
    readonly AppReleaseManifestWebQuery releaseManifestQuery;
    Connections connections;
    Task downloadTask;
    /// <summary>
    /// The subjects behind the public observables; Subject calls subscribers synchronously on
    /// whatever thread runs the check or the download loop.
    /// </summary>
    Subject<SemVersion> foundNewVersionSubject = new ();
    Subject<ProgressMessage> downloadProgressedSubject = new ();
    Subject<string> readyToInstallSubject = new ();
    Subject<string> problemSubject = new ();
    /// <summary>
    /// Set by CheckForUpdatesAsync and read by downloadLoopAsync for container, blob name and
    /// SHA-256; null means the name convention is used and no checksum is checked.
    /// </summary>
    AppReleasePackage manifestRelease;

    /// <summary>
    /// A null releaseManifestQuery limits update checks to the org version comparison; farmApp,
    /// connections and logger must be non-null.
    /// </summary>
    public FMSUpdateService(FarmAppSettings farmApp, Connections connections, ILoggerFacade logger, string platform, AppReleaseManifestWebQuery releaseManifestQuery = null)
    {
        this.farmApp = farmApp ?? throw new ArgumentNullException();
        this.connections = connections ?? throw new ArgumentNullException();
        this.logger = logger ?? throw new ArgumentNullException();
        this.releaseManifestQuery = releaseManifestQuery;
        this.CurrentVersion = farmApp.CurrentVersion;
        // Stored as a suffix for blob names, for example "x64" becomes "-x64" and null or empty
        // becomes "".
        this.platform = string.IsNullOrEmpty(platform) ? "" : "-"+platform;
        this.ApiServer = getApiNickName(connections.ApiCentral);
    }

    public SemVersion CurrentVersion { get; private set; }
    public SemVersion TargetVersion { get; private set; }
    public string TargetCuteName { get; private set; }
    public string ApiServer { get; private set; }
    public IObservable<SemVersion> FoundNewVersion => foundNewVersionSubject.AsObservable();
    public IObservable<ProgressMessage> DownloadProgressed=> downloadProgressedSubject.AsObservable();
    public IObservable<string> ReadyToInstall => readyToInstallSubject.AsObservable();
    public IObservable<string> GotAProblem => problemSubject.AsObservable();

    /// <summary>
    /// An answer from the manifest is taken as is and returns early; the org version is consulted
    /// only when no manifest release with a parsable version came back.
    /// </summary>
    public async Task CheckForUpdatesAsync(double delaySeconds = 0)
    {
        await Task.Delay(TimeSpan.FromSeconds(delaySeconds));
        manifestRelease = await this.TryGetManifestReleaseAsync();

        if (manifestRelease is not null && SemVersion.TryParse(manifestRelease.Version, out var version))
        {
            this.TargetVersion = version;
            this.TargetCuteName = manifestRelease.CuteName;
            foundNewVersionSubject.OnNext(version);
            return;
        }

        // Fallback path, so TargetCuteName is cleared because no manifest release supplies one.
        if (farmApp.Org.CurrentFMSVersion.GreaterThan(farmApp.CurrentVersion))
        {
            this.TargetVersion = farmApp.Org.CurrentFMSVersion;
            this.TargetCuteName = null;
            foundNewVersionSubject.OnNext(farmApp.Org.CurrentFMSVersion);
        }
    }

    /// <summary>
    /// Returns without awaiting the loop; progress, completion and failure arrive only through the
    /// observables.
    /// </summary>
    public async Task BeginDownloadAsync()
    {
        if (downloadTask == null)
        {                
            downloadTask = downloadLoopAsync();
        }
    }

    async Task downloadLoopAsync()
    {
        bool downloaded = false;

        // The version used for blob names: the one found by the last check, else the org's current
        // version.
        var v = this.TargetVersion ?? farmApp.Org.CurrentFMSVersion;
        try
        {
            var blobService = new BlobServiceClient(connections.InstallerBlobStorage);
            var containerName = this.manifestRelease?.BlobContainer ?? InstallerContainerName;
            var container = blobService.GetBlobContainerClient(containerName);
            var containerExisted = await container.ExistsAsync();
            if (!containerExisted)
            {
                throw new Exception("FMS installer container does not exist");
            }

            // A blob named by the manifest wins; the bootstrapper or MSI name convention is tried
            // only when the manifest gives no existing blob.
            var installerBlob = await FindManifestBlobAsync(container);
            if (installerBlob is null)
            {
                installerBlob = await FindInstallerBlobAsync(container, v);
            }

            if (installerBlob is null)
            {
                throw new Exception($"FMS installer not available for {v}");
            }

            var fileName = installerBlob.Name;
            // Saved under AppDataFolder with the blob's own name, so a partial file left by an
            // earlier run is found again and appended to.
            var savedFilePath = Path.Combine(farmApp.AppDataFolder, fileName);
            logger.Info("downloading {0}", containerName + "/" + fileName);
            var blobProperties = await installerBlob.GetPropertiesAsync();
            long offset = 0;
            // Chunk size in bytes requested per range download.
            long bufflength = 1024000;
            var length = blobProperties.Value.ContentLength;

            var file = new FileInfo(savedFilePath);
            // A local file of exactly the blob's length counts as complete: the loop is skipped
            // but the checksum is still verified.
            if (file.Exists && file.Length == length)
            {
                downloaded = true;
            }

            // make a incremental downloader
            using (FileStream saveStream = new FileStream(savedFilePath, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                // Each pass sets offset to the bytes already on disk (Append mode starts at the
                // file end) and appends one range. For a 2,500,000-byte blob the passes start at
                // 0, 1,024,000 and 2,048,000, and the third ends the loop because 2,048,000 +
                // 1,024,000 >= 2,500,000; a leftover 1,500,000-byte file resumes at 1,500,000.
                while (!downloaded)
                {
                    // Integer percent, for example 1,024,000 of 2,500,000 bytes gives 40.
                    var percentComplete = (int)((100 * offset) / length);
                    offset = saveStream.Position;
                    HttpRange range = new HttpRange(offset, bufflength);
                    await (await installerBlob.DownloadAsync(range)).Value.Content.CopyToAsync(saveStream);

                    if (offset + bufflength >= length)
                    {
                        downloaded = true;
                    }

                    downloadProgressedSubject.OnNext(new ("downloadUpdate", percentComplete, "downloading..."));
                }
            }            

            if (downloaded)
            {
                // Only checked when the manifest release has a Sha256; a mismatch deletes the file
                // so the next attempt downloads from the start.
                if (!VerifySha256(savedFilePath, manifestRelease?.Sha256))
                {
                    File.Delete(savedFilePath);
                    throw new Exception("FMS installer checksum did not match for " + fileName);
                }

                readyToInstallSubject.OnNext(savedFilePath);
            }
        }
        catch(Exception ex)
        {
            // Every failure, including a missing container or blob, reaches subscribers only as
            // message text.
            problemSubject.OnNext(ex.Message);
        }
            
        // Cleared after success and failure alike, so BeginDownloadAsync can start a new download.
        downloadTask = null;
    }

    /// <summary>
    /// Asks for the latest eligible "FMS" release on the "stable" channel for the installed version
    /// and org code; returns null when there is no query, no selected value, or an exception.
    /// </summary>
    async Task<AppReleasePackage> TryGetManifestReleaseAsync()
    {
        if (this.releaseManifestQuery == null)
        {
            return null;
        }

        try
        {
            var result = await this.releaseManifestQuery.GetLatestEligibleAsync(
                "FMS",
                "stable",
                farmApp.CurrentVersion.ToString(),
                farmApp.Org.Code);

            if (result.SuccessWithValue)
            {
                logger.Info("FMS manifest selected {0} {1}", result.Value.Version, result.Value.PackageKind);
                return result.Value;
            }

            logger.Debug("FMS manifest update not selected: {0}", result.Message);
        }
        catch (Exception ex)
        {
            logger.Info("FMS manifest check failed: {0}", ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the release has no blob name or that blob does not exist in the container.
    /// </summary>
    static async Task<BlockBlobClient> FindManifestBlobAsync(BlobContainerClient container, AppReleasePackage release)
    {
        if (release is null || string.IsNullOrWhiteSpace(release.BlobName))
        {
            return null;
        }

        var blob = container.GetBlockBlobClient(release.BlobName);
        return await blob.ExistsAsync() ? blob : null;
    }

    Task<BlockBlobClient> FindManifestBlobAsync(BlobContainerClient container)
    {
        return FindManifestBlobAsync(container, this.manifestRelease);
    }

    /// <summary>
    /// The bootstrapper .exe is preferred over the .msi. With platform "-x64" and a version that
    /// prints as 1.2.3, the names tried are FMSBootstrapper1.2.3-x64.exe, then
    /// FMSInstaller1.2.3-x64.msi.
    /// </summary>
    async Task<BlockBlobClient> FindInstallerBlobAsync(BlobContainerClient container, SemVersion version)
    {
        var bootstrapperName = $"{BootstrapperPrefix}{version}{platform}.exe";
        var bootstrapperBlob = container.GetBlockBlobClient(bootstrapperName);
        if (await bootstrapperBlob.ExistsAsync())
        {
            return bootstrapperBlob;
        }

        var msiName = $"{InstallerPrefix}{version}{platform}.msi";
        var msiBlob = container.GetBlockBlobClient(msiName);
        if (await msiBlob.ExistsAsync())
        {
            return msiBlob;
        }

        return null;
    }

    /// <summary>
    /// Later downloads build their BlobServiceClient from the new connections; PropertyChanged is
    /// raised so bound views show the new ApiServer. Always reports success.
    /// </summary>
    public Task<ResultMessage> UpdateConnections(Connections conns)
    {
        this.connections = conns;
        this.releaseManifestQuery?.UpdateConnections(conns);
        this.ApiServer = getApiNickName(connections.ApiCentral);
        OnPropertyChanged(nameof(ApiServer));
        return Task.FromResult(ResultMessage.EmptySuccess);
    }

    /// <summary>
    /// Cases are tested in order and the first substring match wins, so a URL containing both
    /// "staging" and "local" gives "staging"; null or no match gives "unknown".
    /// </summary>
    string getApiNickName(string apiurl)
    {
        switch(apiurl)
        {
            case null:
                return "unknown";
            case var d when d.Contains("staging"):
                return "staging";
            case var d when d.Contains("testing"):
                return "testing";
            case var d when d.Contains("transition"):
                return "talredex v2";
            case var d when d.Contains("talredex"):
                return "talredex";
            case var d when d.Contains("deadly"):
                return "talredex hq";
            case var d when d.Contains("local"):
                return "local";
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// A missing or blank expected hash counts as a match. BitConverter gives dash-separated hex,
    /// which is stripped of dashes and compared case-insensitively with the trimmed expected value.
    /// </summary>
    static bool VerifySha256(string filePathName, string expectedSha256)
    {
        if (string.IsNullOrWhiteSpace(expectedSha256))
        {
            return true;
        }

        using (var stream = File.OpenRead(filePathName))
        using (var sha256 = System.Security.Cryptography.SHA256.Create())
        {
            var hash = sha256.ComputeHash(stream);
            var actual = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            return string.Equals(actual, expectedSha256.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
