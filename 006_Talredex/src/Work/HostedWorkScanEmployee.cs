/*
 * Immutable scan summary for one source employee: optional worker and destination ids, session and
 * row counts, readiness, session keys and action points.
 */
namespace Talredex.Work;

public sealed record HostedWorkScanEmployee(
    int SourceEmployeeId,
    string SourceEmployeeName,
    long? WorkerId,
    int? DestinationEmployeeId,
    int SessionCount,
    int TimeRowCount,
    int PieceRowCount,
    HostedWorkScanReadiness Readiness,
    IReadOnlyList<string> SessionKeys,
    IReadOnlyList<HostedWorkScanActionPoint> ActionPoints);
