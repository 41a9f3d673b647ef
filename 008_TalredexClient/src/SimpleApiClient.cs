/*
 * Calls the same kind of result-envelope API as ApiClient, but takes a bearer token on each call
 * and sets it as that request's Authorization header, with no logging. Every method turns 401 and
 * 403 into an authorization failure message and deserialises success bodies with the shared
 * serializer options. Other statuses and exceptions become failed results instead of being thrown.
 * GetCurrentUser checks a token by fetching the user resource with it.
 */
using Talredex.Security;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Talredex.Client;




public class SimpleApiClient
{
    readonly HttpClient client;

    public SimpleApiClient(HttpClient client)
    {
        this.client = client;
    }

    // Method that corresponds to GET operations, this class expects to receive Result<T> which we deserialise to
    public async Task<Result<T>> GetResultAsync<T>(string path, string token)
    {
        try
        {
            using HttpRequestMessage request = new HttpRequestMessage(method: HttpMethod.Get, requestUri: path);
            // The token is set on this request only, never on the shared HttpClient's default
            // headers, so concurrent calls with different tokens do not interfere.
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            using HttpResponseMessage response = await client.SendAsync(request);

            // Checked before IsSuccessStatusCode so that an auth rejection reports the URI and
            // numeric code, such as "returned 401 Unauthorized.", rather than just the reason
            // phrase.
            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                return Result.Fail<T>(CreateAuthFailureMessage(response, path));

            if (response.IsSuccessStatusCode)
                return JsonSerializer.Deserialize<Result<T>>(await response.Content.ReadAsStringAsync(), TalredexJsonSerializer.Options);

            return Result.Fail<T>(response.ReasonPhrase);
        }
        catch (HttpRequestException httpEx)
        {
            // Unlike the catch-all, this message names the path and also includes the inner
            // exception's message.
            return Result.Fail<T>($"API: {path} HTTP ERROR: {httpEx.Message}; INNER: {httpEx.InnerException?.Message}");
        }
        catch (Exception ex) when (ex.GetType().FullName == "Java.Net.UnknownHostException")
        {
            // Android
            return Result.Fail<T>($"API: {path} HTTP ERROR: {ex.Message}; INNER: {ex.InnerException?.Message}");
        }
        catch (Exception ex)
        {
            // Catch all
            return Result.Fail<T>(ex.Message);
        }
    }

    // Method that corresponds to POST operations, this class expects to receive CommandResult which we deserialise it
    public async Task<CommandResult> PostExpectCommandResult<T>(string path, T payload, string token)
    {
        try
        {
            HttpRequestMessage hrm = new HttpRequestMessage(method: HttpMethod.Post, requestUri: path);
            hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            hrm.Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options);
            using var response = await client.SendAsync(hrm);
            // The body is read before the status checks so that a non-success response can return
            // it as the failure message.
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                return CommandResult.Fail(CreateAuthFailureMessage(response, path));

            if (response.IsSuccessStatusCode)
                return JsonSerializer.Deserialize<CommandResult>(await response.Content.ReadAsStringAsync(), TalredexJsonSerializer.Options);

            return CommandResult.Fail(content ?? response.ReasonPhrase);
        }
        catch (Exception ex)
        {
            // Any exception, including JSON errors from a malformed success body, comes back as a
            // failed CommandResult holding only its message.
            return CommandResult.Fail(ex.Message);
        }
    }

    // Method that corresponds to POST operations, this class expects to receive Result<T> which we deserialise to
    public async Task<Result<TResult>> PostAsync<T, TResult>(string path, T payload, string token)
    {
        try
        {
            HttpRequestMessage hrm = new HttpRequestMessage(method: HttpMethod.Post, requestUri: path);
            hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            hrm.Content = JsonContent.Create(payload, null, TalredexJsonSerializer.Options);
            using var response = await client.SendAsync(hrm);
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                return Result.Fail<TResult>(CreateAuthFailureMessage(response, path));

            // A success body must be a serialized Result<TResult>; a non-success status returns
            // path, status name, reason phrase and body in one message.
            if (response.IsSuccessStatusCode)
                return content != null
                    ? JsonSerializer.Deserialize<Result<TResult>>(content, TalredexJsonSerializer.Options)
                    : Result.Fail<TResult>("no response");

            return Result.Fail<TResult>($"{path} {response.StatusCode} {response.ReasonPhrase} : {content}");
        }
        catch (Exception ex)
        {
            return Result.Fail<TResult>(ex.Message);
        }
    }

    private static string CreateAuthFailureMessage(HttpResponseMessage response, string path)
    {
        // Falls back to the path passed in when the response carries no request URI.
        var requestUri = response.RequestMessage?.RequestUri?.ToString() ?? path;
        return $"API request was not authorized. {requestUri} returned {(int)response.StatusCode} {response.StatusCode}.";
    }

    /// <summary>
    /// Validates the current users token and returns the result holding their user
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<Result<WappUser>> GetCurrentUser(string token)
    {
        // A null token fails at once without sending any request; an empty token is still sent.
        if (token == null)
            return Result.Fail<WappUser>("token is null");

        // Delegates to GetResultAsync, so a token the server rejects with 401 or 403 comes back as
        // the authorization failure message rather than an exception.
        return await GetResultAsync<WappUser>("user", token);
    }
}
