/*
 * Queued command requesting a scan of hosted work imports over a date range.
 */
using Talredex.Security;

namespace Talredex.Work;

/// <summary>
/// When omitted, the three source filters stay null and StrictPerfectImport is true.
/// </summary>
public record ScanHostedWorkImportCommand(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime StartDate,
    DateTime EndDate,
    int? SourceSessionId = null,
    int? SourceTable = null,
    int? SourceEmployeeId = null,
    bool StrictPerfectImport = true) : IQueuedCommand;
