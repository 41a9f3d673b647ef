
/*
 * Immutable command carrying one provider attempt status, its provider and external reference,
 * optional payloads, and when it was observed.
 */
namespace Talredex.Super;

public record ApplyProviderStatusCommand(
    Guid MessageGuid,
    SuperProvider Provider,
    string ExternalReference,
    ProviderAttemptStatus Status,
    string? ResponsePayload,
    string? ErrorPayload,
    string? ErrorSummary,
    DateTimeOffset ObservedAt
) : ICommand;
