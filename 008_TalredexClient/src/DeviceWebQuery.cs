/*
 * Fetches device state and runs an API check for the organisation currently selected in local
 * settings, going through the shared ApiClient.
 */
using Talredex.App;
using Talredex.Central;

namespace Talredex.Client;

public class DeviceWebQuery
{
    private readonly ApiClient apiClient;
    private readonly ClientAppLocalSettings settings;

    public DeviceWebQuery(ApiClient apiClient, ClientAppLocalSettings settings)
    {
        this.apiClient = apiClient;
        this.settings = settings;
    }

    /// <summary>
    /// The org code is read on every call, so a change in settings takes effect on the next request
    /// without rebuilding this object.
    /// </summary>
    public async Task<Result<IEnumerable<DeviceState>>> GetAll()
    {
        return await apiClient.GetResultAsync<IEnumerable<DeviceState>>($"api/{settings.CurrentOrgCode}/device/all");
    }

    public async Task<Result<string>> TestApi()
    {
        return await apiClient.GetResultAsync<string>($"api/{settings.CurrentOrgCode}/apitest");
    }
}
