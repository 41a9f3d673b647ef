using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Supplies the current rate fields needed for a purpose-specific recorded-work
/// estimate. Existence of the value alone is not payroll authority.
/// </summary>
public sealed record RecordedWorkRateEvidence(
    int SessionId,
    WorkSourceTable Source,
    string UnitName,
    bool HasPositiveRate,
    WorkReportValueProvenance Provenance,
    int? EmployeeId = null,
    decimal? Rate = null,
    int? PayBy = null)
{
    public string? SourceUnitKey { get; init; }
    public decimal? ReferenceRate { get; init; }
    /// <summary>
    /// Mirrors Rate and adds no logic of its own, so it is null whenever Rate is null, and a rate
    /// set through Rate is never separate from this worker rate.
    /// </summary>
    public decimal? EffectiveWorkerRate => Rate;
    public string? PieceRateMode { get; init; }
    public decimal? ReferenceHourlyRate { get; init; }
    public decimal? EmployeeHourlyRate { get; init; }
    public string? EmploymentBasis { get; init; }
}
