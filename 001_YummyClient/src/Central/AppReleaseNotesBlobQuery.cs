/*
 * Fetches the release-notes JSON for one FMS version from blob storage and deserialises it into an
 * AppReleaseNotesDocument. A new BlobServiceClient is built from the current connections on every
 * call, so a swap made through UpdateConnections applies to the next request with no other reset.
 * A blank version, a missing blob, a JSON null document and any thrown exception all come back as
 * failed ResultMessage values.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Talredex.Central;
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Client.Central
{
    /// <summary>
    /// Reads FMS release notes JSON from Azure Blob Storage.
    /// Blob layout: fms/release-notes/FMSReleaseNotes{version}.json
    /// </summary>
    public class AppReleaseNotesBlobQuery
    {
        private const string DefaultContainerName = "fms";

        /// <summary>
        /// Web defaults match property names case-insensitively and use camelCase.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private Connections connections;

        public AppReleaseNotesBlobQuery(Connections connections)
        {
            this.connections = connections ?? throw new ArgumentNullException(nameof(connections));
        }

        /// <param name="version">Semantic version only, e.g. 1.2.0.5</param>
        public async Task<ResultMessage<AppReleaseNotesDocument>> GetFmsReleaseNotesAsync(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
                return ResultMessage<AppReleaseNotesDocument>.Fail("version is required");

            try
            {
                var containerClient = new BlobServiceClient(connections.InstallerBlobStorage)
                    .GetBlobContainerClient(DefaultContainerName);

                var blobName = $"release-notes/FMSReleaseNotes{version}.json";
                BlobClient blobClient = containerClient.GetBlobClient(blobName);

                // Checking existence first gives a specific not-found message rather than a
                // storage exception's text.
                if (!await blobClient.ExistsAsync())
                    return ResultMessage<AppReleaseNotesDocument>.Fail($"release notes not found for FMS {version}");

                var download = await blobClient.DownloadStreamingAsync();
                await using var stream = download.Value.Content;

                var doc = await JsonSerializer.DeserializeAsync<AppReleaseNotesDocument>(stream, JsonOptions);
                // DeserializeAsync returns null when the blob holds the JSON literal null.
                if (doc == null)
                    return ResultMessage<AppReleaseNotesDocument>.Fail($"release notes were empty for FMS {version}");

                return ResultMessage<AppReleaseNotesDocument>.Succeed(doc);
            }
            catch (Exception ex)
            {
                return ResultMessage<AppReleaseNotesDocument>.Fail(ex.Message);
            }
        }

        public Task<ResultMessage> UpdateConnections(Connections conns)
        {
            connections = conns ?? throw new ArgumentNullException(nameof(conns));
            return Task.FromResult(ResultMessage.EmptySuccess);
        }
    }
}
