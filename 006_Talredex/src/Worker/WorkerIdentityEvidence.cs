namespace Talredex.Worker;

/// <summary>
/// Describes how strongly two identity snapshots describe the same worker.
/// This is evidence returned to callers; it does not decide whether an employer can approve a link.
/// </summary>
public sealed record WorkerIdentityEvidence(
    WorkerIdentityMatchKind MatchKind,
    decimal MatchScore,
    bool CanLink,
    string[] MatchReasons,
    string[] ConflictReasons);
