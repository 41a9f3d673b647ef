/*
 * Asks the central web API for the newest release a client may move to, given an app code,
 * channel, current version and organisation code. The endpoint prefix is normalised once in the
 * constructor and put in front of every request path. Exceptions from the API client become failed
 * Results that carry only their message. UpdateConnections points the client at a new API root.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Talredex;
using Talredex.Central;

namespace Yummy.Client.Central
{
    public class AppReleaseManifestWebQuery
    {
        private readonly YummyWebApiClient apiClient;
        private readonly string endpointPrefix;

        public AppReleaseManifestWebQuery(YummyWebApiClient apiClient, string? endpointPrefix = null)
        {
            this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
            this.endpointPrefix = NormalizeEndpointPrefix(endpointPrefix);
        }

        public async Task<Result<AppReleasePackage>> GetLatestEligibleAsync(
            string appCode,
            string? channel,
            string currentVersion,
            string organisationCode)
        {
            // Each value is URL-escaped. A null or blank channel becomes "stable", and a null
            // organisation code is sent empty. For example, prefix "v2/" with app "fms" gives
            // "v2/central/app-releases/latest?appCode=fms&channel=stable&...".
            var endpoint =
                $"{endpointPrefix}central/app-releases/latest?" +
                $"appCode={Uri.EscapeDataString(appCode)}" +
                $"&channel={Uri.EscapeDataString(string.IsNullOrWhiteSpace(channel) ? "stable" : channel)}" +
                $"&currentVersion={Uri.EscapeDataString(currentVersion)}" +
                $"&organisationCode={Uri.EscapeDataString(organisationCode ?? "")}";

            try
            {
                return await apiClient.GetAsync<Result<AppReleasePackage>>(endpoint);
            }
            catch (Exception exception)
            {
                return Result.Fail<AppReleasePackage>(exception.Message);
            }
        }

        public Task<Yummy.Types.ResultMessage> UpdateConnections(Yummy.Central.Connections connections)
        {
            return apiClient.UpdateBaseAddress(new Uri(connections.ApiRoot));
        }

        private static string NormalizeEndpointPrefix(string? endpointPrefix)
        {
            if (string.IsNullOrWhiteSpace(endpointPrefix))
                return "";

            // Whitespace is trimmed before slashes, so " /v2/ " becomes "v2/". A prefix made only
            // of slashes trims to nothing and yields "".
            var trimmed = endpointPrefix.Trim().Trim('/');
            return trimmed.Length == 0 ? "" : trimmed + "/";
        }
    }
}
