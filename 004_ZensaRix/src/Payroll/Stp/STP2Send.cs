using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Yummy.Payroll.Stp;
using Yummy.Types;

namespace ZensaRix.Payroll.Stp
{
    /// <summary>
    /// The Single Touch client: signs the payroll user in to the Single Touch B2C tenant, posts
    /// STP2 pay events to the event end point and reads their outcome from the poll end point.
    /// SingleTouchInit must run before any other call.
    /// </summary>
    public class STP2Send
    {
        private readonly bool useEmbeddedBrowser;
        private readonly HttpClient http = new HttpClient();
        private IPublicClientApplication app;
        private string apiEndPoint;
        private string apiPollEndPoint;
        private string[] apiScopes;
        private string cacheFile;

        public STP2Send(bool useEmbeddedBrowser)
        {
            this.useEmbeddedBrowser = useEmbeddedBrowser;
        }

        /// <summary>
        /// Sets up the sign-in client for the tenant's sign-up/sign-in policy, with its token cache
        /// kept in the app data folder. A problem is reported through msg, which stays empty on
        /// success.
        /// </summary>
        public void SingleTouchInit(string appDataFolder, string apiEndPoint, string apiPollEndPoint, string[] apiScopes, string clientId, string tenant, string policySignUpSignIn, ref string msg)
        {
            try
            {
                this.apiEndPoint = apiEndPoint;
                this.apiPollEndPoint = apiPollEndPoint;
                this.apiScopes = apiScopes;
                cacheFile = Path.Combine(appDataFolder, "singletouch.msalcache");
                app = PublicClientApplicationBuilder.Create(clientId)
                    .WithB2CAuthority($"https://{tenant}.b2clogin.com/tfp/{tenant}.onmicrosoft.com/{policySignUpSignIn}")
                    .WithRedirectUri("http://localhost")
                    .Build();
                app.UserTokenCache.SetBeforeAccess(args =>
                {
                    if (File.Exists(cacheFile))
                        args.TokenCache.DeserializeMsalV3(File.ReadAllBytes(cacheFile));
                });
                app.UserTokenCache.SetAfterAccess(args =>
                {
                    if (args.HasStateChanged)
                        File.WriteAllBytes(cacheFile, args.TokenCache.SerializeMsalV3());
                });
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
        }

        /// <summary>
        /// Signed in when a cached account still gets a token without prompting.
        /// </summary>
        public async Task<(bool signedIn, string message, string Username)> IsSignedIn()
        {
            try
            {
                var token = await acquireSilentAsync();
                return token == null ? (false, "No signed in account", null) : (true, "", token.Account?.Username);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Interactive sign-in, in the embedded or the system browser as set when made.
        /// </summary>
        public async Task<(bool signedIn, string message, string Username)> SignIn()
        {
            try
            {
                var token = await app.AcquireTokenInteractive(apiScopes)
                    .WithUseEmbeddedWebView(useEmbeddedBrowser)
                    .ExecuteAsync();
                return (true, "", token.Account?.Username);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Removes every cached account; a failure comes back as text starting "Error".
        /// </summary>
        public async Task<string> SignOut()
        {
            try
            {
                foreach (var account in await app.GetAccountsAsync())
                    await app.RemoveAsync(account);
                return "Signed out";
            }
            catch (Exception ex)
            {
                return "Error signing out: " + ex.Message;
            }
        }

        /// <summary>
        /// Posts the pay events as JSON with the signed-in user's token; the service's reply text
        /// is the message, and the call succeeds when the service accepts the request.
        /// </summary>
        public async Task<ResultMessage> SingleTouchSendMessage(List<Stp2EventPayer> events)
        {
            try
            {
                var token = await acquireSilentAsync();
                if (token == null)
                    return ResultMessage.Fail("Not signed in to Single Touch");
                using var request = new HttpRequestMessage(HttpMethod.Post, apiEndPoint)
                {
                    Content = new StringContent(JsonSerializer.Serialize(events), Encoding.UTF8, "application/json")
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                using var response = await http.SendAsync(request);
                var text = await response.Content.ReadAsStringAsync();
                return new ResultMessage(response.IsSuccessStatusCode, text);
            }
            catch (Exception ex)
            {
                return ResultMessage.Fail("Error sending to Single Touch: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the poll end point for the outcome of the pay event lodged under the ABN, declarer
        /// and payroll transaction id. response is the outcome ("Success", "Pending", "Failure" or
        /// empty when nothing matched) and message the service's detail; Success is false only when
        /// the request itself failed.
        /// </summary>
        public async Task<(bool Success, string message, string response)> CheckResponse(string abn, string declarer, string payrollTrxId)
        {
            try
            {
                var token = await acquireSilentAsync();
                if (token == null)
                    return (false, "Not signed in to Single Touch", null);
                var url = $"{apiPollEndPoint}?abn={Uri.EscapeDataString(abn ?? "")}&declarer={Uri.EscapeDataString(declarer ?? "")}&payrollTrxId={Uri.EscapeDataString(payrollTrxId ?? "")}";
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                using var reply = await http.SendAsync(request);
                var text = await reply.Content.ReadAsStringAsync();
                if (!reply.IsSuccessStatusCode)
                    return (false, text, null);
                return ReadPollReply(text);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// The poll reply: a JSON object with response and message, or the bare outcome text.
        /// </summary>
        internal static (bool Success, string message, string response) ReadPollReply(string text)
        {
            try
            {
                using var doc = JsonDocument.Parse(text);
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    string read(string name) => doc.RootElement.EnumerateObject()
                        .FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).Value is { ValueKind: JsonValueKind.String } v
                        ? v.GetString() : null;
                    return (true, read("message") ?? "", read("response") ?? "");
                }
                if (doc.RootElement.ValueKind == JsonValueKind.String)
                    return (true, "", doc.RootElement.GetString());
            }
            catch (JsonException)
            {
            }
            return (true, "", text?.Trim() ?? "");
        }

        private async Task<AuthenticationResult> acquireSilentAsync()
        {
            var account = (await app.GetAccountsAsync()).FirstOrDefault();
            if (account == null)
                return null;
            try
            {
                return await app.AcquireTokenSilent(apiScopes, account).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                return null;
            }
        }
    }
}
