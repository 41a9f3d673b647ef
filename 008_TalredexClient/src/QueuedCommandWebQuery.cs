/*
 * Reads the state of queued server commands: status by Guid, the commands now processing, and a
 * command's log entries. Two helpers build on GetLogAsync to find a typed payload in the log. They
 * fetch one batch of entries and keep those with JSON payloads that match by type name or event
 * code. They then take the one with the highest Id and deserialize it with the shared Talredex
 * JSON options. Request, lookup and empty-payload failures come back as failed Results, and only
 * JsonException is caught during deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Talredex.Work;

namespace Talredex.Client;

public class QueuedCommandWebQuery
{
    private readonly ApiClient apiClient;

    public QueuedCommandWebQuery(ApiClient apiClient)
    {
        this.apiClient = apiClient;
    }

    public Task<Result<QueuedCommandStatus>> GetStatusAsync(Guid commandGuid)
    {
        return apiClient.GetResultAsync<QueuedCommandStatus>($"command/status/{commandGuid}");
    }

    /// <summary>
    /// Each filter becomes a query parameter only when it is non-blank. Both filters give
    /// "command/processing?orgCode=..&amp;commandType=..", and neither gives the bare path.
    /// </summary>
    public Task<Result<IEnumerable<QueuedCommandInfo>>> PeekProcessingAsync(
        string? orgCode = null,
        string? commandType = null)
    {
        var query = new List<string>();

        if (!string.IsNullOrWhiteSpace(orgCode))
        {
            query.Add($"orgCode={Uri.EscapeDataString(orgCode)}");
        }

        if (!string.IsNullOrWhiteSpace(commandType))
        {
            query.Add($"commandType={Uri.EscapeDataString(commandType)}");
        }

        var path = query.Count == 0
            ? "command/processing"
            : $"command/processing?{string.Join("&", query)}";

        return apiClient.GetResultAsync<IEnumerable<QueuedCommandInfo>>(path);
    }

    /// <summary>
    /// Example: afterId 50 with take 500 builds "command/{guid}/log?afterId=50&amp;take=500".
    /// </summary>
    public Task<Result<IEnumerable<CommandQueueLogEntry>>> GetLogAsync(
        Guid commandGuid,
        long? afterId = null,
        int take = 200)
    {
        var query = new List<string>();

        if (afterId.HasValue)
        {
            query.Add($"afterId={afterId.Value}");
        }

        // take is sent only when it differs from 200, so a default call sends no take and the page
        // size is whatever the server applies.
        if (take != 200)
        {
            query.Add($"take={take}");
        }

        var path = query.Count == 0
            ? $"command/{commandGuid}/log"
            : $"command/{commandGuid}/log?{string.Join("&", query)}";

        return apiClient.GetResultAsync<IEnumerable<CommandQueueLogEntry>>(path);
    }

    public async Task<Result<HostedWorkImportScanResult>> GetHostedWorkImportScanResultAsync(
        Guid commandGuid,
        int take = 1000)
    {
        // No afterId is passed, so only one request of up to take entries is searched. A matching
        // entry the server does not return in it is reported as not found.
        var logResult = await GetLogAsync(commandGuid, take: take);

        if (logResult.FailedOrNull)
        {
            return Result.Fail<HostedWorkImportScanResult>(logResult.Message);
        }

        // An entry matches on the exact payload type name or on an event code of "ScanResult" in
        // any case. Among matches the highest Id wins.
        var scanResult = logResult.Value
            .Where(e => !string.IsNullOrWhiteSpace(e.PayloadJson))
            .Where(e => string.Equals(e.PayloadType, nameof(HostedWorkImportScanResult), StringComparison.Ordinal)
                || string.Equals(e.EventCode, "ScanResult", StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(e => e.Id)
            .FirstOrDefault();

        if (scanResult == null)
        {
            return Result.Fail<HostedWorkImportScanResult>("Hosted work import scan result was not found in the command log.");
        }

        try
        {
            var payload = JsonSerializer.Deserialize<HostedWorkImportScanResult>(
                scanResult.PayloadJson,
                TalredexJsonSerializer.Options);

            return payload == null
                ? Result.Fail<HostedWorkImportScanResult>("Hosted work import scan result payload was empty.")
                : Result.Succeed(payload, "ok");
        }
        catch (JsonException ex)
        {
            return Result.Fail<HostedWorkImportScanResult>(
                "Hosted work import scan result payload could not be read. " + ex.Message);
        }
    }

    public async Task<Result<T>> GetPayloadAsync<T>(
        Guid commandGuid,
        string? eventCode = null,
        int take = 1000)
    {
        var logResult = await GetLogAsync(commandGuid, take: take);

        if (logResult.FailedOrNull)
        {
            return Result.Fail<T>(logResult.Message);
        }

        // This is the short type name, so a generic T gives a name such as "List`1", and a
        // same-named type from another namespace matches too.
        var payloadType = typeof(T).Name;

        var logEntry = logResult.Value
            .Where(e => !string.IsNullOrWhiteSpace(e.PayloadJson))
            .Where(e => string.Equals(e.PayloadType, payloadType, StringComparison.Ordinal)
                || (!string.IsNullOrWhiteSpace(eventCode) && string.Equals(e.EventCode, eventCode, StringComparison.OrdinalIgnoreCase)))
            .OrderByDescending(e => e.Id)
            .FirstOrDefault();

        if (logEntry == null)
        {
            return Result.Fail<T>($"{payloadType} was not found in the command log.");
        }

        try
        {
            var payload = JsonSerializer.Deserialize<T>(
                logEntry.PayloadJson,
                TalredexJsonSerializer.Options);

            // A payload of JSON "null" deserializes to null and is reported as empty.
            return payload == null
                ? Result.Fail<T>($"{payloadType} payload was empty.")
                : Result.Succeed(payload, "ok");
        }
        catch (JsonException ex)
        {
            return Result.Fail<T>($"{payloadType} payload could not be read. " + ex.Message);
        }
    }
}
