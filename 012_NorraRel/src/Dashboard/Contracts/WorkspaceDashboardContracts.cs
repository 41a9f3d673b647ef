/*
 * Immutable records for a workspace home view of one work date: a snapshot holds a day summary and
 * session items, each listing worker counts per contractor.
 */
namespace NorraRel.Dashboard.Contracts;

public sealed record WorkspaceHomeContractorBreakdown(
    int ContractorId,
    string ContractorName,
    int EmployerId,
    int WorkerCount);

public sealed record WorkspaceHomeSessionItem(
    int? SessionId,
    string? SessionTitle,
    string ActivityName,
    string? SessionDescription,
    string DivisionCode,
    string DivisionName,
    int LocationId,
    string LocationName,
    int SessionWorkerCount,
    DateTimeOffset StartTime,
    DateTimeOffset? FinishTime,
    bool IsOngoing,
    string PayCalculator,
    IReadOnlyList<WorkspaceHomeContractorBreakdown> Contractors);

/// <summary>
/// SessionCount is stored apart from Sessions, so nothing here keeps it equal to the list length;
/// StatusMessage is null when omitted.
/// </summary>
public sealed record WorkspaceHomeSnapshot(
    DateOnly WorkDate,
    int SessionCount,
    OrgDaySummary DaySummary,
    IReadOnlyList<WorkspaceHomeSessionItem> Sessions,
    string? StatusMessage = null);
