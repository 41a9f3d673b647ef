/*
 * Forwards each employment workspace request from the Blazor UI to the loaded farm server and
 * turns every outcome into a payload that the caller can display. Each method reads the API client
 * from the shared host state and, if it is null, returns a placeholder payload carrying "No farm
 * is loaded.". Otherwise it calls a fixed endpoint under people/employment. GET calls replace a
 * null deserialised body with a placeholder, and POST calls check the result's SuccessWithValue
 * flag and otherwise pass on the server's message. Exceptions from the call are logged and become
 * a placeholder with a "could not reach the server" message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using NorraRel.Farm.Contracts;
using Yummy.Client;
using Yummy.Employees.Employment;
using Yummy.Logging;
using Yummy.Serialisation;

namespace ZensaRix.Blazor;

/// <summary>
/// Supplies reviewed employment workspace state from the existing farm server.
/// </summary>
public sealed class FmsEmploymentWorkspaceSource : IEmploymentWorkspaceSource
{
    /// <summary>
    /// Shared host state. The client is read from its Runtime at the start of every call instead of
    /// being cached here, so a farm loaded or unloaded after construction changes what the next
    /// call does.
    /// </summary>
    private readonly FmsBlazorHostState hostState;
    /// <summary>
    /// Receives each exception caught around a server call before the exception is replaced by a
    /// fixed status text.
    /// </summary>
    private readonly ILoggerFacade logger;

    /// <summary>
    /// Creates the FMS workspace source.
    /// </summary>
    /// <param name="hostState">Current farm host state.</param>
    /// <param name="logger">Application logger.</param>
    public FmsEmploymentWorkspaceSource(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    /// <inheritdoc />
    public async Task<HostAllocationOptionsPayload> GetHostAllocationOptionsAsync(CancellationToken cancellationToken = default)
    {
        // A null client means no farm is loaded, so the method returns an empty host list with a
        // message and makes no request.
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new HostAllocationOptionsPayload(Array.Empty<HostAllocationHostOption>(), "No farm is loaded.", null);
        try
        {
            // A null body is treated as a failure and replaced by an empty payload, so every
            // return path in this method yields a non-null value.
            return await client.GetSystemTextJsonAsync<HostAllocationOptionsPayload>("people/employment/host-allocation/options", 60)
                ?? new HostAllocationOptionsPayload(Array.Empty<HostAllocationHostOption>(), "The server returned no Host allocation options.", null);
        }
        catch (Exception ex)
        {
            // The log entry is the only place the exception detail goes, because the returned
            // payload holds a fixed text.
            logger.Error(ex);
            return new HostAllocationOptionsPayload(Array.Empty<HostAllocationHostOption>(), "The Host allocation options could not reach the server.", null);
        }
    }

    /// <inheritdoc />
    public async Task<HostAllocationCohortPayload> GetHostAllocationCohortAsync(
        HostAllocationCohortRequest request,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        // Every placeholder from this method copies request.From and stamps DateTime.Today, so the
        // screen keeps the requested start date even when nothing was fetched.
        if (client is null)
            return new HostAllocationCohortPayload(Array.Empty<HostAllocationCandidate>(), request.From, DateTime.Today, "No farm is loaded.");
        try
        {
            // Posts the request serialised with System.Text.Json and passes a timeout argument of
            // 120, twice the value used by the options call.
            var result = await client.PostAsync<HostAllocationCohortRequest, HostAllocationCohortPayload>(
                "people/employment/host-allocation/cohort",
                request,
                SerializationMethod.SystemTextJson,
                timeout: 120);
            // Result is used only when SuccessWithValue is true. Otherwise the server's Message
            // becomes the placeholder's message, and it is passed through even if null.
            return result.SuccessWithValue
                ? result.Result!
                : new HostAllocationCohortPayload(Array.Empty<HostAllocationCandidate>(), request.From, DateTime.Today, result.Message);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new HostAllocationCohortPayload(Array.Empty<HostAllocationCandidate>(), request.From, DateTime.Today, "The Host allocation scan could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<HostAllocationPreviewPayload> PreviewHostAllocationAsync(
        HostAllocationPreviewRequest request,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        // request.Cohort is read on every path, including before the try block, so request and its
        // Cohort must be non-null for any payload to be built.
        if (client is null)
            return new HostAllocationPreviewPayload(string.Empty, request.Cohort.TargetHostOrganisationCode, Array.Empty<HostAllocationPreviewItem>(), "No farm is loaded.");
        try
        {
            var result = await client.PostAsync<HostAllocationPreviewRequest, HostAllocationPreviewPayload>(
                "people/employment/host-allocation/preview",
                request,
                SerializationMethod.SystemTextJson,
                timeout: 120);
            // This uses the same success gate as the cohort call. On failure the first string is
            // left empty and the target host code is copied from the request's cohort.
            return result.SuccessWithValue
                ? result.Result!
                : new HostAllocationPreviewPayload(string.Empty, request.Cohort.TargetHostOrganisationCode, Array.Empty<HostAllocationPreviewItem>(), result.Message);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new HostAllocationPreviewPayload(string.Empty, request.Cohort.TargetHostOrganisationCode, Array.Empty<HostAllocationPreviewItem>(), "The Host allocation preview could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<HostAllocationHomeGapCountsPayload> GetHomeGapCountsAsync(
        DateTime from,
        CancellationToken cancellationToken = default)
    {
        // The placeholders here carry no host code, only an empty count list, today's date and a
        // message.
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new HostAllocationHomeGapCountsPayload(Array.Empty<HostAllocationHomeGapCount>(), DateTime.Today, "No farm is loaded.");
        try
        {
            // The start date is formatted as yyyy-MM-dd into the query string. This count scan
            // gets the largest timeout argument of any call in the class, 180.
            return await client.GetSystemTextJsonAsync<HostAllocationHomeGapCountsPayload>(
                $"people/employment/host-allocation/home-gaps/counts?from={from:yyyy-MM-dd}", 180)
                ?? new HostAllocationHomeGapCountsPayload(Array.Empty<HostAllocationHomeGapCount>(), DateTime.Today, "The server returned no Home-gap counts.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new HostAllocationHomeGapCountsPayload(Array.Empty<HostAllocationHomeGapCount>(), DateTime.Today, "The Home-gap count scan could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<HostAllocationHomeGapScanPayload> ScanHomeGapsAsync(
        string hostOrganisationCode,
        DateTime from,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new HostAllocationHomeGapScanPayload(hostOrganisationCode, Array.Empty<HostAllocationHomeGap>(), DateTime.Today, "No farm is loaded.");
        try
        {
            // Uri.EscapeDataString keeps the host code inside a single path segment. For example,
            // a code "AB/1" is sent as "AB%2F1", so a slash or space cannot split the route.
            return await client.GetSystemTextJsonAsync<HostAllocationHomeGapScanPayload>(
                $"people/employment/host-allocation/home-gaps/{Uri.EscapeDataString(hostOrganisationCode)}?from={from:yyyy-MM-dd}", 120)
                ?? new HostAllocationHomeGapScanPayload(hostOrganisationCode, Array.Empty<HostAllocationHomeGap>(), DateTime.Today, "The server returned no Home-gap scan.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new HostAllocationHomeGapScanPayload(hostOrganisationCode, Array.Empty<HostAllocationHomeGap>(), DateTime.Today, "The selected Host scan could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<HostAllocationReversePreviewPayload> PreviewReverseAllocationAsync(
        HostAllocationReversePreviewRequest request,
        CancellationToken cancellationToken = default)
    {
        // Every fallback payload copies request.HostOrganisationCode, so the caller can still tell
        // which host's reverse preview failed.
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new HostAllocationReversePreviewPayload(string.Empty, request.HostOrganisationCode, Array.Empty<HostAllocationReversePreviewItem>(), "No farm is loaded.");
        try
        {
            // Posts to home-gaps/preview with the same 120 timeout argument as the other host
            // allocation posts.
            var result = await client.PostAsync<HostAllocationReversePreviewRequest, HostAllocationReversePreviewPayload>(
                "people/employment/host-allocation/home-gaps/preview",
                request,
                SerializationMethod.SystemTextJson,
                timeout: 120);
            return result.SuccessWithValue
                ? result.Result!
                : new HostAllocationReversePreviewPayload(string.Empty, request.HostOrganisationCode, Array.Empty<HostAllocationReversePreviewItem>(), result.Message);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new HostAllocationReversePreviewPayload(string.Empty, request.HostOrganisationCode, Array.Empty<HostAllocationReversePreviewItem>(), "The reverse allocation preview could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentBulkOptionsPayload> GetBulkOptionsAsync(CancellationToken cancellationToken = default)
    {
        // Without a farm, the bulk options list is empty and only the message is set.
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentBulkOptionsPayload(Array.Empty<EmploymentBulkContractorOption>(), "No farm is loaded.");
        try
        {
            return await client.GetSystemTextJsonAsync<EmploymentBulkOptionsPayload>(
                "people/employment/bulk/options", 60)
                ?? new EmploymentBulkOptionsPayload(Array.Empty<EmploymentBulkContractorOption>(), "The server returned no bulk employment options.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentBulkOptionsPayload(Array.Empty<EmploymentBulkContractorOption>(), "The bulk employment options could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentBulkCandidatesPayload> GetBulkCandidatesAsync(
        EmploymentBulkCohort cohort,
        DateTime from,
        int? sourceContractorId,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentBulkCandidatesPayload(Array.Empty<EmploymentBulkCandidate>(), "No farm is loaded.");
        // The path is built before the try block. A null sourceContractorId interpolates as an
        // empty string, giving "sourceContractorId=" with no value, and the date uses yyyy-MM-dd.
        var path = $"people/employment/bulk/candidates?cohort={cohort}&from={from:yyyy-MM-dd}&sourceContractorId={sourceContractorId}";
        try
        {
            return await client.GetSystemTextJsonAsync<EmploymentBulkCandidatesPayload>(path, 60)
                ?? new EmploymentBulkCandidatesPayload(Array.Empty<EmploymentBulkCandidate>(), "The server returned no bulk employment candidates.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentBulkCandidatesPayload(Array.Empty<EmploymentBulkCandidate>(), "The bulk employment candidate query could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentConditionsCandidatesPayload> GetConditionsCandidatesAsync(
        DateTime periodFrom,
        DateTime periodThrough,
        DateTime effectiveDate,
        int? sourceContractorId,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentConditionsCandidatesPayload(
                Array.Empty<EmploymentConditionsCandidate>(), periodFrom, periodThrough, effectiveDate, "No farm is loaded.");
        // All three dates use yyyy-MM-dd. Every placeholder below copies periodFrom, periodThrough
        // and effectiveDate, so the caller keeps the requested window when the query fails.
        var path =
            $"people/employment/bulk/conditions/candidates?periodFrom={periodFrom:yyyy-MM-dd}&periodThrough={periodThrough:yyyy-MM-dd}&effectiveDate={effectiveDate:yyyy-MM-dd}&sourceContractorId={sourceContractorId}";
        try
        {
            return await client.GetSystemTextJsonAsync<EmploymentConditionsCandidatesPayload>(path, 60)
                   ?? new EmploymentConditionsCandidatesPayload(
                        Array.Empty<EmploymentConditionsCandidate>(),
                        periodFrom,
                        periodThrough,
                        effectiveDate,
                        "The server returned no employment conditions candidates.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentConditionsCandidatesPayload(
                Array.Empty<EmploymentConditionsCandidate>(),
                periodFrom,
                periodThrough,
                effectiveDate,
                "The employment conditions query could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentBulkPreviewPayload> PreviewBulkTransitionAsync(
        EmploymentBulkPreviewRequest request,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentBulkPreviewPayload(Array.Empty<EmploymentBulkPreviewItem>(), "No farm is loaded.");
        try
        {
            var result = await client.PostAsync<EmploymentBulkPreviewRequest, EmploymentBulkPreviewPayload>(
                "people/employment/bulk/preview", request, SerializationMethod.SystemTextJson, timeout: 60);
            // Unlike the host allocation posts, a null Message is replaced by a fixed text here.
            // The termination and conditions previews do the same, so their failure placeholders
            // always hold a message.
            return result.SuccessWithValue
                ? result.Result!
                : new EmploymentBulkPreviewPayload(Array.Empty<EmploymentBulkPreviewItem>(), result.Message ?? "The employment preview failed.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentBulkPreviewPayload(Array.Empty<EmploymentBulkPreviewItem>(), "The employment preview could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentTerminationPreviewPayload> PreviewTerminationAsync(
        EmploymentTerminationPreviewRequest request,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentTerminationPreviewPayload(
                Array.Empty<EmploymentTerminationPreviewItem>(), "No farm is loaded.");
        try
        {
            var result = await client.PostAsync<EmploymentTerminationPreviewRequest, EmploymentTerminationPreviewPayload>(
                "people/employment/bulk/termination/preview", request,
                SerializationMethod.SystemTextJson, timeout: 60);
            // A failed or valueless result yields an empty item list, with the server's message or
            // a fixed fallback text.
            return result.SuccessWithValue
                ? result.Result!
                : new EmploymentTerminationPreviewPayload(
                    Array.Empty<EmploymentTerminationPreviewItem>(),
                    result.Message ?? "The termination preview failed.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentTerminationPreviewPayload(
                Array.Empty<EmploymentTerminationPreviewItem>(),
                "The termination preview could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentConditionsPreviewPayload> PreviewConditionsAsync(
        EmploymentConditionsPreviewRequest request,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentConditionsPreviewPayload(
                Array.Empty<EmploymentConditionsPreviewItem>(), "No farm is loaded.");
        try
        {
            var result = await client.PostAsync<EmploymentConditionsPreviewRequest, EmploymentConditionsPreviewPayload>(
                "people/employment/bulk/conditions/preview", request,
                SerializationMethod.SystemTextJson, timeout: 60);
            // This follows the same rule as the termination preview: use Result only on
            // SuccessWithValue, otherwise keep Message or a fixed text.
            return result.SuccessWithValue
                ? result.Result!
                : new EmploymentConditionsPreviewPayload(
                    Array.Empty<EmploymentConditionsPreviewItem>(),
                    result.Message ?? "The conditions preview failed.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentConditionsPreviewPayload(
                Array.Empty<EmploymentConditionsPreviewItem>(),
                "The conditions preview could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentWorkspaceEmployeeSearchPayload> SearchEmployeesAsync(
        string search,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
            return new EmploymentWorkspaceEmployeeSearchPayload(Array.Empty<EmploymentWorkspaceEmployeeOption>(), "No farm is loaded.");
        // A null search becomes an empty string and sends "search=". Escaping stops '&' or '='
        // from starting a new parameter; for example, "a&b" is sent as "a%26b".
        var path = "people/employment/employees?search=" + Uri.EscapeDataString(search ?? string.Empty);
        try
        {
            return await client.GetSystemTextJsonAsync<EmploymentWorkspaceEmployeeSearchPayload>(path, 60)
                ?? new EmploymentWorkspaceEmployeeSearchPayload(Array.Empty<EmploymentWorkspaceEmployeeOption>(), "The server returned no employee search result.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new EmploymentWorkspaceEmployeeSearchPayload(Array.Empty<EmploymentWorkspaceEmployeeOption>(), "The employment employee search could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmploymentWorkspaceDetailPayload> GetEmployeeAsync(
        int employeeId,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        // Every non-server result from this method comes from Failure, so the requested employee
        // id survives in the placeholder.
        if (client is null)
            return Failure(employeeId, "No farm is loaded.");
        try
        {
            // The employee id goes into the route as a plain integer, so it needs no escaping.
            return await client.GetSystemTextJsonAsync<EmploymentWorkspaceDetailPayload>(
                $"people/employment/employees/{employeeId}", 60)
                ?? Failure(employeeId, "The server returned no employment detail.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return Failure(employeeId, "The employment detail query could not reach the server.");
        }
    }

    /// <inheritdoc />
    public async Task<EmployeeEmploymentDeepScanPayload> DeepScanEmployeeAsync(
        int employeeId,
        CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null)
        {
            // The placeholder detail is wrapped in a deep scan payload that reuses its
            // StatusMessage, so the detail and the scan report the same text. The scan is stamped
            // with DateTimeOffset.Now.
            var failure = Failure(employeeId, "No farm is loaded.");
            return new EmployeeEmploymentDeepScanPayload(
                failure,
                Array.Empty<EmployeeEmploymentHostScan>(),
                DateTimeOffset.Now,
                failure.StatusMessage);
        }
        try
        {
            // A null body gets the same fallback text in both the wrapped detail and the scan
            // payload.
            return await client.GetSystemTextJsonAsync<EmployeeEmploymentDeepScanPayload>(
                $"people/employment/employees/{employeeId}/deep-scan", 60)
                ?? new EmployeeEmploymentDeepScanPayload(
                    Failure(employeeId, "The server returned no deep scan result."),
                    Array.Empty<EmployeeEmploymentHostScan>(),
                    DateTimeOffset.Now,
                    "The server returned no deep scan result.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            // Built the same way as the no-farm branch, but with the unreachable-server text.
            var failure = Failure(employeeId, "The employee conditions scan could not reach the server.");
            return new EmployeeEmploymentDeepScanPayload(
                failure,
                Array.Empty<EmployeeEmploymentHostScan>(),
                DateTimeOffset.Now,
                failure.StatusMessage);
        }
    }

    /// <summary>
    /// Builds a detail payload for an employee that could not be loaded. It keeps the given id,
    /// uses empty strings for text, null for the optional values and one true flag, and leaves all
    /// four lists empty, with message passed as the seventh argument.
    /// </summary>
    private static EmploymentWorkspaceDetailPayload Failure(int employeeId, string message)
        => new(
            string.Empty,
            new EmploymentWorkspaceEmployee(
                employeeId, null, string.Empty, string.Empty, string.Empty, null, null, string.Empty,
                true, string.Empty, string.Empty, string.Empty, null, null, null),
            Array.Empty<EmploymentWorkspacePeriod>(),
            Array.Empty<EmploymentWorkspacePayTransition>(),
            Array.Empty<EmploymentWorkspaceEvidence>(),
            Array.Empty<EmploymentWorkspaceFinding>(),
            message,
            null,
            null);
}
