/*
 * Wraps an HTTP API behind typed calls. Each request method builds a fresh HttpClient over one
 * lazily created shared socket handler, stamps it with the current base address and a bearer token
 * from the token provider, and sends through SendApiRequestAsync for uniform start, finish and
 * failure logging. Bodies go out as Json.NET JSON; replies are read with Json.NET, with
 * System.Text.Json, or as base64 byte arrays handed to a serializer chosen by SerializationMethod.
 * A 401 either triggers a token refresh and one resend (GET and download paths) or a refresh
 * followed by a failure asking the caller to try again (POST paths). The base address is mutable
 * and read whenever a client is created, so a change applies to later calls only. DownloadFile
 * streams to a temp file that the two readers open with delete-on-close, while DownloadBytesAsync
 * collects a capped body in memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Yummy.Client.App;
using Yummy.Client.Work;
using Yummy.Central;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client
{
    public partial class YummyWebApiClient
    {
        /// <summary>
        /// Built once, on first use, and shared by every client made here. Clients are created with
        /// disposeHandler false, so disposing a per-call client leaves the pooled connections alive
        /// for the next one.
        /// </summary>
        private static readonly Lazy<HttpMessageHandler> SharedHttpHandler = new Lazy<HttpMessageHandler>(CreateSharedHttpHandler);

        /// <summary>
        /// The cast selects the interface overload below; without it the call would resolve back to
        /// this same constructor.
        /// </summary>
        public YummyWebApiClient(Uri baseAddress, ILoggerFacade logger, IMessageStream messageStream, UserTokenService tokenService)
            : this(baseAddress, logger, messageStream, (IYummyApiTokenProvider)tokenService)
        {
        }

        /// <summary>
        /// Hot subject: subscribers to StateChanged receive only the states pushed after they
        /// subscribe.
        /// </summary>
        private Subject<ApiStateMessage> stateSubject = new Subject<ApiStateMessage>();

        /// <summary>
        /// Each argument is checked in order, and a null one throws ArgumentNullException naming
        /// it.
        /// </summary>
        public YummyWebApiClient(Uri baseAddress, ILoggerFacade logger, IMessageStream messageStream, IYummyApiTokenProvider tokenProvider)
        {
            this.baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.messageStream = messageStream ?? throw new ArgumentNullException(nameof(messageStream));
            this.tokenProvider = tokenProvider ?? throw new ArgumentNullException(nameof(tokenProvider));
        }

        public Uri BaseAddress => baseAddress;

        /// <summary>
        /// Exposes the subject read-only, so outside code can observe states but cannot push them.
        /// </summary>
        public IObservable<ApiStateMessage> StateChanged => stateSubject.AsObservable();

        /// <summary>
        /// Reports its outcome as a bool plus a state message on StateChanged instead of throwing
        /// for network, timeout, auth or server errors. No timeout is set on the client, so
        /// HttpClient's default of 100 seconds applies, and TimeoutSeconds logs that value. A
        /// token-refresh exception, or any exception type other than the two caught below, reaches
        /// the caller.
        /// </summary>
        public async Task<bool> PostWithoutFluff<T>(T subject, string path)
        {
            using (HttpClient client = await CreateHttpClientAsync().ConfigureAwait(false))
            {
                // Serialized with the same shared Json.NET settings the other POST methods use.
                var json = JsonConvert.SerializeObject(subject, Utils.JsonSettings);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = null;
                try
                {
                    // The lambda reuses the content built above; SendApiRequestAsync only logs
                    // around the send and rethrows.
                    response = await SendApiRequestAsync(client, HttpMethod.Post, path, TimeoutSeconds(client), "PostWithoutFluff", "JSON", () => client.PostAsync(path, content)).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    stateSubject.OnNext(new ApiStateMessage(ApiStatusCode.NetworkError, ex.Message));
                    return false;
                }
                catch (TaskCanceledException ex)
                {
                    // HttpClient surfaces its own timeout as a TaskCanceledException, so this
                    // branch covers both timeouts and cancellation.
                    stateSubject.OnNext(new ApiStateMessage(ApiStatusCode.Timeout, ex.Message));
                    return false;
                }

                // Unauthorized is checked before success. The token is refreshed for later calls,
                // but this request is not resent, and the state is reported as ServerError with a
                // retry hint.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await RefreshTokenAfterUnauthorizedAsync(path).ConfigureAwait(false);
                    stateSubject.OnNext(new ApiStateMessage(ApiStatusCode.ServerError, "Unauthorized. Your session was refreshed; please try again."));
                    return false;
                }

                if (response.IsSuccessStatusCode)
                {
                    stateSubject.OnNext(new ApiStateMessage(ApiStatusCode.Good, ""));
                    return true;
                }

                // Any other non-success status, for example 500, reports ServerError carrying the
                // reason phrase, such as "Internal Server Error".
                stateSubject.OnNext(new ApiStateMessage(ApiStatusCode.ServerError, response.ReasonPhrase));

                return false;
            }
        }

        /// <summary>
        /// Second attempt for GET callers after an auth failure. It refreshes the token, and if a
        /// non-blank one comes back, puts it on the same client and resends the request. The resend
        /// is always a GET, so this fits only GET paths. A blank token returns planA unchanged, and
        /// the caller treats it as the failure it was. A refresh exception is logged with its
        /// elapsed time and rethrown.
        /// </summary>
        private async Task<HttpResponseMessage> PlanB(HttpResponseMessage planA, HttpClient client, string path, IYummyApiTokenProvider tokenProvider, CancellationToken cancellationToken = default)
        {
            Stopwatch refreshTimer = Stopwatch.StartNew();
            string newToken;
            try
            {
                logger.Warn("API auth refresh started endpoint={0} base={1}", path, baseAddress);
                newToken = await tokenProvider.RefreshAccessTokenAsync(cancellationToken).ConfigureAwait(false);
                logger.Warn("API auth refresh completed endpoint={0} base={1} elapsedMs={2} success={3}", path, baseAddress, refreshTimer.ElapsedMilliseconds, !string.IsNullOrWhiteSpace(newToken));
            }
            catch (Exception ex)
            {
                logger.Warn("API auth refresh failed endpoint={0} base={1} elapsedMs={2} exceptionType={3} message={4}", path, baseAddress, refreshTimer.ElapsedMilliseconds, ex.GetType().FullName, ex.Message);
                throw;
            }
            if (!string.IsNullOrWhiteSpace(newToken))
            {
                // Changes only this per-call client's header; the resend below then goes out with
                // the new token.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", newToken);
                return await SendApiRequestAsync(client, HttpMethod.Get, path, TimeoutSeconds(client), "auth-retry", "JSON", () => client.GetAsync(path, cancellationToken)).ConfigureAwait(false);
            }
            return planA;
        }

        /// <summary>
        /// Single-status check: only 401 counts.
        /// </summary>
        private static bool IsAuthFailure(HttpResponseMessage response)
        {
            return response.StatusCode == HttpStatusCode.Unauthorized;
        }

        /// <summary>
        /// Always treats 401 as an auth failure, and treats 400 as one only when the request went
        /// out without a token. Example: a null token and a 400 give true; a set token and a 400
        /// give false.
        /// </summary>
        private static bool IsAuthFailure(HttpResponseMessage response, string token)
        {
            return response.StatusCode == HttpStatusCode.Unauthorized
                || (token == null && response.StatusCode == HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Refreshes the access token without resending anything; the POST callers then return a
        /// failure telling the user to try again. The returned token is only logged as present or
        /// absent and is not applied to any client here. Refresh exceptions are logged with elapsed
        /// milliseconds and rethrown, so they escape the calling method.
        /// </summary>
        private async Task RefreshTokenAfterUnauthorizedAsync(string path, CancellationToken cancellationToken = default)
        {
            Stopwatch timer = Stopwatch.StartNew();
            logger.Warn("API auth failed endpoint={0} base={1}; refreshing access token", path, baseAddress);
            try
            {
                String newToken = await tokenProvider.RefreshAccessTokenAsync(cancellationToken).ConfigureAwait(false);
                logger.Warn("API auth refresh completed endpoint={0} base={1} elapsedMs={2} success={3}", path, baseAddress, timer.ElapsedMilliseconds, !string.IsNullOrWhiteSpace(newToken));
            }
            catch (Exception ex)
            {
                logger.Warn("API auth refresh failed endpoint={0} base={1} elapsedMs={2} exceptionType={3} message={4}", path, baseAddress, timer.ElapsedMilliseconds, ex.GetType().FullName, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends a GET with a timeout in seconds and deserializes the body with Json.NET. Send
        /// exceptions are logged and rethrown, and an auth failure goes through PlanB once. A body
        /// that fails to deserialize gives default(T) instead of an exception. A non-success status
        /// ends in EnsureSuccessStatusCode throwing HttpRequestException.
        /// </summary>
        public async Task<T> GetAsync<T>(string path, int timeout = DefaultGetTimeout)
        {
            (HttpClient client, string token) = await CreateHttpClientWithTokenAsync().ConfigureAwait(false);
            using (client)
            {
                // Set before the send, because HttpClient refuses changes to Timeout once it has
                // started a request.
                client.Timeout = TimeSpan.FromSeconds(timeout);

                HttpResponseMessage response;
                try
                {
                    response = await SendApiRequestAsync(client, HttpMethod.Get, path, timeout, "GetAsync", "JSON", () => client.GetAsync(path)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Logged here, then rethrown unchanged, so callers still see the original
                    // exception type.
                    logger.Error(ex);
                    throw;
                }

                // Uses the token that was actually sent, so a 400 takes the refresh path only for
                // requests that went out without one.
                if (IsAuthFailure(response, token))
                {
                    response = await PlanB(response, client, path, tokenProvider).ConfigureAwait(false);
                }

                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (content != null)
                    {
                        T obj;
                        try
                        {
                            obj = JsonConvert.DeserializeObject<T>(content, Utils.JsonSettings);
                        }
                        catch (Exception e)
                        {
                            // A body that does not match T is logged with its full text and yields
                            // default(T), for example null for reference types.
                            logger.LogError("Problem deserialising at {0}. Content={1}. Error={2}", path, content, e);
                            return default;
                        }
                        return obj;
                    }
                }

                // Reached when the status is still not a success after any retry. The reason
                // phrase and full URL are logged before throwing.
                logger.Log(response.ReasonPhrase, Category.Exception, Priority.High);
                string curl = client.BaseAddress.AbsoluteUri + path;
                logger.Log(curl, Category.Info, Priority.High);
                // Throws HttpRequestException for a non-success status, and
                // GetExpectResultMessageAsync turns that exception into a readable message. The
                // bare Exception below runs only if the status was a success but no content string
                // came back.
                response.EnsureSuccessStatusCode();
                throw new Exception();
            }
        }

        /// <summary>
        /// Same flow as the Json.NET GetAsync, but the body is deserialized with System.Text.Json's
        /// web defaults, which match property names case-insensitively and use camelCase. A new
        /// options object is built on each call.
        /// </summary>
        public async Task<T> GetSystemTextJsonAsync<T>(string path, int timeout = DefaultGetTimeout)
        {
            (HttpClient client, string token) = await CreateHttpClientWithTokenAsync().ConfigureAwait(false);
            using (client)
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);

                HttpResponseMessage response;
                try
                {
                    response = await SendApiRequestAsync(client, HttpMethod.Get, path, timeout, "GetSystemTextJsonAsync", "System.Text.Json", () => client.GetAsync(path)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    throw;
                }

                if (IsAuthFailure(response, token))
                {
                    response = await PlanB(response, client, path, tokenProvider).ConfigureAwait(false);
                }

                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (content != null)
                    {
                        try
                        {
                            return System.Text.Json.JsonSerializer.Deserialize<T>(
                                content,
                                new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web));
                        }
                        catch (Exception e)
                        {
                            logger.LogError("Problem deserialising System.Text.Json at {0}. Content={1}. Error={2}", path, content, e);
                            return default;
                        }
                    }
                }

                logger.Log(response.ReasonPhrase, Category.Exception, Priority.High);
                string curl = client.BaseAddress.AbsoluteUri + path;
                logger.Log(curl, Category.Info, Priority.High);
                response.EnsureSuccessStatusCode();
                throw new Exception();
            }
        }

        /// <summary>
        /// JSON goes straight to GetAsync&lt;T&gt;. For other methods the body must be a JSON byte
        /// array, which Json.NET reads from a base64 string. Those bytes then go to the serializer
        /// for that method. Example: a body of "AQID" becomes the bytes 1, 2, 3 before
        /// Deserialize&lt;T&gt;.
        /// </summary>
        public async Task<T> GetAsync<T>(string path, SerializationMethod serializationMethod, int timeout = DefaultGetTimeout)
        {
            if (serializationMethod == SerializationMethod.Json)
            {
                return await GetAsync<T>(path, timeout);
            }

            byte[] rawdata = await GetAsync<byte[]>(path, timeout);

            var szer = Utils.GetSerializer(serializationMethod);
            return szer.Deserialize<T>(rawdata);
        }

        /// <summary>
        /// Like GetAsync, but it throws only the login-required exception. Send, HTTP and timeout
        /// failures become a failed ResultMessage with a readable message. For non-JSON methods the
        /// reply is a ResultMessage wrapping base64 bytes, which are unpacked with that method's
        /// serializer.
        /// </summary>
        public async Task<ResultMessage<T>> GetExpectResultMessageAsync<T>(string path, SerializationMethod serializationMethod, int timeout = DefaultGetTimeout)
        {
            try
            {
                if (serializationMethod == SerializationMethod.Json)
                {
                    return await GetAsync<ResultMessage<T>>(path, timeout);
                }

                ResultMessage<byte[]> results = await GetAsync<ResultMessage<byte[]>>(path, timeout);
                // Null comes back when the body deserialized to nothing, or when Json.NET failed
                // and GetAsync returned default.
                if (results == null)
                {
                    string message = $"API returned an empty or incompatible response for {path}.";
                    logger.Error(message);
                    return ResultMessage<T>.Fail(message);
                }

                // A success with no payload becomes an empty array with the message "no records".
                // The serializer below then still runs, on zero bytes, and the original message is
                // dropped.
                if (results.Success && results.Result == null)
                {
                    results = ResultMessage<byte[]>.Succeed(new byte[] { }, "no records");
                }

                if (results.Success && results.Result != null)
                {
                    var szer = Utils.GetSerializer(serializationMethod);
                    return ResultMessage<T>.Succeed(szer.Deserialize<T>(results.Result), results.Message);
                }

                return ResultMessage<T>.Fail(results.Message);
            }
            catch (TaskCanceledException ex)
            {
                // GetAsync rethrows send exceptions, so a timeout arrives here. Example: path
                // "/stock" with timeout 30 gives a message naming 'stock' and "after 30 seconds".
                string message = DescribeApiTimeout(path, timeout, ex);
                logger.Info($"API: {path} TIMEOUT: {ex.Message}; INNER: {ex.InnerException?.Message}");
                return ResultMessage<T>.Fail(message);
            }
            catch (HttpRequestException ex)
            {
                // Covers both connection errors and the HttpRequestException from
                // EnsureSuccessStatusCode. The latter carries a status code, so a 404 on
                // "/items/5" reads as 'items/5': HTTP 404 NotFound.
                string message = DescribeApiHttpFailure(path, ex);
                logger.Info($"API: {path} HTTP ERROR: {ex.Message}; INNER: {ex.InnerException?.Message}");
                return ResultMessage<T>.Fail(message);
            }
            catch (Exception ex) when (ex.GetType().FullName == "Java.Net.UnknownHostException")
            {
                // Matched by full type name as a string, so no reference to that platform type is
                // needed; it is reported as a connection failure.
                string message = DescribeApiConnectionFailure(path, ex);
                logger.Info($"API: {path} HTTP ERROR: {ex.Message}; INNER: {ex.InnerException?.Message}");
                return ResultMessage<T>.Fail(message);
            }
            catch (Talredex.Client.Auth.LoginRequiredException)
            {
                // Rethrown so that a required login is handled by the caller instead of being
                // folded into a failed result.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including a serializer failure, becomes a failure carrying
                // its message.
                return ResultMessage<T>.Fail(ex.Message);
            }
        }

        /// <summary>
        /// JSON is handed to the overload taking path and timeout. Other methods fetch a byte-array
        /// result through that same overload, and a successful one is deserialized with the chosen
        /// serializer.
        /// </summary>
        public async Task<ResultMessage<T>> GetResultMessageAsync<T>(string path, SerializationMethod serializationMethod, int timeout = DefaultGetTimeout)
        {
            if (serializationMethod == SerializationMethod.Json)
            {
                return await GetResultMessageAsync<T>(path, timeout);
            }

            ResultMessage<byte[]> results = await GetResultMessageAsync<byte[]>(path, timeout);

            if (results.Success)
            {
                var szer = Utils.GetSerializer(serializationMethod);
                return ResultMessage<T>.Succeed(szer.Deserialize<T>(results.Result), results.Message);
            }

            return ResultMessage<T>.Fail(results.Message);
        }

        /// <summary>
        /// Convenience overload that posts without a cancellation token.
        /// </summary>
        public Task<ResultMessage> PostAsync<T>(string path, T content, int timeout = DefaultPostTimeout)
        {
            return PostAsync(path, content, CancellationToken.None, timeout);
        }

        /// <summary>
        /// Posts the content as JSON. On success it returns a ResultMessage whose message is the
        /// raw response body. On an error status the body is read for a message before the status
        /// is examined.
        /// </summary>
        public async Task<ResultMessage> PostAsync<T>(string path, T content, CancellationToken cancellationToken, int timeout = DefaultPostTimeout)
        {
            using (HttpClient client = await CreateHttpClientAsync(cancellationToken).ConfigureAwait(false))
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);

                var jsonstring = JsonConvert.SerializeObject(content, Utils.JsonSettings);

                var subjectContent = new StringContent(jsonstring, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                try
                {
                    response = await SendApiRequestAsync(client, HttpMethod.Post, path, timeout, "PostAsync", "JSON", () => client.PostAsync(path, subjectContent, cancellationToken)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Any send exception, timeouts included, is published as an internet-state
                    // message with false, then logged and returned as a failure.
                    await messageStream.SendAsync(new InternetStateMessage(false, ex.Message));
                    logger.Error(ex);
                    return new ResultMessage(false, ex.Message);
                }

                if (response.IsSuccessStatusCode)
                {
                    logger.Debug("wepapiclient success info");
                    string content2 = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return new ResultMessage(true, content2);
                }

                // Tries to read the error body as a serialised Exception and take its Message.
                // When that is blank, the raw body is used instead. If reading or parsing throws,
                // message stays null.
                string message = null;
                try
                {
                    string errorContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var serverException = JsonConvert.DeserializeObject<Exception>(errorContent);
                    message = serverException?.Message;
                    if (string.IsNullOrWhiteSpace(message))
                    {
                        message = errorContent;
                    }
                }
                catch
                {
                    // Fall back to response metadata for non-JSON error bodies.
                }

                // Checked after the body read; a 401 refreshes the token, but the request itself
                // is not resent.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await RefreshTokenAfterUnauthorizedAsync(path, cancellationToken).ConfigureAwait(false);
                    return new ResultMessage(false, "Unauthorized. Your session was refreshed; please try again.");
                }

                logger.Warn("{0} {1}", response.ReasonPhrase, message);

                string curl = client.BaseAddress.AbsoluteUri + path;
                logger.Log(curl, Category.Info, Priority.High);

                // Example: a 400 with reason phrase "Bad Request" and extracted message "Name
                // required" returns "Bad Request: Name required".
                return new ResultMessage(false, response.ReasonPhrase + ": " + message);
            }
        }

        /// <summary>
        /// Posts JSON and expects the server to answer with a ResultMessage in JSON, which is
        /// returned as deserialized. Send exceptions go to the message stream as lost connectivity.
        /// A 401 refreshes the token without resending. Other error statuses return a failure
        /// holding only the reason phrase.
        /// </summary>
        public async Task<ResultMessage> PostExpectResultMessageAsync<T>(string path, T content, int timeout = DefaultPostTimeout)
        {
            using (HttpClient client = await CreateHttpClientAsync().ConfigureAwait(false))
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);

                var jsonstring = JsonConvert.SerializeObject(content, Utils.JsonSettings);

                var subjectContent = new StringContent(jsonstring, Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                try
                {
                    response = await SendApiRequestAsync(client, HttpMethod.Post, path, timeout, "PostExpectResultMessageAsync", "JSON", () => client.PostAsync(path, subjectContent)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await messageStream.SendAsync(new InternetStateMessage(false, ex.Message));
                    return ResultMessage.Fail(ex.Message);
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await RefreshTokenAfterUnauthorizedAsync(path).ConfigureAwait(false);
                    return ResultMessage.Fail("Unauthorized. Your session was refreshed; please try again.");
                }

                if (response.IsSuccessStatusCode)
                {
                    string message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (message != null)
                    {
                        // A Json.NET exception from a malformed body is not caught here and
                        // reaches the caller.
                        return JsonConvert.DeserializeObject<ResultMessage>(message, Utils.JsonSettings);
                    }
                    return ResultMessage.Fail(message);
                }

                logger.Log(response.ReasonPhrase, Category.Debug, Priority.High);

                string curl = client.BaseAddress.AbsoluteUri + path;
                logger.Log(curl, Category.Info, Priority.High);

                return ResultMessage.Fail(response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Posts JSON and reads the reply in the form serializationMethod names. Json reads a
        /// ResultMessage&lt;TResult&gt; directly. Yummy reads a wrapper around base64 bytes and
        /// unpacks them with its serializer. SystemTextJson reads the whole body as TResult and
        /// wraps it as a success. A successful response with any other method falls through to the
        /// failure return at the end.
        /// </summary>
        public async Task<ResultMessage<TResult>> PostAsync<T, TResult>(string path, T content, SerializationMethod serializationMethod = SerializationMethod.Json, int timeout = DefaultPostTimeout)
        {
            using (HttpClient client = await CreateHttpClientAsync().ConfigureAwait(false))
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);

                var jsonstring = JsonConvert.SerializeObject(content, Utils.JsonSettings);

                var subjectContent = new StringContent(jsonstring, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                try
                {
                    // The serialization name passed here is only logged; the request body is
                    // always Json.NET output.
                    response = await SendApiRequestAsync(client, HttpMethod.Post, path, timeout, "PostAsyncResult", serializationMethod.ToString(), () => client.PostAsync(path, subjectContent)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await messageStream.SendAsync(new InternetStateMessage(false, ex.Message));
                    return ResultMessage<TResult>.Fail(ex.Message);
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await RefreshTokenAfterUnauthorizedAsync(path).ConfigureAwait(false);
                    return ResultMessage<TResult>.Fail("Unauthorized. Your session was refreshed; please try again.");
                }

                if (response.IsSuccessStatusCode)
                {
                    string message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (message == null)
                    {
                        return ResultMessage<TResult>.Fail("no response");
                    }

                    if (serializationMethod == SerializationMethod.Json)
                    {
                        return JsonConvert.DeserializeObject<ResultMessage<TResult>>(message, Utils.JsonSettings);
                    }
                    else if (serializationMethod == SerializationMethod.Yummy)
                    {
                        ResultMessage<byte[]> results = JsonConvert.DeserializeObject<ResultMessage<byte[]>>(message, Utils.JsonSettings);
                        // Same substitution as GetExpectResultMessageAsync: a success with no
                        // bytes becomes an empty array with "no records".
                        if (results.Success && results.Result == null)
                        {
                            results = ResultMessage<byte[]>.Succeed(new byte[] { }, "no records");
                        }

                        if (results.Success && results.Result != null)
                        {
                            var szer = Utils.GetSerializer(serializationMethod);
                            return ResultMessage<TResult>.Succeed(szer.Deserialize<TResult>(results.Result), results.Message);
                        }
                        else
                        {
                            return ResultMessage<TResult>.Fail(results.Message);
                        }
                    }
                    else if (serializationMethod == SerializationMethod.SystemTextJson)
                    {
                        // Here the body is TResult itself, not a ResultMessage wrapper, so no
                        // server-side success flag or message is read.
                        return ResultMessage<TResult>.Succeed(System.Text.Json.JsonSerializer.Deserialize<TResult>(message, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web)));
                    }
                }

                // Both error statuses and unhandled serialization methods end here, with the
                // reason phrase as the only detail.
                logger.Error(path + " " + response.ReasonPhrase);
                return ResultMessage<TResult>.Fail(response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Streams a GET response to a temp file. It reads the headers first, so the body is copied
        /// in 8 KB chunks instead of being buffered whole. A 401 causes one token refresh and one
        /// resend; the refresh is not wrapped, so its exceptions reach the caller. Progress is
        /// reported as a percentage only when the server sends a Content-Length and a progress sink
        /// is given.
        /// </summary>
        public async Task<ResultMessage> DownloadFile(string path, CancellationToken token, IProgress<double> progress)
        {
            // The temp file is created only once the response has content. On success its path is
            // returned in Message, and the callers below open it through result.Message so that it
            // is deleted when they close it. A failed copy deletes it here.
            string fileName;

            using (HttpClient client = await CreateHttpClientAsync(token).ConfigureAwait(false))
            {
                HttpResponseMessage response = await SendApiRequestAsync(client, HttpMethod.Get, path, TimeoutSeconds(client), "DownloadFile", "stream", () => client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, token)).ConfigureAwait(false);
                // The first response is disposed before the retry, so its connection goes back to
                // the shared pool.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    response.Dispose();
                    Stopwatch refreshTimer = Stopwatch.StartNew();
                    logger.Warn("API auth refresh started endpoint={0} base={1}", path, baseAddress);
                    String newToken = await tokenProvider.RefreshAccessTokenAsync(token).ConfigureAwait(false);
                    logger.Warn("API auth refresh completed endpoint={0} base={1} elapsedMs={2} success={3}", path, baseAddress, refreshTimer.ElapsedMilliseconds, !string.IsNullOrWhiteSpace(newToken));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", newToken);
                    response = await SendApiRequestAsync(client, HttpMethod.Get, path, TimeoutSeconds(client), "DownloadFile-auth-retry", "stream", () => client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, token)).ConfigureAwait(false);
                }

                // Joins the base address path with the request path for the failure message only;
                // the request itself used BaseAddress plus path.
                var curl = Path.Combine(client.BaseAddress.AbsolutePath, path);

                if (!response.IsSuccessStatusCode)
                {
                    return ResultMessage.Fail(string.Format("Failed at url: {0}, {1}", curl, response.ReasonPhrase));
                }

                // 204 counts as a success status, so it is checked after the failure branch.
                // ProcessFromDownload and GetFromDownload match the exact text "No content" to
                // treat an empty download as success.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return ResultMessage.Fail("No content");
                }

                // -1 marks an unknown length, for example a chunked response.
                var total = response.Content.Headers.ContentLength.HasValue ? response.Content.Headers.ContentLength.Value : -1L;

                var canReportProgress = total != -1 && progress != null;

                fileName = Path.GetTempFileName();
                using (var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    // ReSharper disable once InconsistentNaming
                    const int BUFFER_SIZE = 8192;
                    // ReSharper disable once InconsistentNaming
                    const int STATUS_REPORT_FREQUENCY = 2000;

                    try
                    {
                        var totalRead = 0L;
                        var totalReads = 0L;
                        var buffer = new byte[BUFFER_SIZE];
                        var isMoreToRead = true;

                        do
                        {
                            // Checked before each read, so a cancelled download stops between
                            // chunks, and the catch below deletes the partial file.
                            token.ThrowIfCancellationRequested();

                            // A read of zero bytes marks the end of the body.
                            int read = await contentStream.ReadAsync(buffer, 0, buffer.Length, token);
                            if (read == 0)
                            {
                                isMoreToRead = false;
                            }
                            else
                            {
                                await fileStream.WriteAsync(buffer, 0, read);
                                totalRead += read;
                                totalReads++;
                                // If every read fills the buffer, this logs about every 16 MB:
                                // 2000 reads times 8192 bytes is 16,384,000 bytes.
                                if (totalReads % STATUS_REPORT_FREQUENCY == 0)
                                {
                                    logger.Debug($"total bytes downloaded so far: {totalRead:n0}");
                                }
                                if (canReportProgress)
                                {
                                    // Percentage of the declared length. Example: 4096 bytes read
                                    // out of 8192 reports 50.
                                    progress.Report(totalRead * 1d / (total * 1d) * 100);
                                }
                            }
                        }
                        while (isMoreToRead);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        // The stream is disposed first because the file was opened with
                        // FileShare.None, and deleting it while this handle is open could fail.
                        fileStream.Dispose();
                        File.Delete(fileName);
                        return ResultMessage.Fail(e.Message);
                    }
                }
            }
            // Reached only after the copy completed and both streams closed, so the file holds the
            // full body.
            return ResultMessage.Succeed(fileName);
        }

        /// <summary>
        /// Downloads a GET response into memory with a text/csv Accept header, capped at
        /// maximumBytes. It records the status, reason phrase and all headers, and returns
        /// non-success statuses instead of throwing. A 401 refreshes the token once and resends.
        /// </summary>
        internal async Task<RecordedWorkHttpResponse> DownloadBytesAsync(string path, long maximumBytes, CancellationToken token)
        {
            // A blank path and a non-positive limit are rejected before any token or network work.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("A download path is required.", nameof(path));
            }
            if (maximumBytes <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maximumBytes));
            }

            using HttpClient client = await CreateHttpClientAsync(new MediaTypeWithQualityHeaderValue("text/csv"), token).ConfigureAwait(false);
            HttpResponseMessage response = await SendApiRequestAsync(client, HttpMethod.Get, path, TimeoutSeconds(client), "DownloadBytesAsync", "stream", () => client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, token)).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                String newToken = await tokenProvider.RefreshAccessTokenAsync(token).ConfigureAwait(false);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", newToken);
                response = await SendApiRequestAsync(client, HttpMethod.Get, path, TimeoutSeconds(client), "DownloadBytesAsync-auth-retry", "stream", () => client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, token)).ConfigureAwait(false);
            }

            using (response)
            {
                long? declaredLength = response.Content.Headers.ContentLength;
                // Lifted comparison: with no Content-Length, null > maximumBytes is false, and the
                // streaming check below decides. Example: a limit of 1000 and a declared length of
                // 1200 throws before any body is read.
                if (declaredLength > maximumBytes)
                {
                    throw new InvalidDataException($"The HTTP download exceeds the {maximumBytes}-byte client limit.");
                }

                using Stream input = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
                using MemoryStream output = declaredLength.HasValue && declaredLength.Value > 0 && declaredLength.Value <= int.MaxValue
                    ? new MemoryStream((int)declaredLength.Value)
                    : new MemoryStream();
                // The MemoryStream above is pre-sized only for a positive length that fits in an
                // int, which saves regrowth; otherwise it grows as needed.
                byte[] buffer = new byte[81920];
                while (true)
                {
                    int read = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), token).ConfigureAwait(false);
                    if (read == 0)
                    {
                        break;
                    }
                    // Checked before writing, so the buffer never holds more than maximumBytes
                    // even when Content-Length was missing or too low. Example: with a limit of
                    // 100000, 90000 bytes already held and a read of 20000, this throws.
                    if (output.Length + read > maximumBytes)
                    {
                        throw new InvalidDataException($"The HTTP download exceeds the {maximumBytes}-byte client limit.");
                    }
                    await output.WriteAsync(buffer.AsMemory(0, read), token).ConfigureAwait(false);
                }

                Dictionary<string, string[]> headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                foreach (var header in response.Headers)
                {
                    headers[header.Key] = header.Value.ToArray();
                }
                // Content headers such as Content-Type are copied after the response headers. When
                // a name clashes, compared case-insensitively, the content value wins.
                foreach (var header in response.Content.Headers)
                {
                    headers[header.Key] = header.Value.ToArray();
                }

                // The copies are made before the enclosing using disposes the response.
                return new RecordedWorkHttpResponse((int)response.StatusCode, response.ReasonPhrase, headers, output.ToArray());
            }
        }

        /// <summary>
        /// Downloads to a temp file, then reads items one after another with the chosen serializer
        /// and feeds them to processor in batches of batchSize. A bad item is logged and skipped,
        /// and reading continues. In that case the result fails with the last such error message,
        /// even though the good items were already processed. A processor exception or cancellation
        /// ends the run with a failure.
        /// </summary>
        public async Task<ResultMessage> ProcessFromDownload<T>(string path, SerializationMethod method, Func<IEnumerable<T>, Task> processor, CancellationToken token, IProgress<double> progress = null, int batchSize = 10)
        {
            DateTime start = DateTime.Now;

            var result = await DownloadFile(path, token, progress);

            var timetaken = DateTime.Now - start;
            logger.Debug("took {0:N3} seconds to download {1} to file", timetaken.TotalSeconds, typeof(T).Name);

            // An empty (204) download counts as success, with the message "No content".
            if (!result.Success && result.Message == "No content")
            {
                return ResultMessage.Succeed(result.Message);
            }

            if (!result.Success)
            {
                return ResultMessage.Fail(result.Message);
            }

            var szer = Utils.GetSerializer(method);

            var itemCount = 1;
            var message = "OK";
            // DeleteOnClose removes the temp file when this stream closes, whichever way the block
            // is left.
            using (FileStream stream = new FileStream(result.Message, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose))
            {
                var position = 0L;
                try
                {
                    var batch = new List<T>();
                    // Loops while at least two unread bytes remain. An empty file gives Length - 1
                    // = -1, so nothing is read, and only the final processor call runs, with an
                    // empty batch.
                    while (stream.Position < (stream.Length - 1))
                    {
                        token.ThrowIfCancellationRequested();

                        // Saved before the read, so the error message can report where the failing
                        // item began.
                        position = stream.Position;
                        try
                        {
                            var item = szer.Deserialize<T>(stream);
                            batch.Add(item);
                        }
                        catch (Exception e)
                        {
                            message = string.Format("sz error for {0} item {1} position {2}", typeof(T).Name, itemCount, position);
                            logger.Error(message);
                            logger.Error(e); //at least log the error
                        }

                        // Example: with batchSize 10 and 25 items, processor gets 10, 10, then 5
                        // in the final call below. The same list is cleared after each call, so
                        // processor must not keep a reference to it.
                        if (batch.Count == batchSize)
                        {
                            await processor(batch);
                            batch.Clear();
                        }

                        // Counts every attempt from 1, failures included, so it gives the item's
                        // ordinal in the error message.
                        itemCount++;
                    }

                    // Called once more in every case, even when the batch is empty.
                    await processor(batch);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    return ResultMessage.Fail(e.Message);
                }
            }

            // An item error replaced the message, so the result fails with that text.
            if (message == "OK")
            {
                return ResultMessage.Succeed(message);
            }

            return ResultMessage.Fail(message);
        }

        /// <summary>
        /// Downloads to a temp file and deserializes every item into a list held in memory. Unlike
        /// ProcessFromDownload, the first failing item or a cancellation fails the whole call and
        /// discards what was read. A 204 response returns an empty array as a success with the
        /// message "No content".
        /// </summary>
        public async Task<ResultMessage<IEnumerable<T>>> GetFromDownload<T>(string path, SerializationMethod method, IProgress<double> progress, CancellationToken token)
        {
            var result = await DownloadFile(path, token, progress);

            if (!result.Success && result.Message == "No content")
            {
                return ResultMessage<IEnumerable<T>>.Succeed(new T[] { }, result.Message);
            }

            if (!result.Success)
            {
                return ResultMessage<IEnumerable<T>>.Fail(result.Message);
            }

            var szer = Utils.GetSerializer(method);

            var items = new List<T>();
            // Opened with DeleteOnClose, as in ProcessFromDownload, so the temp file is removed
            // once reading ends.
            using (FileStream stream = new FileStream(result.Message, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose))
            {
                try
                {
                    while (stream.Position < (stream.Length - 1))
                    {
                        token.ThrowIfCancellationRequested();

                        var item = szer.Deserialize<T>(stream);
                        items.Add(item);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);

                    return ResultMessage<IEnumerable<T>>.Fail(e.Message);
                }
            }

            return ResultMessage<IEnumerable<T>>.Succeed(items, "");
        }

        /// <summary>
        /// Each request in these methods passes through here. It times the send and logs a start
        /// line, then either a completion line with status and elapsed milliseconds, or a failure
        /// line with the exception type before rethrowing. It does not judge the status code;
        /// callers do.
        /// </summary>
        private async Task<HttpResponseMessage> SendApiRequestAsync(HttpClient client, HttpMethod method, string path, int timeoutSeconds, string operation, string serialization, Func<Task<HttpResponseMessage>> sendAsync)
        {
            // Walks the stack on every request, so each log line can name the outside method that
            // led here.
            string caller = ResolveApiCaller();
            Stopwatch timer = Stopwatch.StartNew();
            logger.Info("API request started method={0} endpoint={1} base={2} timeoutSeconds={3} operation={4} serialization={5} caller={6}", method.Method, path, client.BaseAddress, timeoutSeconds, operation, serialization, caller);
            try
            {
                HttpResponseMessage response = await sendAsync().ConfigureAwait(false);
                logger.Info("API request completed method={0} endpoint={1} base={2} statusCode={3} reason={4} elapsedMs={5} timeoutSeconds={6} operation={7} serialization={8} caller={9}", method.Method, path, client.BaseAddress, (int)response.StatusCode, response.ReasonPhrase, timer.ElapsedMilliseconds, timeoutSeconds, operation, serialization, caller);
                return response;
            }
            catch (Exception ex)
            {
                logger.Warn("API request failed method={0} endpoint={1} base={2} elapsedMs={3} timeoutSeconds={4} operation={5} serialization={6} caller={7} exceptionType={8} message={9} innerException={10}", method.Method, path, client.BaseAddress, timer.ElapsedMilliseconds, timeoutSeconds, operation, serialization, caller, ex.GetType().FullName, ex.Message, ex.InnerException?.Message);
                throw;
            }
        }

        /// <summary>
        /// Converts the client's timeout to whole seconds for logging, rounding up. Examples:
        /// HttpClient's default of 100 seconds gives 100, 2.5 seconds gives 3, an infinite timeout
        /// gives -1 and a null client gives 0.
        /// </summary>
        private static int TimeoutSeconds(HttpClient client)
        {
            if (client == null)
            {
                return 0;
            }
            if (client.Timeout == Timeout.InfiniteTimeSpan)
            {
                return -1;
            }
            return (int)Math.Ceiling(client.Timeout.TotalSeconds);
        }

        /// <summary>
        /// A timeout of zero or less leaves out the duration. Example: 30 with "/stock" gives a
        /// message ending "timed out after 30 seconds for 'stock'."
        /// </summary>
        private static string DescribeApiTimeout(string path, int timeoutSeconds, Exception exception)
        {
            string endpoint = FormatEndpoint(path);
            string duration = timeoutSeconds > 0 ? $" after {timeoutSeconds} seconds" : "";
            return $"Farm API request timed out{duration} for '{endpoint}'.";
        }

        /// <summary>
        /// A status code on the exception means the server answered with an error, as from
        /// EnsureSuccessStatusCode. Without one, the exception is reported as a connection failure.
        /// </summary>
        private static string DescribeApiHttpFailure(string path, HttpRequestException exception)
        {
            if (exception.StatusCode.HasValue)
            {
                string endpoint = FormatEndpoint(path);
                int statusCode = (int)exception.StatusCode.Value;
                // The enum name, for example NotFound, not the server's reason phrase.
                string statusText = exception.StatusCode.Value.ToString();
                return $"Farm API request failed for '{endpoint}': HTTP {statusCode} {statusText}.";
            }

            return DescribeApiConnectionFailure(path, exception);
        }

        /// <summary>
        /// Uses the inner exception's message when there is one, else the outer message. If that is
        /// blank, the message ends at the endpoint.
        /// </summary>
        private static string DescribeApiConnectionFailure(string path, Exception exception)
        {
            string endpoint = FormatEndpoint(path);
            string detail = exception.InnerException?.Message ?? exception.Message;
            if (!string.IsNullOrWhiteSpace(detail))
            {
                return "Farm API connection failed for '" + endpoint + "': " + detail;
            }
            return "Farm API connection failed for '" + endpoint + "'.";
        }

        /// <summary>
        /// Example: "/api/items" becomes "api/items"; null or whitespace becomes "unknown
        /// endpoint".
        /// </summary>
        private static string FormatEndpoint(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                return path.TrimStart('/');
            }
            return "unknown endpoint";
        }

        /// <summary>
        /// Returns the full type name plus method of the first frame that passes three tests. The
        /// frame must be outside this class, outside the System and Microsoft namespaces, and its
        /// type name must contain one of the listed fragments. If no frame matches, the result is
        /// "unknown". Any exception while inspecting frames also yields "unknown", since the value
        /// feeds logging only.
        /// </summary>
        private static string ResolveApiCaller()
        {
            try
            {
                StackFrame[] frames = new StackTrace().GetFrames();
                if (frames == null)
                {
                    return "unknown";
                }

                foreach (StackFrame frame in frames)
                {
                    var method = frame.GetMethod();
                    Type type = method?.DeclaringType;
                    if (type == null)
                    {
                        continue;
                    }

                    string methodName = method.Name;
                    // Async methods run inside a nested state-machine type named like
                    // "<GetAsync>d__12", whose frame method is MoveNext. The real method name is
                    // therefore taken from the type name, and the outer type is used instead.
                    if (type.DeclaringType != null && type.Name.Contains(">d__", StringComparison.Ordinal))
                    {
                        methodName = GetAsyncStateMachineMethodName(type.Name) ?? methodName;
                        type = type.DeclaringType;
                    }
                    // Skips this client's own frames, including its async state machines, which
                    // were mapped to this type just above.
                    if (type == typeof(YummyWebApiClient))
                    {
                        continue;
                    }

                    string ns = type.Namespace;
                    if (ns != null && (ns.StartsWith("System", StringComparison.Ordinal)
                        || ns.StartsWith("Microsoft", StringComparison.Ordinal)))
                    {
                        continue;
                    }

                    string typeName = type.Name;
                    if (typeName.Contains("WebQuery") || typeName.Contains("WebClient") || typeName.Contains("SyncSlave") || typeName.Contains("Syncer") || typeName.Contains("UpdateService") || typeName.Contains("Repository"))
                    {
                        return type.FullName + "." + methodName;
                    }
                }
            }
            catch
            {
                // Best-effort diagnostics only.
            }

            return "unknown";
        }

        /// <summary>
        /// Returns the text between the first '&lt;' and the first '&gt;'. Example:
        /// "&lt;GetAsync&gt;d__12" gives "GetAsync"; "&lt;&gt;c" gives null because nothing lies
        /// between the brackets.
        /// </summary>
        private static string GetAsyncStateMachineMethodName(string typeName)
        {
            int start = typeName.IndexOf('<');
            int end = typeName.IndexOf('>');
            if (start >= 0 && end > start + 1)
            {
                return typeName.Substring(start + 1, end - start - 1);
            }
            return null;
        }

        /// <summary>
        /// Fetches the token once and captures it, so the client carries the token that was current
        /// when it was created.
        /// </summary>
        private async Task<HttpClient> CreateHttpClientAsync(CancellationToken cancellationToken = default)
        {
            string token = await tokenProvider.GetAccessTokenAsync(cancellationToken);
            return CreateHttpClient(baseAddress, () => token);
        }

        private async Task<HttpClient> CreateHttpClientAsync(MediaTypeWithQualityHeaderValue accept, CancellationToken cancellationToken = default)
        {
            string token = await tokenProvider.GetAccessTokenAsync(cancellationToken);
            return CreateHttpClient(baseAddress, () => token, accept);
        }

        /// <summary>
        /// Also returns the token that was put on the client, so GET callers can apply the
        /// 400-without-token rule in IsAuthFailure.
        /// </summary>
        private async Task<(HttpClient client, string token)> CreateHttpClientWithTokenAsync(CancellationToken cancellationToken = default)
        {
            string token = await tokenProvider.GetAccessTokenAsync(cancellationToken);
            return (CreateHttpClient(baseAddress, () => token), token);
        }

        public HttpClient CreateHttpClient(MediaTypeWithQualityHeaderValue accept)
        {
            // Blocks on the token task. Only the Accept header is replaced; the bearer token stays.
            string token = tokenProvider.GetAccessTokenAsync().GetAwaiter().GetResult();
            HttpClient client = CreateHttpClient(baseAddress, () => token);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(accept);
            return client;
        }

        /// <summary>
        /// Compares against the exact string the current Uri was built from, so a string that
        /// differs in text but names the same address still replaces it. An invalid or null string
        /// makes the Uri constructor throw before the assignment, which keeps the old address and
        /// returns a failure.
        /// </summary>
        public async Task<ResultMessage> UpdateBaseAddress(Connections connections)
        {
            if (connections.ApiFarm == baseAddress.OriginalString)
            {
                return ResultMessage.EmptySuccess;
            }

            try
            {
                // Only clients created after this point use the new address; clients already in
                // use keep theirs.
                baseAddress = new Uri(connections.ApiFarm);
                return ResultMessage.EmptySuccess;
            }
            catch (Exception e)
            {
                return ResultMessage.Fail(e.Message);
            }
        }

        /// <summary>
        /// A null address returns a failed result instead of throwing, because the throw happens
        /// inside the try.
        /// </summary>
        public Task<ResultMessage> UpdateBaseAddress(Uri baseAddress)
        {
            try
            {
                this.baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
                return Task.FromResult(ResultMessage.EmptySuccess);
            }
            catch (Exception e)
            {
                return Task.FromResult(ResultMessage.Fail(e.Message));
            }
        }

        /// <summary>
        /// Defaults the Accept header to application/json.
        /// </summary>
        public static HttpClient CreateHttpClient(Uri baseAddress, Func<string> tokenRetriever)
        {
            var acceptHeader = new MediaTypeWithQualityHeaderValue("application/json");
            return CreateHttpClient(baseAddress, tokenRetriever, acceptHeader);
        }

        /// <summary>
        /// The returned client shares the static handler and must be disposed by the caller;
        /// disposing it leaves the handler open. A null token leaves out the Authorization header,
        /// so the request is sent without credentials.
        /// </summary>
        public static HttpClient CreateHttpClient(Uri baseAddress, Func<string> tokenRetriever, MediaTypeWithQualityHeaderValue acceptHeader)
        {
            HttpClient client = new HttpClient(SharedHttpHandler.Value, disposeHandler: false)
            {
                BaseAddress = baseAddress
            };

            client.DefaultRequestHeaders.Accept.Clear();

            client.DefaultRequestHeaders.Accept.Add(acceptHeader);

            string token = tokenRetriever();
            if (token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return client;
        }

        /// <summary>
        /// Decompression is on for gzip, deflate and Brotli. Cookies are off, so the clients that
        /// share this one handler share no cookie state. Pooled connections close after two idle
        /// minutes and are replaced after fifteen, so DNS changes are picked up over time.
        /// </summary>
        private static HttpMessageHandler CreateSharedHttpHandler()
        {
            return new SocketsHttpHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate | DecompressionMethods.Brotli,
                UseCookies = false,
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                PooledConnectionLifetime = TimeSpan.FromMinutes(15)
            };
        }

        /// <summary>
        /// Form-encodes a single pair with FormUrlEncodedContent and returns "key=value", blocking
        /// on the read. Example: key "a b" and value "c&amp;d" give "a+b=c%26d".
        /// </summary>
        public static string UrlEncode(string key, string value)
        {
            string encodedContent;
            using (var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>(key, value) }))
            {
                encodedContent = content.ReadAsStringAsync().Result;
            }
            return encodedContent;
        }

        // ReSharper disable once InconsistentNaming
        private Uri baseAddress;

        // ReSharper disable once InconsistentNaming
        private readonly ILoggerFacade logger;
        // ReSharper disable once InconsistentNaming
        private readonly IMessageStream messageStream;
        /// <summary>
        /// Seconds; the default timeout for the GET overloads, which apply it to
        /// HttpClient.Timeout.
        /// </summary>
        private const int DefaultGetTimeout = 30;
        /// <summary>
        /// Seconds; the default timeout for the POST overloads that set client.Timeout.
        /// </summary>
        private const int DefaultPostTimeout = 30;
        /// <summary>
        /// Supplies the token for each new client and performs the refresh after a 401.
        /// </summary>
        private readonly IYummyApiTokenProvider tokenProvider;
    }
}
