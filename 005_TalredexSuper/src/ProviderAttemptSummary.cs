/*
 * Positional record summarising one provider attempt within a run: kind, status, references and
 * timing.
 */
namespace Talredex.Super;

/// <summary>
/// CompletedAt is nullable, unlike StartedAt.
/// </summary>
public record ProviderAttemptSummary(
    Guid PaydaySuperRunGuid,
    Guid? PaydaySuperArtifactGuid,
    SuperProvider Provider,
    ProviderAttemptKind AttemptKind,
    ProviderAttemptStatus Status,
    string? ExternalReference,
    string? ErrorSummary,
    DateTimeOffset StartedAt,
    DateTimeOffset? CompletedAt);
