/*
 * Reads employment timeline issue data from the farm's HTTP API through the host state's API
 * client. Every call returns a payload with a message instead of throwing. The scope list and
 * scope count calls share GetAsync, which builds the date query string. GetAsync returns a
 * caller-built failure payload when no client is loaded, the server returns null, or the request
 * throws. ScanScopeAsync follows the same pattern but adds an escaped scope code and has its own
 * messages for each case.
 */
using System.Globalization;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor
{
    public sealed class FmsEmploymentAlignmentSource(FmsBlazorHostState hostState,
                                                     ILoggerFacade logger) : IEmploymentAlignmentSource
    {
        public Task<EmploymentAlignmentScopeListPayload> ListScopesAsync(
            DateOnly from,
            DateOnly to,
            CancellationToken cancellationToken = default) =>
            GetAsync("scopes",
                     from,
                     to,
                     new EmploymentAlignmentScopeListPayload([],
                                                            "The employment scope list could not reach the server."));

        public Task<EmploymentAlignmentScopeCountPayload> ScanScopeCountsAsync(
            DateOnly from,
            DateOnly to,
            CancellationToken cancellationToken = default) =>
            GetAsync("scope-counts",
                     from,
                     to,
                     new EmploymentAlignmentScopeCountPayload([],
                                                             "The employment count scan could not reach the server."));

        public async Task<PeopleGroupListPayload<EmploymentTimelineIssueRow>> ScanScopeAsync(
            string organisationCode,
            DateOnly from,
            DateOnly to,
            CancellationToken cancellationToken = default)
        {
            var apiClient = hostState.Runtime.ApiClient;
            if (apiClient is null)
                return new PeopleGroupListPayload<EmploymentTimelineIssueRow>([], "No farm is loaded.");

            try
            {
                // The scope code is escaped so that characters such as & or spaces cannot split
                // the query string. The 60 argument is the same one GetAsync passes.
                var path = $"people/groups/employment-timeline-issues?scopeCode={Uri.EscapeDataString(organisationCode)}&{Dates(from, to)}";
                return await apiClient.GetSystemTextJsonAsync<PeopleGroupListPayload<EmploymentTimelineIssueRow>>(path, 60) ??
                       new PeopleGroupListPayload<EmploymentTimelineIssueRow>([], "The server returned no employment scan result.");
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return new PeopleGroupListPayload<EmploymentTimelineIssueRow>([], "The employment scan could not reach the server.");
            }
        }

        /// <summary>
        /// The same failure object covers a missing client, a null response and an exception. A
        /// list or count caller therefore sees its "could not reach the server" message even when
        /// no farm is loaded.
        /// </summary>
        private async Task<T> GetAsync<T>(string suffix, DateOnly from, DateOnly to, T failure)
        {
            var apiClient = hostState.Runtime.ApiClient;
            if (apiClient is null)
                return failure;
            try
            {
                return await apiClient.GetSystemTextJsonAsync<T>($"people/groups/employment-timeline-issues/{suffix}?{Dates(from, to)}", 60) ?? failure;
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return failure;
            }
        }

        /// <summary>
        /// Both dates use a fixed yyyy-MM-dd pattern with the invariant culture, so the query does
        /// not vary with the current culture's calendar or digits.
        /// </summary>
        private static string Dates(DateOnly from, DateOnly to) =>
            "from=" + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
            "&to=" + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
