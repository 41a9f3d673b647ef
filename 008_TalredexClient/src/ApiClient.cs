/*
 * Wraps an HttpClient to call an API whose responses carry a Result, Result<T> or CommandResult
 * envelope, and turns HTTP outcomes and exceptions into failed results instead of throwing. Every
 * public method builds a request and sends it through SendWithLoggingAsync. That method times the
 * call, logs start, completion, slowness or exceptions according to the logging options, and
 * rethrows. Each caller then checks 401 and 403 first, deserialises the body with the shared
 * serializer options on success, and otherwise logs the failure and returns a failed result.
 * PostForResponseAsync differs: it hands back the raw response and lets exceptions propagate.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Talredex.Logging;
using Microsoft.Extensions.Logging;

namespace Talredex.Client;

public class ApiClient
{
    /// <summary>
    /// Paths passed to the public methods become the request URIs; this client's BaseAddress and
    /// Timeout are only read, for log messages.
    /// </summary>
    readonly HttpClient client;
    private readonly ILogger logger;
    private readonly TalredexApiClientLoggingOptions loggingOptions;

    public const int DefaultTimeout = 30;

    public ApiClient(HttpClient client, ILogger<ApiClient> logger, TalredexApiClientLoggingOptions loggingOptions = null)
    {
        this.client = client;
        this.logger = logger;
        // A missing options object falls back to defaults, so the logging helpers can read its
        // flags without null checks.
        this.loggingOptions = loggingOptions ?? new TalredexApiClientLoggingOptions();
    }

    public async Task<Result<T>> GetResultAsync<T>(string path)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, path);
            using var response = await SendWithLoggingAsync(request);

            // Checked before IsSuccessStatusCode so that 401 and 403 get an authorization message
            // naming the URI and code rather than just the reason phrase.
            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                LogUnsuccessfulResponse(request, response);
                return Result.Fail<T>(CreateAuthFailureMessage(response, path));
            }

            // The body is expected to be a serialized Result<T> envelope, not a bare T; malformed
            // JSON throws and is caught by the catch-all below.
            if (response.IsSuccessStatusCode)
                return JsonSerializer.Deserialize<Result<T>>(await response.Content.ReadAsStringAsync(), TalredexJsonSerializer.Options);

            LogUnsuccessfulResponse(request, response);
            return Result.Fail<T>(response.ReasonPhrase);
        }
        catch (HttpRequestException httpEx)
        {
            // SendWithLoggingAsync has already logged this exception; this builds a message with
            // the path and the inner exception text, which also becomes the failure reason.
            var message = $"API: {path} HTTP ERROR: {httpEx.Message}; INNER: {httpEx.InnerException?.Message}";
            logger.Error(message);
            return Result.Fail<T>(message);
        }
        catch (Exception ex) when (ex.GetType().FullName == "Java.Net.UnknownHostException")
        {
            // Android
            var message = $"API: {path} HTTP ERROR: {ex.Message}; INNER: {ex.InnerException?.Message}";
            // The filter matches by type name, so it needs no reference to the Android runtime
            // type; the exception object itself is logged here.
            logger.Error(ex);
            return Result.Fail<T>(message);
        }
        catch (Exception ex)
        {
            // Catch all
            return Result.Fail<T>(ex.Message);
        }
    }
    
    public async Task<CommandResult> PostExpectCommandResult<T>(string path, T payload)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options);
            using var response = await SendWithLoggingAsync(request);
            // The body is read before the status checks so that it can serve as the failure
            // message when the call does not succeed.
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                LogUnsuccessfulResponse(request, response);
                return CommandResult.Fail(CreateAuthFailureMessage(response, path));
            }

            // A success body must be a serialized CommandResult.
            if(response.IsSuccessStatusCode)
                return JsonSerializer.Deserialize<CommandResult>(content, TalredexJsonSerializer.Options);

            LogUnsuccessfulResponse(request, response);
            return CommandResult.Fail(content ?? response.ReasonPhrase);
        }
        catch (Exception ex)
        {
            // Any exception, including JSON errors on a success body, becomes a failed
            // CommandResult carrying only the exception message.
            return CommandResult.Fail(ex.Message);
        }
    }

    public async Task<Result> PostExpectResult<T>(string path, T payload)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options);
            using var response = await SendWithLoggingAsync(request);
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                LogUnsuccessfulResponse(request, response);
                return Result.Fail(CreateAuthFailureMessage(response, path));
            }

            // A body of JSON null deserializes to a null Result, which is replaced here by a "no
            // response" failure.
            if (response.IsSuccessStatusCode)
                return JsonSerializer.Deserialize<Result>(content, TalredexJsonSerializer.Options) ?? Result.Fail("no response");

            LogUnsuccessfulResponse(request, response);
            return Result.Fail(content ?? response.ReasonPhrase ?? "request failed");
        }
        catch (Exception ex)
        {
            return Result.Fail(ex.Message);
        }
    }

    public async Task<Result<TResult>> PostAsync<T, TResult>(string path, T payload)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options);
            using var response = await SendWithLoggingAsync(request);
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                LogUnsuccessfulResponse(request, response);
                return Result.Fail<TResult>(CreateAuthFailureMessage(response, path));
            }

            if (response.IsSuccessStatusCode)
                return content != null
                    ? JsonSerializer.Deserialize<Result<TResult>>(content, TalredexJsonSerializer.Options)
                    : Result.Fail<TResult>("no response");

            LogUnsuccessfulResponse(request, response);
            // The message combines path, status enum name, reason phrase and body; for example, a
            // 500 gives "work/x InternalServerError Internal Server Error : {body}".
            return Result.Fail<TResult>($"{path} {response.StatusCode} {response.ReasonPhrase} : {content}");
        }
        catch (Exception ex)
        {
            return Result.Fail<TResult>(ex.Message);
        }
    }

    /// <summary>
    /// Returns the raw response with no status handling or result wrapping, and the caller owns it;
    /// exceptions from sending are logged and then reach the caller.
    /// </summary>
    public async Task<HttpResponseMessage> PostForResponseAsync<T>(string path, T payload, CancellationToken cancellationToken = default)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options)
        };
        return await SendWithLoggingAsync(request, cancellationToken);
    }

    /// <summary>
    /// Shared send path for every public method; the stopwatch covers only the SendAsync call. On
    /// an exception it logs method, URI, base address and elapsed time, then uses a bare throw so
    /// the original stack trace reaches the callers' catch blocks.
    /// </summary>
    private async Task<HttpResponseMessage> SendWithLoggingAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
    {
        LogRequestStart(request);
        var stopwatch = Stopwatch.StartNew();

        try
        {
            var response = await client.SendAsync(request, cancellationToken);
            stopwatch.Stop();

            LogRequestCompleted(request, response, stopwatch.ElapsedMilliseconds);
            return response;
        }
        catch (Exception ex)
        {
            stopwatch.Stop();
            logger.LogError(ex,
                "Talredex API request threw method={Method} path={Path} base={BaseAddress} elapsedMs={ElapsedMs}",
                request.Method.Method,
                request.RequestUri,
                client.BaseAddress,
                stopwatch.ElapsedMilliseconds);
            throw;
        }
    }

    private void LogRequestStart(HttpRequestMessage request)
    {
        // The call is skipped entirely when the option is off or Debug is disabled, so none of the
        // message arguments are evaluated.
        if (!loggingOptions.LogRequestStart || !logger.IsEnabled(LogLevel.Debug))
            return;

        logger.LogDebug(
            "Talredex API request started method={Method} path={Path} base={BaseAddress} timeoutSeconds={TimeoutSeconds}",
            request.Method.Method,
            request.RequestUri,
            client.BaseAddress,
            client.Timeout.TotalSeconds);
    }

    private void LogRequestCompleted(HttpRequestMessage request, HttpResponseMessage response, long elapsedMilliseconds)
    {
        // A slow request of any status is logged as a warning and returns early, so it is never
        // also logged at debug level; a threshold of 0 or less disables the check. With a 2000 ms
        // threshold, a 2500 ms call gives the warning, while a 1500 ms call falls through to the
        // debug log if that is enabled.
        if (loggingOptions.LogSlowRequests
            && loggingOptions.SlowRequestThresholdMilliseconds > 0
            && elapsedMilliseconds >= loggingOptions.SlowRequestThresholdMilliseconds)
        {
            logger.LogWarning(
                "Talredex API request slow method={Method} path={Path} statusCode={StatusCode} reason={Reason} elapsedMs={ElapsedMs} thresholdMs={ThresholdMs}",
                request.Method.Method,
                request.RequestUri,
                (int)response.StatusCode,
                response.ReasonPhrase,
                elapsedMilliseconds,
                loggingOptions.SlowRequestThresholdMilliseconds);
            return;
        }

        if (!loggingOptions.LogSuccessfulRequests || !logger.IsEnabled(LogLevel.Debug))
            return;

        logger.LogDebug(
            "Talredex API request completed method={Method} path={Path} statusCode={StatusCode} reason={Reason} elapsedMs={ElapsedMs}",
            request.Method.Method,
            request.RequestUri,
            (int)response.StatusCode,
            response.ReasonPhrase,
            elapsedMilliseconds);
    }

    /// <summary>
    /// Called for every non-success status, including 401 and 403, but not when sending threw.
    /// </summary>
    private void LogUnsuccessfulResponse(HttpRequestMessage request, HttpResponseMessage response)
    {
        logger.LogWarning(
            "Talredex API request failed method={Method} path={Path} statusCode={StatusCode} reason={Reason}",
            request.Method.Method,
            request.RequestUri,
            (int)response.StatusCode,
            response.ReasonPhrase);
    }

    private static string CreateAuthFailureMessage(HttpResponseMessage response, string path)
    {
        // Prefers the URI stored on the response's request, which HttpClient makes absolute from
        // its base address, and falls back to the path passed in; for a 403 the text ends
        // "returned 403 Forbidden.".
        var requestUri = response.RequestMessage?.RequestUri?.ToString() ?? path;
        return $"API request was not authorized. {requestUri} returned {(int)response.StatusCode} {response.StatusCode}.";
    }
}
