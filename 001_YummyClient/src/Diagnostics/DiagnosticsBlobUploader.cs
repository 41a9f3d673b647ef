/*
 * Uploads a diagnostics bundle to Azure Blob Storage and reports per-file and overall progress as
 * percentages. The extra-information text goes up first, then each local file in the list, all
 * under one shared UTC timestamp and the station name. UpdateConnectionsAsync swaps the blob
 * service client when the diagnostics connection string changes. Failures come back as a failed
 * ResultMessage rather than as exceptions.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Central;
using Yummy.Client.Cloud;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.Diagnostics;

public class DiagnosticsBlobUploader : AzureBlobClientBase
{
    private readonly string stationName;

    public IObservable<int> CurrentFileProgressChanged => currentFileProgressSubject.AsObservable();
    public IObservable<int> TotalProgressChanged => totalProgressSubject.AsObservable();

    /// <summary>
    /// Fed by the tracking callback of each file upload; TotalProgressChanged instead reports the
    /// share of the whole list done.
    /// </summary>
    private Subject<int> currentFileProgressSubject = new();
    private Subject<int> totalProgressSubject = new();

    public DiagnosticsBlobUploader(string connectionString, string organisationCode, string stationName, ILoggerFacade logger)
        : base(organisationCode, connectionString, string.Empty, logger)
    {
        this.stationName = stationName;
    }

    public async Task<ResultMessage> UploadDiagnosticsData(
        string extraInfo, string[] filePaths, CancellationToken? cancellationToken = default)
    {
        // Read once, so the extra-info blob and every file blob of one call share the same name
        // prefix.
        var datetime = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

        try
        {
            totalProgressSubject.OnNext(0);

            var extraInfoResult = await UploadBlobAsStringAsync(
                $"{datetime}-{stationName}-extra.txt",
                extraInfo,
                cancellationToken);

            if (!extraInfoResult.Success)
            {
                return ResultMessage.Fail("Extra diagnostics data upload failed.");
            }

            for (int i = 0; i < filePaths.Length; i++)
            {
                var filePath = filePaths[i];
                // A path that is not an absolute URI makes the Uri constructor throw, which ends
                // the whole upload through the catch below. Non-file URIs are not uploaded but
                // still advance total progress.
                var uri = new Uri(filePath);

                if (uri.IsFile)
                {
                    var filename = Path.GetFileName(uri.LocalPath);
                    var uploadFilename = $"{datetime}-{stationName}-{filename}";

                    var uploadResult = await UploadBlobFromFileWithTrackingAsync(
                        uploadFilename,
                        filePath,
                        a => currentFileProgressSubject.OnNext(a),
                        cancellationToken);

                    if (!uploadResult.Success)
                    {
                        return ResultMessage.Fail($"Upload failed for the following file: {filename}. Please try again later.");
                    }

                    // Dividing by one more than the file count keeps the loop below 100. With 2
                    // files this gives ceil(33.3)=34, then ceil(66.7)=67, and the final 100 is
                    // sent after the loop.
                    totalProgressSubject.OnNext((int)Math.Ceiling((double)(i + 1) / (filePaths.Length + 1) * 100));
                }
                else
                {
                    totalProgressSubject.OnNext((int)Math.Ceiling((double)(i + 1) / (filePaths.Length + 1) * 100));
                }
            }

            totalProgressSubject.OnNext(100);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return ResultMessage.Fail(ex.Message);
        }

        return ResultMessage.EmptySuccess;
    }

    public override async Task<ResultMessage> UpdateConnectionsAsync(Connections connections)
    {
        var newConnectionString = connections.AzureDiagnosticsBlobStorage;

        if (newConnectionString == connectionString)
        {
            return ResultMessage.EmptySuccess;
        }

        try
        {
            // Built before any field is assigned, so a rejected connection string leaves the
            // previous client, connection string and container untouched.
            var newBlobClient = new global::Azure.Storage.Blobs.BlobServiceClient(newConnectionString);
            connectionString = newConnectionString;
            blobClient = newBlobClient;
            blobContainer = null;

            if (!this.Initialised)
            {
                Initialised = true;
            }
        }
        catch (Exception ex)
        {
            logger.Error("Error creating new DiagnosticsAzureBlobClient, staying at the current one");
            logger.Error(ex);
            return ResultMessage.Fail(ex.Message);
        }

        return ResultMessage.EmptySuccess;
    }
}
