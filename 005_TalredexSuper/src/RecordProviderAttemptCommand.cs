
/*
 * Describes one provider attempt for a payday super run, with its kind and status; the artifact,
 * external reference and every payload are nullable.
 */
namespace Talredex.Super;

public record RecordProviderAttemptCommand(
    Guid MessageGuid,
    Guid PaydaySuperRunGuid,
    Guid? PaydaySuperArtifactGuid,
    SuperProvider Provider,
    ProviderAttemptKind AttemptKind,
    ProviderAttemptStatus Status,
    string? ExternalReference,
    string? RequestPayload,
    string? ResponsePayload,
    string? ErrorPayload,
    string? ErrorSummary
) : ICommand;
