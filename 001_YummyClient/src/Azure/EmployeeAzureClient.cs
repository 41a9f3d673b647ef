using Talredex;
using Yummy.Central;
using Yummy.Employees;
using Yummy.Client.Cloud;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.Azure;

/// <summary>
/// Employee photos in the organisation's photo blob storage: one blob per employee and image size,
/// named by the employee id and the size's postfix ("31.jpg", "31-thumbnail.jpg"); the face is the
/// thumbnail that the photo pages upload. It stores each uploaded
/// photo sent on the message stream.
/// </summary>
public class EmployeeAzureClient : AzureBlobClientBase, IAsyncMessageConsumer<UploadEmployeePhotoOperation>
{
    public EmployeeAzureClient(string connectionString, string organisationCode, ILoggerFacade logger)
        : base(organisationCode, connectionString, "-photos", logger)
    {
    }

    public static string PhotoBlobName(int employeeId, ImageSize size) => $"{employeeId}{ImageSizeUtils.ImageSizePostfix[size]}.jpg";

    public Task<ResultMessage<byte[]>> DownloadPhoto(int employeeId, ImageSize size) => DownloadBlobAsync(PhotoBlobName(employeeId, size));

    public Task<ResultMessage<byte[]>> GetFace(int employeeId) => DownloadPhoto(employeeId, ImageSize.Thumbnail);

    public Task<ResultMessage<byte[]>> GetPhoto(int employeeId) => DownloadPhoto(employeeId, ImageSize.HD);

    /// <summary>
    /// A failed upload throws, so the send that carried the photo reports the failure.
    /// </summary>
    public async Task ConsumeAsync(IEnvelope<UploadEmployeePhotoOperation> message)
    {
        var stored = await UploadBlobAsync(PhotoBlobName(message.TBody.EmployeeId, message.TBody.Size), message.TBody.Blob);
        if (!stored.Success) throw new InvalidOperationException(stored.Message);
    }

    public override Task<ResultMessage> UpdateConnectionsAsync(Connections connections)
    {
        var newConnectionString = connections.Get(ConnectionKeys.AzurePhotoBlobStorage);
        if (newConnectionString == connectionString)
        {
            return Task.FromResult(ResultMessage.EmptySuccess);
        }
        try
        {
            var newBlobClient = new global::Azure.Storage.Blobs.BlobServiceClient(newConnectionString);
            connectionString = newConnectionString!;
            blobClient = newBlobClient;
            blobContainer = null!;
            containerExists = false;
            Initialised = true;
            return Task.FromResult(ResultMessage.EmptySuccess);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return Task.FromResult(ResultMessage.Fail(ex.Message));
        }
    }
}
