using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Compatibility identity for one recorded work session.
/// </summary>
public sealed record RecordedWorkSessionReference(
    string OrgCode,
    int SessionId,
    DateTime WorkDate,
    WorkSourceTable Source,
    string DivisionCode,
    int? ActivityId,
    int? LocationId);
