/*
 * Immutable snapshot of a read model's freshness: delivery mode, state, data timestamp, refresh
 * progress, last attempt time, suggested retry delay and message.
 */
namespace Talredex.ReadModels;

public sealed record ReadModelFreshness
{
    public ReadModelDeliveryMode DeliveryMode { get; init; }

    public ReadModelFreshnessState State { get; init; }

    public DateTimeOffset? DataAsOf { get; init; }

    public bool RefreshInProgress { get; init; }

    public TimeSpan? SuggestedRetryDelay { get; init; }

    public DateTimeOffset? LastRefreshAttemptAt { get; init; }

    public string? Message { get; init; }
}
