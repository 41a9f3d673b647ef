/*
 * Gives sync operations timing and diagnostic hooks that do nothing. Start returns null, and
 * ApiCompleted and Completed ignore their arguments, so callers can pass that null back without
 * any checks.
 */
using Yummy.Logging;

namespace Yummy.Client.Sync
{
    /// <summary>
    /// Hooks for sync timing/diagnostics. Every member is a no-op, so callers
    /// don't need their own guards.
    /// </summary>
    internal static class SyncMetrics
    {
        public static bool Enabled { get; set; } = false;

        /// <summary>
        /// Returns null whatever client is passed, so the metrics object that callers carry is
        /// always null.
        /// </summary>
        public static object? Start(YummyWebApiClient? webapi = null) => null;

        public static void ApiCompleted(object? metrics)
        {
        }

        /// <summary>
        /// Accepts the full outcome of one pull, such as record counts and sync versions, but
        /// records none of it.
        /// </summary>
        public static void Completed(
            ILoggerFacade logger,
            object? metrics,
            string title,
            string syncerType,
            string entityType,
            string pullMode,
            bool success,
            int? recordCount = null,
            int? deletedCount = null,
            long? syncVersionBefore = null,
            long? syncVersionAfter = null,
            string? message = null,
            string? errorType = null,
            string? errorMessage = null,
            int? recordsPhysicallyDeleted = null)
        {
        }
    }
}
