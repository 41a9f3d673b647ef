/*
 * Immutable summary record for one generated payday super artifact.
 */
namespace Talredex.Super;

/// <summary>
/// As a positional record, two summaries are equal only when every field, GeneratedAt included,
/// matches.
/// </summary>
public record PaydaySuperArtifactSummary(
    Guid PaydaySuperArtifactGuid,
    Guid PaydaySuperRunGuid,
    PaydaySuperArtifactType ArtifactType,
    PaydaySuperArtifactFormat Format,
    PaydaySuperArtifactPurpose Purpose,
    PaydaySuperArtifactLifecycleStatus LifecycleStatus,
    string FileName,
    string ContentHash,
    int IncludedLineCount,
    decimal IncludedTotal,
    DateTimeOffset GeneratedAt);
