
/*
 * Immutable scan summary for one work session, keyed by SessionKey: source metadata,
 * worker-mapping and missing-data counts, import-status flags, readiness and action points.
 */
namespace Talredex.Work;

/// <summary>
/// Reconciliation defaults to null, so callers may omit it. Record equality compares the lists by
/// reference, not by contents.
/// </summary>
public sealed record HostedWorkScanSession(
    string SessionKey,
    int? SourceSessionId,
    string SourceTable,
    DateTime WorkDate,
    string Title,
    string Description,
    string DivisionCode,
    int? LocationId,
    string? LocationName,
    int? ActivityId,
    int SourceWorkerCount,
    int MappedWorkerCount,
    int MissingSourceWorkerIdCount,
    int MissingDestinationEmployeeCount,
    int TimeRowCount,
    int PieceRowCount,
    int MissingRateCount,
    bool DestinationMetadataReady,
    int? DestinationSessionId,
    bool AlreadyImported,
    bool PartialImportSuspected,
    HostedWorkScanReadiness Readiness,
    IReadOnlyList<HostedWorkScanActionPoint> ActionPoints,
    HostedWorkSessionReconciliation? Reconciliation = null);
