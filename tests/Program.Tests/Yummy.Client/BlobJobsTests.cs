/*
 * Exercises the blob-backed jobs against the shared emulator fixture. The update service must find
 * a newer installer, download it into the app data folder and report its path. Release notes are
 * read per version, and diagnostics uploads must land in a container named after the organisation.
 * Two tests go through a farm API session, repointing the farm's installer storage at this
 * emulator and taking the installer name and checksum from the release manifest. Each update test
 * merges the service's ReadyToInstall and GotAProblem streams into one task, subscribed before the
 * check and download begin.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using Talredex;
using Xunit;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Client.Central;
using Yummy.Client.Diagnostics;

namespace Program.Tests;

/// <summary>
/// The update, release-notes and diagnostics jobs of 001 against the blob emulator, their storage
/// named by the connections as the program gets them.
/// </summary>
public class BlobJobsTests(AzuriteBlobs azurite) : IClassFixture<AzuriteBlobs>
{
    /// <summary>
    /// Both storage keys point at the one emulator, so update, notes and diagnostics jobs share an
    /// account; a fresh dictionary is built per call.
    /// </summary>
    Connections Connections() => new(new Dictionary<string, string>
    {
        [ConnectionKeys.InstallerBlobStorage] = azurite.ConnectionString,
        [ConnectionKeys.AzureDiagnosticsBlobStorage] = azurite.ConnectionString,
    });

    [Fact]
    public async Task UpdateFindsTheNewerInstallerAndDownloadsIt()
    {
        // A 1,500,000-byte installer; the SHA-256 comparison below checks that every byte arrived
        // intact.
        var installer = Encoding.UTF8.GetBytes(new string('x', 1500000));
        // The blob name carries version 2.1.0 and the x64 architecture passed to the service
        // below, which the test expects it to pick as the update.
        await (await azurite.ContainerAsync("fms")).UploadBlobAsync("FMSInstaller2.1.0-x64.msi", new BinaryData(installer));
        var appData = Directory.CreateTempSubdirectory("fms-update-").FullName;
        try
        {
            // The organisation's version is 2.1.0 while the running version in the settings is
            // 2.0.0, so 2.1.0 is newer and an update is expected; the nulls are arguments this
            // path does not use.
            var org = new Organisation("F", "FARM", "", "Farm", null!, SemVersion.Parse("2.1.0"), null!, "", 7, null!, [], "");
            var farmApp = new FarmAppSettings(org, null!, null!, "office", appData, SemVersion.Parse("2.0.0"), null!, appData, new TestLogger(), null!, null!);
            var updates = new FMSUpdateService(farmApp, Connections(), new TestLogger(), "x64");
            // Problems arrive prefixed with "problem: ", so a failure resolves the same task with
            // text that fails the path assertion and shows the reason.
            var ready = updates.ReadyToInstall.Merge(updates.GotAProblem.Select(a => "problem: " + a)).FirstAsync().ToTask();

            await updates.CheckForUpdatesAsync();
            await updates.BeginDownloadAsync();
            // The 30-second limit turns a service that never signals into a TimeoutException
            // instead of a hung test.
            var path = await ready.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.Equal("2.1.0", updates.TargetVersion.ToString());
            Assert.Equal(Path.Combine(appData, "FMSInstaller2.1.0-x64.msi"), path);
            Assert.Equal(SHA256.HashData(installer), SHA256.HashData(File.ReadAllBytes(path)));
        }
        finally
        {
            // The temporary app data folder is removed whether or not the assertions pass.
            Directory.Delete(appData, recursive: true);
        }
    }

    [Fact]
    public async Task ReleaseNotesAreReadForTheirVersionAndAMissingOneFails()
    {
        // Notes are stored under release-notes/ with the version in the name; the query must build
        // that name from the version given, and answer 9.9.9 with a failed result rather than an
        // exception.
        await (await azurite.ContainerAsync("fms")).UploadBlobAsync("release-notes/FMSReleaseNotes2.1.0.json",
            BinaryData.FromString("""{ "appCode": "FMS", "version": "2.1.0", "cuteName": "Blueberry", "summary": "Faster sync" }"""));
        var notes = new AppReleaseNotesBlobQuery(Connections());

        var found = await notes.GetFmsReleaseNotesAsync("2.1.0");
        var missing = await notes.GetFmsReleaseNotesAsync("9.9.9");

        Assert.True(found.Success, found.Message);
        Assert.Equal(("Blueberry", "Faster sync"), (found.Result.CuteName, found.Result.Summary));
        Assert.Equal("release notes not found for FMS 9.9.9", missing.Message);
    }

    [Fact]
    public async Task TheFarmsConnectionsNameTheStorageWhereTheManifestsUpdateAndItsNotesAreFound()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The seeded storage is the emulator's development account; this emulator listens on its own port.
        var seeded = api.StandIns.Api.SeedObject("connections")["BERRY1"]!.AsObject();
        // The seeded connection string names the emulator's default port; swapping in this
        // emulator's service URI, trailing slash trimmed, makes the farm's connections lead here,
        // and the edit is made before the connections are read.
        seeded["InstallerBlobStorage"] = ((string)seeded["InstallerBlobStorage"]!).Replace("http://127.0.0.1:10000/devstoreaccount1", new Azure.Storage.Blobs.BlobServiceClient(azurite.ConnectionString).Uri.ToString().TrimEnd('/'));
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");
        // The installer sits in a releases container under a lowercase name, so the expected
        // download path shows the manifest, not the naming of the first test, decided which blob
        // to fetch.
        await (await azurite.ContainerAsync("releases")).UploadBlobAsync("fms-9.1.0-x64.msi", new BinaryData(new byte[4096]));
        await (await azurite.ContainerAsync("fms")).UploadBlobAsync("release-notes/FMSReleaseNotes9.1.0.json", BinaryData.FromString("""{ "appCode": "FMS", "version": "9.1.0", "cuteName": "Autumn", "summary": "Faster sync." }"""));
        var appData = Directory.CreateTempSubdirectory("fms-update-").FullName;
        try
        {
            // As FarmAppService composes the updater: the farm's connections and the release manifest.
            var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, SemVersion.Parse("9.1.0"), null!, "", 7, null!, [], "");
            // Running 9.0.0 against an organisation version of 9.1.0 makes 9.1.0 the target.
            var farmApp = new FarmAppSettings(org, null!, null!, "office", appData, SemVersion.Parse("9.0.0"), null!, appData, api.Logger, null!, null!);
            var updates = new FMSUpdateService(farmApp, connections, api.Logger, "x64", new AppReleaseManifestWebQuery(api.Client, "agrapi"));
            var ready = updates.ReadyToInstall.Merge(updates.GotAProblem.Select(a => "problem: " + a)).FirstAsync().ToTask();

            await updates.CheckForUpdatesAsync();
            await updates.BeginDownloadAsync();

            Assert.Equal(Path.Combine(appData, "fms-9.1.0-x64.msi"), await ready.WaitAsync(TimeSpan.FromSeconds(30)));
            // The notes lookup uses the service's TargetVersion, so it also confirms the
            // manifest-chosen version is 9.1.0.
            Assert.Equal("Autumn", (await new AppReleaseNotesBlobQuery(connections).GetFmsReleaseNotesAsync(updates.TargetVersion.ToString())).Result.CuteName);
        }
        finally
        {
            Directory.Delete(appData, recursive: true);
        }
    }

    [Fact]
    public async Task AnInstallerThatFailsItsChecksumIsDownloadedAgainOnTheNextTry()
    {
        await using var api = await FarmApiSession.StartAsync();
        var seeded = api.StandIns.Api.SeedObject("connections")["BERRY1"]!.AsObject();
        seeded["InstallerBlobStorage"] = ((string)seeded["InstallerBlobStorage"]!).Replace("http://127.0.0.1:10000/devstoreaccount1", new Azure.Storage.Blobs.BlobServiceClient(azurite.ConnectionString).Uri.ToString().TrimEnd('/'));
        var installer = new byte[4096];
        // The manifest's first release gets the lowercase hex SHA-256 of the 4096-byte installer
        // uploaded below, so a downloaded file can be checked against it.
        api.StandIns.Api.Seed("appReleases")[0]!["sha256"] = Convert.ToHexString(SHA256.HashData(installer)).ToLowerInvariant();
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");
        // Overwriting lets this upload succeed when another test in the class already stored a
        // blob of this name in the shared container.
        await (await azurite.ContainerAsync("releases")).GetBlobClient("fms-9.1.0-x64.msi").UploadAsync(new BinaryData(installer), overwrite: true);
        var appData = Directory.CreateTempSubdirectory("fms-update-").FullName;
        try
        {
            // An earlier transfer left a whole-length but corrupted installer behind.
            File.WriteAllBytes(Path.Combine(appData, "fms-9.1.0-x64.msi"), Enumerable.Repeat((byte)0xFF, 4096).ToArray());
            var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, SemVersion.Parse("9.1.0"), null!, "", 7, null!, [], "");
            var farmApp = new FarmAppSettings(org, null!, null!, "office", appData, SemVersion.Parse("9.0.0"), null!, appData, api.Logger, null!, null!);
            // Each try builds a fresh service and subscription over the same folder and manifest.
            async Task<string> TryUpdate()
            {
                var updates = new FMSUpdateService(farmApp, connections, api.Logger, "x64", new AppReleaseManifestWebQuery(api.Client, "agrapi"));
                var ready = updates.ReadyToInstall.Merge(updates.GotAProblem.Select(a => "problem: " + a)).FirstAsync().ToTask();
                await updates.CheckForUpdatesAsync();
                await updates.BeginDownloadAsync();
                return await ready.WaitAsync(TimeSpan.FromSeconds(30));
            }

            // The first try reports the checksum mismatch for the bad file; the second returns the
            // path, and the byte comparison shows the file now holds the uploaded installer.
            Assert.Equal("problem: FMS installer checksum did not match for fms-9.1.0-x64.msi", await TryUpdate());
            Assert.Equal(Path.Combine(appData, "fms-9.1.0-x64.msi"), await TryUpdate());
            Assert.Equal(installer, File.ReadAllBytes(Path.Combine(appData, "fms-9.1.0-x64.msi")));
        }
        finally
        {
            Directory.Delete(appData, recursive: true);
        }
    }

    [Fact]
    public async Task DiagnosticsNoteAndLogFilesAreUploadedUnderTheStation()
    {
        var log = Path.GetTempFileName();
        File.WriteAllText(log, "sync failed at 10:02");
        try
        {
            // The organisation code is given as DIAG1 but the blobs are expected in container
            // diag1, since blob container names must be lowercase.
            var uploader = new DiagnosticsBlobUploader(azurite.ConnectionString, "DIAG1", "office", new TestLogger());

            var result = await uploader.UploadDiagnosticsData("printer jammed", [log]);

            Assert.True(result.Success, result.Message);
            var container = await azurite.ContainerAsync("diag1");
            var names = new List<string>();
            await foreach (var blob in container.GetBlobsAsync()) names.Add(blob.Name);
            // Two blobs are expected: the note and the single log file.
            Assert.Equal(2, names.Count);
            // The note's name ends with the station and -extra.txt, and its content must be the
            // note text exactly.
            var note = Assert.Single(names, a => a.EndsWith("-office-extra.txt"));
            Assert.Equal("printer jammed", (await container.GetBlobClient(note).DownloadContentAsync()).Value.Content.ToString());
            // The log blob keeps the temp file's own name after the station part.
            Assert.Contains(names, a => a.Contains("-office-") && a.EndsWith(Path.GetFileName(log)));
        }
        finally
        {
            File.Delete(log);
        }
    }
}
