using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Supplies the recorded work evidence needed for the participant-produced
/// value quantity.
/// </summary>
public sealed record RecordedWorkParticipantEvidence(
    DateTime WorkDate,
    int SessionId,
    WorkSourceTable Source,
    int EmployeeId,
    int ContractorId,
    bool HasUnit,
    bool HasQuantity,
    bool HasAnyTime,
    bool HasFinishedTime,
    bool HasPositiveOperationalHours,
    bool HasLunchValue,
    decimal? PayableHours = null,
    bool HasOverlappingTimeRows = false,
    decimal? OperationalHours = null,
    decimal? LunchHours = null);
