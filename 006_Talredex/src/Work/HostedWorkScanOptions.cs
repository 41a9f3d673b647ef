/*
 * Scan settings: the source filters default to null, and strict import and both detail flags
 * default to true.
 */
namespace Talredex.Work;

public sealed record HostedWorkScanOptions(
    bool StrictPerfectImport = true,
    int? SourceSessionId = null,
    int? SourceTable = null,
    int? SourceEmployeeId = null,
    bool IncludeSessionDetails = true,
    bool IncludeEmployeeDetails = true
);
