/*
 * Reads and changes AWOL mute rules through the farm API client held by the host state's runtime.
 * Each method first checks that a client exists, then calls a "dashboard/awol/mute-rules" endpoint
 * with a timeout argument of 10. A missing client, a failed response or any exception becomes
 * empty preferences or a failed command result rather than an exception reaching the caller.
 * Caught exceptions are logged.
 */
using NorraRel.Farm.Contracts;
using Yummy.Dashboard;
using Yummy.Logging;

namespace ZensaRix.Blazor;

#nullable enable

public sealed class FmsAwolSuppressionManagementService : IAwolSuppressionManagementService
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;

    public FmsAwolSuppressionManagementService(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    public async Task<AwolSuppressionPreferences> GetPreferencesAsync(
        Talredex.Central.OrgSumm organisation,
        CancellationToken cancellationToken = default)
    {
        // Runtime is read on every call, so the client in place at that moment is used rather than
        // one captured at construction.
        var api = hostState.Runtime;
        if (api.ApiClient == null)
        {
            return AwolSuppressionPreferences.Empty;
        }

        try
        {
            // A null response body is treated the same as having no mute rules.
            return await api.ApiClient.GetSystemTextJsonAsync<AwolSuppressionPreferences>(
                       "dashboard/awol/mute-rules",
                       10)
                   ?? AwolSuppressionPreferences.Empty;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return AwolSuppressionPreferences.Empty;
        }
    }

    public async Task<AwolSuppressionCommandResult> CreateRuleAsync(
        Talredex.Central.OrgSumm organisation,
        AwolCreateSuppressionRuleRequest request,
        CancellationToken cancellationToken = default)
    {
        var api = hostState.Runtime;
        if (api.ApiClient == null)
        {
            return AwolSuppressionCommandResult.Fail("Farm API is not connected.");
        }

        try
        {
            var result = await api.ApiClient.PostAsync<object>(
                "dashboard/awol/mute-rules",
                CreateWireRequest(request),
                cancellationToken,
                10);
            // The API's success flag picks the outcome; when a failure carries no message, a
            // default failure text is used instead.
            return result.Success
                ? AwolSuppressionCommandResult.Ok("AWOL mute saved.")
                : AwolSuppressionCommandResult.Fail(result.Message ?? "AWOL mute was not saved.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            // The exception's own message becomes the failure text returned to the caller.
            return AwolSuppressionCommandResult.Fail(ex.Message);
        }
    }

    /// <summary>
    /// Builds an anonymous body whose properties keep the request's field names. StartsOn is sent
    /// as a year-month-day string with no time part, and a null start stays null.
    /// </summary>
    private static object CreateWireRequest(AwolCreateSuppressionRuleRequest request)
    {
        return new
        {
            request.Scope,
            request.ContractorId,
            request.EmployeeId,
            request.Reason,
            StartsOn = request.StartsOn?.ToString("yyyy-MM-dd"),
            request.SourceOrgCode,
            request.IsSourceScoped,
            request.Region,
            request.IsRegionScoped
        };
    }

    public async Task<AwolSuppressionCommandResult> UnmuteRuleAsync(
        Talredex.Central.OrgSumm organisation,
        Guid ruleId,
        CancellationToken cancellationToken = default)
    {
        var api = hostState.Runtime;
        if (api.ApiClient == null)
        {
            return AwolSuppressionCommandResult.Fail("Farm API is not connected.");
        }

        try
        {
            // The rule id goes into the path in Guid's default hyphenated form, and an empty
            // object is posted as the body.
            var result = await api.ApiClient.PostAsync<object>(
                $"dashboard/awol/mute-rules/{ruleId}/unmute",
                new { },
                cancellationToken,
                10);
            return result.Success
                ? AwolSuppressionCommandResult.Ok("AWOL mute removed.")
                : AwolSuppressionCommandResult.Fail(result.Message ?? "AWOL mute was not removed.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return AwolSuppressionCommandResult.Fail(ex.Message);
        }
    }
}
