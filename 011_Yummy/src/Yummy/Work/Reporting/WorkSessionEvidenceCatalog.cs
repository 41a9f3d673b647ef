namespace Yummy.Work.Reporting;

using Yummy.Performance;

/// <summary>
/// Stable key for one source session/person join.
/// </summary>
public sealed record RecordedWorkSessionParticipantKey(
	int SessionId,
	WorkSourceTable Source,
	int EmployeeId );

/// <summary>
/// Participant facts as recorded in the work source.
/// These are source facts, not organizing-pay semantics.
/// </summary>
public sealed record RecordedWorkSessionParticipantEvidence(
	RecordedWorkSessionParticipantKey Key,
	int ContractorId,
	string EmployeeName,
	decimal? OperationalHours,
	decimal? LunchHours,
	bool HasAnyTime,
	bool HasOverlappingTimeRows,
	string? DivisionCode,
	int? ActivityId,
	int? LocationId );

/// <summary>
/// Work-unit evidence linked to a participant session.
/// </summary>
public sealed record RecordedWorkSessionUnitEvidence(
	RecordedWorkSessionParticipantKey Participant,
	string? SourceUnitKey,
	string UnitName,
	string UnitMeasure,
	decimal? RecordedQuantity,
	decimal? Kilograms,
	decimal? OuterCount,
	decimal? InnerCount,
	decimal? SourceRate,
	int? RatePayBy );
