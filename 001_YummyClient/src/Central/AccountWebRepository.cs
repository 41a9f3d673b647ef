/*
 * Implements the account repository over the web API. GetCurrentUserAsync asks the "user/current"
 * endpoint for a YummyUser, passing a timeout of 30, and returns the wrapped result.
 */
using Talredex;
using Yummy.Logging;
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Client.Central;

public class AccountWebRepository : IAccountRepository
{
    private readonly YummyWebApiClient apiClient;
    private readonly ILoggerFacade logger;

    public AccountWebRepository(YummyWebApiClient apiClient, ILoggerFacade logger)
    {
        this.apiClient = apiClient;
        this.logger = logger;
    }

    public async Task<ResultMessage<YummyUser>> GetCurrentUserAsync()
        => await apiClient.GetResultMessageAsync<YummyUser>($"user/current", timeout: 30);
}
