using System;

namespace Talredex.Work;

// Identifies a hosted session and where its import landed.
public record HostedWorkImportReference(
    int HostSessionId,
    int SourceTable,
    int ImportedSessionId,
    int ImportedSessionCount);

// Repeat, not built: IHostedWorkImportStatusReader.cs holds the same enum with the same values.
#if SECOND_COPY
// The import status of a hosted session.
public enum HostedWorkImportStatus
{
    NotImported,
    Imported,
    DuplicateImport
}
#endif

// A session offered for import, next to its import status.
// Composed from a summary rather than repeating its fields.
public record HostedWorkSessionCandidate(
    ContractorSessionSummary Session,
    HostedWorkImportStatus Status,
    int? ImportedSessionId,
    int ImportedSessionCount,
    bool HasAnomaly = false)
{
    /// <summary>
    /// These members forward to the wrapped summary, so the candidate can stand in where the
    /// summary's fields are read by name.
    /// </summary>
    public int? SessionId => Session.SessionId;
    public string? SessionTitle => Session.SessionTitle;
    public DateTime WorkDate => Session.WorkDate;
    public string DivisionCode => Session.DivisionCode;
    public string DivisionName => Session.DivisionName;
    public int LocationId => Session.LocationId;
    public string LocationName => Session.LocationName;
    public int ActivityId => Session.ActivityId;
    public string ActivityName => Session.ActivityName;
    public int ContractorId => Session.ContractorId;
    public string ContractorName => Session.ContractorName;
    public int EmployerId => Session.EmployerId;
    public string OrgCode => Session.OrgCode;
    public int WorkerCount => Session.WorkerCount;
    public DateTimeOffset StartTime => Session.StartTime;
    public DateTimeOffset? FinishTime => Session.FinishTime;
    public bool IsOngoing => Session.IsOngoing;
    public string PayCalculator => Session.PayCalculator;
    public int SourceTable => Session.SourceTable;
    /// <summary>
    /// Falls back to ActivityName alone when the title is null or whitespace.
    /// </summary>
    public string SessionDescription => Session.SessionDescription;

    /// <summary>
    /// Both Imported and DuplicateImport count as imported, so any status added to the enum later
    /// is treated as imported unless this check changes.
    /// </summary>
    public bool IsImported => Status != HostedWorkImportStatus.NotImported;
    /// <summary>
    /// Deletion is offered exactly when the session is imported, DuplicateImport included.
    /// </summary>
    public bool CanDelete => IsImported;

    /// <summary>
    /// Any status without its own arm, NotImported included, shows "Not imported".
    /// </summary>
    public string StatusText => Status switch
    {
        HostedWorkImportStatus.Imported => "Imported",
        HostedWorkImportStatus.DuplicateImport => "Duplicate import",
        _ => "Not imported"
    };
}
