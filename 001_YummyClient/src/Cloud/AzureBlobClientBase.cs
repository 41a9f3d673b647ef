/*
 * Wraps one Azure Blob Storage container for derived clients, and its public methods report
 * failures as ResultMessage values. The constructor parses the connection string and fixes the
 * container name. Every transfer, existence and listing method first checks Initialised, so a
 * connection string that failed to parse makes each call fail without contacting Azure. Uploads
 * and the tracked download go through CreateContainerIfNotExists, which creates the container once
 * and caches its client. The other download, existence and listing methods build a container
 * client from containerName on each call and never create the container. Where a cancellation
 * token is accepted, cancellation gets its own failure message.
 */
using Yummy.Central;
using Yummy.Logging;
using Yummy.Types;
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;

namespace Yummy.Client.Cloud;

/// <summary>
/// Generic base for all blob access for the Yummy client md
/// </summary>
public abstract class AzureBlobClientBase
{
    /// <summary>
    /// Implemented by derived clients; this class never calls it itself.
    /// </summary>
    public abstract Task<ResultMessage> UpdateConnectionsAsync(Connections connections);

    /// <summary>
    /// Has the client been initialised with a connection string
    /// </summary>
    public bool Initialised { get; protected set; }

    /// <summary>
    /// The client for Azure blob operations
    /// </summary>
    protected BlobServiceClient blobClient = null!;

    /// <summary>
    /// Client representing the container we are servicing
    /// </summary>
    protected BlobContainerClient blobContainer = null!;

    /// <summary>
    /// All blob Azure will post the name to create a table with this in lower case
    /// </summary>
    protected string containerName = null!;

    protected string connectionString = null!;

    /// <summary>
    /// Logging service
    /// </summary>
    protected readonly ILoggerFacade logger;

    // Few shortcuts so we don't need to call Azure all the time
    protected bool containerExists;

    /// <summary>
    /// A connection string that BlobServiceClient rejects does not throw here. Instead it leaves
    /// Initialised false and blobClient and connectionString unset, and every later call fails
    /// early on that flag.
    /// </summary>
    public AzureBlobClientBase(string containerName, string connectionString, string postfix, ILoggerFacade logger)
    {
        try
        {
            blobClient = new BlobServiceClient(connectionString);
            this.connectionString = connectionString;
            Initialised = true;
        }
        catch
        {
            Initialised = false;
        }

        // Only containerName is lower-cased, not the postfix, because Azure container names must
        // be lower case. For example, "Reports" with postfix "dev" gives "reportsdev".
        this.containerName = containerName.ToLower() + postfix;
        this.logger = logger;
    }

    /// <summary>
    /// Creates the container on first use and caches its client. Once containerExists is set, later
    /// calls return blobContainer without any request to Azure. This class never clears that cache.
    /// </summary>
    protected async Task<ResultMessage<BlobContainerClient>> CreateContainerIfNotExists()
    {
        if (!Initialised) return ResultMessage<BlobContainerClient>.Fail("Invalid Azure connection string, client can not operate");

        if (containerExists && blobContainer != null)
            return ResultMessage<BlobContainerClient>.Succeed(blobContainer);

        var container = blobClient.GetBlobContainerClient(containerName);

        try
        {
            // CreateIfNotExistsAsync succeeds whether the container is new or already there, so
            // the cache is set in both cases. A failure leaves it unset, and the next call tries
            // again.
            await container.CreateIfNotExistsAsync();
            this.blobContainer = container;
            this.containerExists = true;
            return ResultMessage.Succeed(blobContainer, "Container is fine");
        }
        catch (Exception e)
        {
            return ResultMessage<BlobContainerClient>.Fail($"Container creation failed: " + e.Message);
        }
    }

