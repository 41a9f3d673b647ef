/*
 * Checks the organisation record for a newer field app version and downloads the matching
 * installer from Azure Blob Storage into the app data folder, reporting through four observables.
 * CheckForUpdatesAsync must run first, because it sets TargetVersion, which the download loop
 * reads to name the blob and the local file. The loop resumes any partial file by appending to it
 * and fetches the rest in ranges. It compares an MD5 hash with the blob's content hash when one is
 * published, then emits the file path as ready to install. Errors inside the loop are reported as
 * problem messages instead of being thrown.
 */
using Talredex;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Client.App
{
    public class FieldAppUpdateService
    {

        readonly Connections connections;
        readonly Yummy.Logging.ILoggerFacade logger;
        readonly IOrganisationQuery organisationQuery;
        readonly string orgCode;
        readonly string appDataFolder;
        public SemVersion CurrentVersion { get; private set; }
        /// <summary>
        /// Stays null until CheckForUpdatesAsync has read an organisation record.
        /// </summary>
        public SemVersion TargetVersion { get; private set; }
        /// <summary>
        /// Holds the running download loop. While it is set, BeginDownloadAsync starts nothing, and
        /// the loop clears it when it ends.
        /// </summary>
        Task downloadTask;

        Subject<SemVersion> foundNewVersionSubject = new Subject<SemVersion>();
        Subject<ProgressMessage> downloadProgressedSubject = new Subject<ProgressMessage>();
        Subject<string> readyToInstallSubject = new Subject<string>();
        Subject<string> problemSubject = new Subject<string>();

        public FieldAppUpdateService(IOrganisationQuery organisationQuery, Connections connections, Yummy.Logging.ILoggerFacade logger, string orgCode, SemVersion currentVersion, string appDataFolder)
        {
            this.organisationQuery = organisationQuery ?? throw new ArgumentNullException();
            this.connections = connections ?? throw new ArgumentNullException();
            this.logger = logger ?? throw new ArgumentNullException();
            this.orgCode = orgCode ?? throw new ArgumentNullException();
            this.appDataFolder = appDataFolder ?? throw new ArgumentNullException();
            CurrentVersion = currentVersion ?? throw new ArgumentNullException();
        }

        public IObservable<SemVersion> FoundNewVersion { get { return foundNewVersionSubject.AsObservable(); } }
        public IObservable<ProgressMessage> DownloadProgressed { get { return downloadProgressedSubject.AsObservable(); } }
        public IObservable<string> ReadyToInstall { get { return readyToInstallSubject.AsObservable(); } }
        public IObservable<string> GotAProblem { get { return problemSubject.AsObservable(); } }

        //call thiss every so often
        public async Task CheckForUpdatesAsync(double delaySeconds = 0.0)
        {
            // An optional delay runs before the lookup. Lookup errors are swallowed, so a failed
            // or null lookup leaves both the event and TargetVersion untouched.
            await Task.Delay(TimeSpan.FromSeconds(delaySeconds));

            Organisation org = null;
            try
            {
                org = await organisationQuery.GetAsync(orgCode);
            }
            catch { }

            if (org != null)
            {
                // The event fires only for a strictly greater version, but TargetVersion takes the
                // published version either way, even an equal or older one.
                if (org.CurrentFieldAppVersion.GreaterThan(CurrentVersion))
                {
                    foundNewVersionSubject.OnNext(org.CurrentFieldAppVersion);
                }
                TargetVersion = org.CurrentFieldAppVersion;
            }
        }
        /// <summary>
        /// Starts the loop without awaiting it, so this returns once the loop reaches its first
        /// pending await, and results arrive through the observables.
        /// </summary>
        public async Task BeginDownloadAsync()
        {
            if (downloadTask == null)
            {
                downloadTask = downloadLoopAsync();
            }
        }

        private async Task downloadLoopAsync()
        {
            var downloaded = false;

            // Copied once, so a later TargetVersion change does not alter the blob or file name
            // this run uses, and both names embed the version's string form.
            var targetVersion = TargetVersion;
            var containerName = "fieldapp";
            var fileName = $"SetupFieldApp{targetVersion}.msi";
            var savedFilePath = System.IO.Path.Combine(appDataFolder, fileName);
            logger.Info("downloading {0}", containerName + "/" + fileName);
            try
            {
                var blobServiceClient = new BlobServiceClient(connections.InstallerBlobStorage);
                var container = blobServiceClient.GetBlobContainerClient(containerName);
                if (!await container.ExistsAsync())
                {
                    throw new Exception("FieldApp installer container does not exist");
                }
                var installerBlob = container.GetBlockBlobClient(fileName);

                if (!await installerBlob.ExistsAsync())
                {
                    throw new Exception($"FieldApp installer not available for {targetVersion}");
                }

                var props = await installerBlob.GetPropertiesAsync();
                long offset = 0;
                // Each range request asks for 1,024,000 bytes.
                long bufflength = 1024 * 1000;
                long length = props.Value.ContentLength;

                // A local file of exactly the blob length counts as downloaded and skips the loop,
                // while a shorter one is resumed.
                var filei = new FileInfo(savedFilePath);
                if (filei.Exists)
                    if (filei.Length == length)
                        downloaded = true;

                // Append mode puts the stream at the end of any partial file, so each range starts
                // right after the bytes already saved.
                using (FileStream saveStream = new FileStream(savedFilePath, System.IO.FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    while (downloaded == false)
                    {
                        // Integer division truncates, so an offset of 1,024,000 in a
                        // 2,500,000-byte blob gives 40.
                        var percentComplete = (int)((offset * 100) / length);

                        // The next range starts at the current file length, so after two full
                        // chunks the offset is 2,048,000.
                        offset = saveStream.Position;

                        //download client doesn't expand to take the space in the file
                        var range = new global::Azure.HttpRange(offset, bufflength);

                        var content = await installerBlob.DownloadAsync(range);

                        await content.Value.Content.CopyToAsync(saveStream);

                        // For a 2,500,000-byte blob the third range starts at 2,048,000, and
                        // 2,048,000 + 1,024,000 reaches past the length, which ends the loop.
                        if (offset + bufflength >= length)
                        {
                            // This is the total size of the file
                            downloaded = true;
                        }

                        downloadProgressedSubject.OnNext(new ProgressMessage("downloadUpdate", percentComplete, "downloading..."));
                    }
                }

                if (downloaded)
                {
                    // The check runs only when the blob publishes a non-empty content hash. A
                    // mismatching file is deleted, so the next attempt starts from an empty file.
                    var expectedHash = props.Value.ContentHash;
                    if (expectedHash != null && expectedHash.Length > 0
                        && CalculateMd5(savedFilePath) != Convert.ToBase64String(expectedHash))
                    {
                        File.Delete(savedFilePath);
                        throw new Exception($"FieldApp installer for {targetVersion} does not match the published content hash");
                    }
                    readyToInstallSubject.OnNext(savedFilePath);
                }
            }
            catch (Exception e)
            {
                problemSubject.OnNext(e.Message);
            }
            // Cleared after both success and failure, so BeginDownloadAsync can start a new
            // attempt.
            downloadTask = null;
        }

        /// <summary>
        /// Returns the file's MD5 digest as Base64 text, the same form the blob hash is converted
        /// to before the comparison.
        /// </summary>
        static string CalculateMd5(string filePathName)
        {
            using (var stream = System.IO.File.OpenRead(filePathName))
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    return Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }
        }
    }
}
