/*
 * Sends command messages to the API by wrapping each one in a postcard stamped with an
 * organisation code, a device id and the current local time, then posting it through ApiClient.
 * Instance methods read the org code and device id from the context at each call and delegate to
 * static versions that take them explicitly. Direct commands go to "command" and return a
 * CommandResult. Queued commands go to "command/queue" and return a plain Result, and
 * GetQueueStatus reads their progress by message id.
 */
using System;
using System.Threading.Tasks;

namespace Talredex.Client;

public class Commander
{
    readonly ApiClient apiClient;
    readonly IClientCommandContext appInfo;
    public ApiClient ApiClient => apiClient;

    public Commander(ApiClient apiClient, IClientCommandContext appInfo)
    {
        this.apiClient = apiClient;
        this.appInfo = appInfo;
    }

    // Convenience method
    public async Task<CommandResult> Post<T>(T cmd) where T : IMessage
    {
        return await PostStatic<T>(cmd, apiClient, appInfo.CurrentOrgCode, appInfo.Device.DeviceId);
    }

    // Queue convenience method
    public async Task<Result> Queue<T>(T cmd) where T : IQueuedCommand
    {
        return await QueueStatic<T>(cmd, apiClient, appInfo.CurrentOrgCode, appInfo.Device.DeviceId);
    }

    // Convenience method
    public IPostcard<T> Stamp<T>(T cmd) where T : IMessage
    {
        // Stamps the command without sending it, so a caller can keep the card and post or queue
        // it later with PostACard or QueueACard; the timestamp is taken now, not at send time.
        return Postcard.Create<T>(cmd, appInfo.CurrentOrgCode, appInfo.Device.DeviceId, DateTimeOffset.Now);
    }

    // Convenience method
    public async Task<CommandResult> PostACard<T>(IPostcard<T> card) where T : IMessage
    {
        return await PostStaticCard<T>(card, apiClient);
    }

    // Convenience method
    public async Task<Result> QueueACard<T>(IPostcard<T> card) where T : IQueuedCommand
    {
        return await QueueStaticCard<T>(card, apiClient);
    }

    public Task<Result<QueuedCommandStatus>> GetQueueStatus(Guid messageGuid)
    {
        return apiClient.GetResultAsync<QueuedCommandStatus>($"command/status/{messageGuid}");
    }

    // A static version of commander
    public static Task<CommandResult> PostStatic<T>(T cmd, ApiClient apiClient, string orgCode, Guid deviceId) where T : IMessage
    {
        return PostStaticCard<T>(Postcard.Create<T>(cmd, orgCode, deviceId, DateTimeOffset.Now), apiClient);
    }

    // A static version of commander
    public static Task<Result> QueueStatic<T>(T cmd, ApiClient apiClient, string orgCode, Guid deviceId) where T : IQueuedCommand
    {
        return QueueStaticCard<T>(Postcard.Create<T>(cmd, orgCode, deviceId, DateTimeOffset.Now), apiClient);
    }

    public static async Task<CommandResult> PostStaticCard<T>(IPostcard<T> card, ApiClient apiClient) where T : IMessage
    {
        return await apiClient.PostExpectCommandResult<IPostcard<T>>($"command", card);
    }

    public static async Task<Result> QueueStaticCard<T>(IPostcard<T> card, ApiClient apiClient) where T : IQueuedCommand
    {
        return await apiClient.PostExpectResult<IPostcard<T>>($"command/queue", card);
    }

}