    /// <summary>
    /// Upload blob
    /// </summary>
    public async Task<ResultMessage> UploadBlobAsync(string blobName, byte[] content, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        // Uploads always go through CreateContainerIfNotExists, so an upload into a missing
        // container creates the container first.
        var container = await CreateContainerIfNotExists();

        if (!container.Success)
            return ResultMessage.Fail("Container issues: " + container.Message);

        var blob = container.Result.GetBlockBlobClient(blobName);

        try
        {
            // The empty check throws inside the try, so it comes back as "Upload issue: Can not
            // upload empty object" like any other upload failure.
            if (content.Length == 0)
                throw new Exception("Can not upload empty object");

            var blobHttpHeader = new BlobUploadOptions();
            await using (var stream = new MemoryStream(content) { Position = 0 })
            {
                // The nullable token chooses the overload; without a token the upload can't be
                // cancelled.
                if (cancellationToken.HasValue)
                    await blob.UploadAsync(stream, blobHttpHeader, cancellationToken.Value);
                else
                    await blob.UploadAsync(stream, blobHttpHeader);
            }

            return ResultMessage.EmptySuccess;
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage.Fail("Upload issue: " + e.Message);
        }
    }

    public async Task<ResultMessage> UploadBlobAsStringAsync(string blobName, string content, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        var container = await CreateContainerIfNotExists();

        if (!container.Success)
            return ResultMessage.Fail("Container issues: " + container.Message);

        var blob = container.Result.GetBlockBlobClient(blobName);

        try
        {
            // Length counts characters, not bytes. The text is sent as UTF-8, so "é" is one
            // character but two bytes in the blob.
            if (content.Length == 0)
                throw new Exception("Can not upload empty object");

            await using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(content)))
            {
                if (cancellationToken.HasValue)
                    await blob.UploadAsync(stream, new BlobUploadOptions(), cancellationToken.Value);
                else
                    await blob.UploadAsync(stream);
            }

