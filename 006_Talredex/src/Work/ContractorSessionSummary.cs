using System;

namespace Talredex.Work;

// Contractor-facing session row: the pickable summary of a work session.

public record ContractorSessionSummary(
    int? SessionId,
    string? SessionTitle,
    DateTime WorkDate,
    string DivisionCode,
    string DivisionName,
    int LocationId,
    string LocationName,
    int ActivityId,
    string ActivityName,
    int ContractorId,
    string ContractorName,
    int EmployerId,
    string OrgCode,
    int WorkerCount,
    DateTimeOffset StartTime,
    DateTimeOffset? FinishTime,
    bool IsOngoing,
    string PayCalculator,
    // Which source table the session came from; defaults to 0.
    int SourceTable = 0)
{
    // Name for a row in a pick-a-session list.
    public string SessionDescription =>
        string.IsNullOrWhiteSpace(SessionTitle)
            ? ActivityName
            : $"{SessionTitle} {ActivityName}";
}
