using Yummy.App;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Picking;

/// <summary>
/// Reads single pick records and worker-day transfer previews from the server through
/// <see cref="YummyWebApiClient"/>. Failures come back as failed results, not exceptions.
/// </summary>
public class PickRecordWebQuery
{
    private const string path = "pickrecords";
    private readonly YummyWebApiClient webapi;
    private readonly ILoggerFacade logger;

    public PickRecordWebQuery(YummyWebApiClient apiClient, ILoggerFacade logger)
    {
        this.webapi = apiClient;
        this.logger = logger;
    }

    /// <summary>
    /// The stored pick record with the given id, as the server holds it now.
    /// </summary>
    public async Task<ResultMessage<PickRecord>> GetOne(int pickRecordId)
    {
        try
        {
            return await webapi.GetExpectResultMessageAsync<PickRecord>($"{path}/{pickRecordId}", SerializationMethod.JsonCamelCase);
        }
        catch (Exception e)
        {
            logger.Error(e);
            return ResultMessage<PickRecord>.Fail(e.Message);
        }
    }

    /// <summary>
    /// The pick and time records of one worker in one session on one day, which a
    /// <see cref="TransferPickingWorkerDayCommand"/> for the same values would move.
    /// </summary>
    public async Task<ResultMessage<PickingWorkerDayTransferPreview>> GetWorkerDayTransferPreviewAsync(int sessionId, DateTime workDate, int sourceEmployeeId)
    {
        try
        {
            return await webapi.GetExpectResultMessageAsync<PickingWorkerDayTransferPreview>($"{path}/transferpreview/{sessionId}/{workDate:yyyy-MM-dd}/{sourceEmployeeId}", SerializationMethod.JsonCamelCase);
        }
        catch (Exception e)
        {
            logger.Error(e);
            return ResultMessage<PickingWorkerDayTransferPreview>.Fail(e.Message);
        }
    }
}
