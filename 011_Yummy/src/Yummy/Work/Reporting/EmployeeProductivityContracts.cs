/*
 * Declares immutable positional records for recorded work: an identity key and a fuller evidence
 * row of dates, names, quantities and locations.
 */
using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Value equality covers all six fields, so identities with matching fields compare and hash equal.
/// </summary>
public sealed record RecordedWorkFactIdentity(
    string OrgCode,
    int ContractorId,
    int EmployeeId,
    int SessionId,
    WorkSourceTable Source,
    string SourceUnitKey);

public sealed record RecordedWorkUnitEvidence(
    DateTime WorkDate,
    int SessionId,
    WorkSourceTable Source,
    int EmployeeId,
    int ContractorId,
    string EmployeeName,
    string ContractorName,
    string SourceUnitKey,
    string UnitName,
    string UnitMeasure,
    decimal? RecordedQuantity,
    decimal? Kilograms,
    decimal? OuterCount,
    decimal? InnerCount,
    string DivisionCode,
    int? ActivityId,
    string ActivityName,
    int? LocationId,
    string LocationName)
{
    /// <summary>
    /// Init-only and outside the positional list, so it stays null unless set in an object
    /// initializer and is not deconstructed.
    /// </summary>
    public string? OuterContainerName { get; init; }
    public string? InnerContainerName { get; init; }
}