            return ResultMessage.EmptySuccess;
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage.Fail("Upload issue: " + e.Message);
        }
    }

    public virtual async Task<ResultMessage> UploadBlobFromFileAsync(string blobName, string filename, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        var container = await CreateContainerIfNotExists();

        if (!container.Success)
            return ResultMessage.Fail("Container issues: " + container.Message);

        var blob = container.Result.GetBlockBlobClient(blobName);

        try
        {
            // Both checks throw inside the try, so a missing or zero-length file comes back as
            // "Upload issue: File doesn't exist" or "Upload issue: File is empty".
            if (!File.Exists(filename))
                throw new Exception("File doesn't exist");

            if (new FileInfo(filename).Length == 0)
                throw new Exception("File is empty");

            await using (var stream = new FileStream(filename, FileMode.Open))
            {
                if (cancellationToken.HasValue)
                    await blob.UploadAsync(stream, new BlobUploadOptions(), cancellationToken.Value);
                else
                    await blob.UploadAsync(stream);
            }

            return ResultMessage.EmptySuccess;
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage.Fail("Upload issue: " + e.Message);
        }
    }

    public virtual async Task<ResultMessage> UploadBlobFromFileWithTrackingAsync(string blobName, string filename, Action<int> progressHandler, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        var container = await CreateContainerIfNotExists();

        if (!container.Success)
            return ResultMessage.Fail("Container issues: " + container.Message);

        var blobContainer = container.Result;

        try
        {
            if (!File.Exists(filename)) throw new Exception("File doesn't exist");
            var fileInfo = new FileInfo(filename);
            if (fileInfo.Length == 0) throw new Exception("File is empty");

            // Blob destination
            var blob = blobContainer.GetBlockBlobClient(blobName);

            // Create a file stream from the file we are attempting to upload
            var _ = new FileInfo(filename);
            // FileShare.None denies any other open of the file, including by writers, while the
            // upload runs.
            await using var saveStream = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.None);

            // Progress<T> posts each report through the synchronization context captured when it
            // is created, so progressHandler may run on that context rather than on the upload's
            // thread.
            var progress = new Progress<long>(bytesTransferred =>
            {
                // Turns bytes sent into a whole percentage by truncating. For example, 512 of
                // 2,048 bytes reports 25, and 2,047 of 2,048 reports 99. The file was checked to
                // be non-empty above, so the divisor is never zero here.
                progressHandler.Invoke((int)(bytesTransferred * 100.0 / fileInfo.Length));
            });

            var uploadOptions = new BlobUploadOptions { ProgressHandler = progress };

            if (cancellationToken.HasValue)
                await blob.UploadAsync(saveStream, uploadOptions, cancellationToken.Value);
            else
                await blob.UploadAsync(saveStream, uploadOptions);

            return ResultMessage.EmptySuccess;
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation has been cancelled by the user");
        }
        catch (Exception exception)
        {
            return ResultMessage.Fail(exception.Message);
        }
    }

    public async Task<ResultMessage<bool>> BlobExistsAsync(string blobName)
    {
        if (!Initialised) return ResultMessage<bool>.Fail("Invalid Azure connection string, client can not operate");

        // Unlike uploads, this builds the container client straight from containerName and does
        // not create the container.
        var blob = blobClient.GetBlobContainerClient(containerName).GetBlockBlobClient(blobName);

        try
        {
            var exists = await blob.ExistsAsync();
            return ResultMessage<bool>.Succeed(exists.Value);
        }
        catch (Exception e)
        {
            return ResultMessage<bool>.Fail(e.Message);
        }
    }

    public async Task<ResultMessage<byte[]>> DownloadBlobAsync(string blobName, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage<byte[]>.Fail("Invalid Azure connection string, client can not operate");

        // A missing blob or container makes DownloadToAsync throw, and that becomes a failed
        // result carrying the storage error message.
        var blob = blobClient.GetBlobContainerClient(containerName).GetBlockBlobClient(blobName);

        try
        {
            byte[] res;
            await using (var memStream = new MemoryStream())
            {
                if (cancellationToken.HasValue)
                    await blob.DownloadToAsync(memStream, cancellationToken.Value);
                else
                    await blob.DownloadToAsync(memStream);

                // The bytes are copied out before the stream is disposed at the end of the using
                // block.
                res = memStream.ToArray();
            }

            return ResultMessage<byte[]>.Succeed(res);
        }
        catch (OperationCanceledException)
        {
            return ResultMessage<byte[]>.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage<byte[]>.Fail(e.Message);
        }
    }

    public async Task<ResultMessage<string>> DownloadBlobAsTextAsync(string blobName, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage<string>.Fail("Invalid Azure connection string, client can not operate");

        var blob = blobClient.GetBlobContainerClient(containerName).GetBlockBlobClient(blobName);

        try
        {
            await using var stream = new MemoryStream();
            if (cancellationToken.HasValue)
                await blob.DownloadToAsync(stream, cancellationToken.Value);
            else
                await blob.DownloadToAsync(stream);

            // Decodes with UTF-8, the same encoding UploadBlobAsStringAsync writes with.
            return ResultMessage<string>.Succeed(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        }
        catch (OperationCanceledException)
        {
            return ResultMessage<string>.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage<string>.Fail(e.Message);
        }
    }

    public virtual async Task<ResultMessage> DownloadToFileAsync(string filename, string blobName, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        var blob = blobClient.GetBlobContainerClient(containerName).GetBlockBlobClient(blobName);

        try
        {
            // Create truncates an existing file, so no old trailing bytes remain after the blob.
            await using var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);
            if (cancellationToken.HasValue)
                await blob.DownloadToAsync(stream, cancellationToken.Value);
            else
                await blob.DownloadToAsync(stream);

            return ResultMessage.EmptySuccess;
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation was cancelled by the user");
        }
        catch (Exception e)
        {
            return ResultMessage.Fail(e.Message);
        }
    }

    public virtual async Task<ResultMessage> DownloadToFileWithTrackingAsync(string filename, string blobName, Action<int> progressHandler, CancellationToken? cancellationToken = default)
    {
        if (!Initialised) return ResultMessage.Fail("Invalid Azure connection string, client can not operate");

        // Unlike the other download methods, this one goes through CreateContainerIfNotExists, so
        // a missing container is created first.
        var container = await CreateContainerIfNotExists();

        if (!container.Success)
            return ResultMessage.Fail("Container issues: " + container.Message);

        var blobContainer = container.Result;

        bool downloaded = false;
        try
        {
            // These checks throw, and the final catch returns the messages, so a missing blob
            // gives "File is not available".
            if (!await blobContainer.ExistsAsync())
                throw new Exception("Cloud container does not exist");

            var blob = blobContainer.GetBlockBlobClient(blobName);
            if (!await blob.ExistsAsync())
                throw new Exception("File is not available");

            var properties = await blob.GetPropertiesAsync();

            long offset = 0;
            // Each pass asks for a range of 1,024,000 bytes.
            long bufflength = 1024000;

            var length = properties.Value.ContentLength;
            var fileInfo = new FileInfo(filename);

            // A local file whose size equals the blob's size counts as already complete, and
            // nothing more is downloaded.
            if (fileInfo.Exists && fileInfo.Length == length)
                return ResultMessage.EmptySuccess;

            // Downloads in chunks that resume across calls. Each pass reopens the file in Append
            // mode and takes its current length as the next offset, so a partial file left by an
            // earlier cancelled or failed call carries on from where it stopped. Take a
            // 2,500,000-byte blob with no local file: passes start at 0, 1,024,000 and 2,048,000
            // and report 0, 40 and 81 percent. The loop stops once 2,048,000 + 1,024,000 reaches
            // the length, and it never reports 100 itself.
            do
            {
                cancellationToken?.ThrowIfCancellationRequested();

                // The percentage uses the offset from the previous pass, so the first report is 0
                // even when a partial file already exists.
                int percentstatus = (int)(offset * 100 / length);
                progressHandler.Invoke(percentstatus);

                await using (var saveStream = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    // Append mode puts the stream at the end of the file, so Position equals the
                    // bytes already saved.
                    offset = saveStream.Position;

                    var range = new HttpRange(offset, bufflength);
                    var res = await blob.DownloadAsync(range);
                    var stream = res.Value.Content;

                    stream.Seek(0, SeekOrigin.Begin);
                    await stream.CopyToAsync(saveStream);

                    // Completion is decided from the end of the requested range, not from the
                    // number of bytes received.
                    if (offset + bufflength >= length)
                        downloaded = true;
                }
            }
            while (!downloaded);
        }
        catch (OperationCanceledException)
        {
            return ResultMessage.Fail("Operation has been cancelled by the user");
        }
        catch (Exception exception)
        {
            return ResultMessage.Fail(exception.Message);
        }

        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// Gathers every blob name in the container, across pages, into one list. The outer loop
    /// restarts paging from the last page's continuation token and ends only when that token is the
    /// empty string. Any exception, including a missing container, gives the fixed message
    /// "Couldn't obtain the list" with no detail.
    /// </summary>
    public async Task<ResultMessage<List<string>>> ListAllRecordsAsync(bool useFlatListing = true)
    {
        if (!Initialised) return ResultMessage<List<string>>.Fail("Invalid Azure connection string, client can not operate");

        var container = blobClient.GetBlobContainerClient(containerName);
        string? continuationToken = null;

        List<string> record = [];

        try
        {
            do
            {
                var resultSegment = container.GetBlobs().AsPages(continuationToken);

                foreach (var blobPage in resultSegment)
                {
                    foreach (var blobItem in blobPage.Values)
                    {
                        record.Add(blobItem.Name);
                    }

                    continuationToken = blobPage.ContinuationToken;
                    Console.WriteLine();
                }
            }
            while (continuationToken != string.Empty);
        }
        catch
        {
            return ResultMessage<List<string>>.Fail("Couldn't obtain the list");
        }

        return ResultMessage<List<string>>.Succeed(record);
    }
}
