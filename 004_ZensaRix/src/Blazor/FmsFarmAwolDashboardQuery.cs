/*
 * Fetches the AWOL dashboard summary for one work date from the loaded farm API. It returns an
 * empty summary for that date when no farm is loaded, when the body is null, or when the call
 * throws after the exception is logged.
 */
using Talredex.Central;
using System;
using System.Threading;
using System.Threading.Tasks;
using Yummy.Dashboard;
using Yummy.Logging;

namespace ZensaRix.Blazor
{
    /// <summary>
    /// Retrieves the AWOL dashboard read model from the loaded farm API.
    /// </summary>
    public sealed class FmsFarmAwolDashboardQuery : IFarmAwolDashboardQuery
    {
        private readonly FmsBlazorHostState hostState;
        private readonly ILoggerFacade logger;

        /// <summary>
        /// Initialises the dashboard query.
        /// </summary>
        /// <param name="hostState">Shared FMS Blazor host state.</param>
        /// <param name="logger">Application logger.</param>
        public FmsFarmAwolDashboardQuery(
            FmsBlazorHostState hostState,
            ILoggerFacade logger)
        {
            this.hostState = hostState;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<AwolDashboardSummaryPayload> GetSummaryAsync(
            OrgSumm organisation,
            DateOnly workDate,
            CancellationToken cancellationToken = default)
        {
            // Only workDate reaches the route, formatted yyyy-MM-dd, and the request is sent with
            // a timeout argument of 20.
            var runtime = hostState.Runtime;
            if (runtime.ApiClient is null)
                return CreateEmpty(workDate);
            try
            {
                return await runtime.ApiClient.GetSystemTextJsonAsync<AwolDashboardSummaryPayload>(
                    $"dashboard/awol/{workDate:yyyy-MM-dd}", 20)
                    ?? CreateEmpty(workDate);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return CreateEmpty(workDate);
            }
        }

        /// <summary>
        /// Uses workDate for all three date fields, zero for all three counts and empty contractor
        /// and worker lists, so every failure case gives the caller the same empty summary.
        /// </summary>
        private static AwolDashboardSummaryPayload CreateEmpty(DateOnly workDate)
            => new(
                workDate,
                workDate,
                workDate,
                0,
                0,
                0,
                Array.Empty<AwolContractorSummary>(),
                Array.Empty<AwolWorkerRow>());
    }
}
