/*
 * Describes one recorded unit of work as an immutable record covering the worker, quantities,
 * hours, the rate with its provenance and three support flags, organisational codes and attached
 * reviews.
 */
namespace Yummy.Work.Reporting;

/// <summary>
/// Record equality compares Reviews by list reference, not by contents.
/// </summary>
public sealed record RecordedWorkFact(
    RecordedWorkFactIdentity Identity,
    DateTime WorkDate,
    string? EmployeeName,
    string? ContractorName,
    string? UnitName,
    string? UnitMeasure,
    decimal? RecordedQuantity,
    decimal? Kilograms,
    decimal? OuterCount,
    decimal? InnerCount,
    decimal? OperationalHours,
    decimal? PayableHours,
    string? HoursGrain,
    decimal? LunchHours,
    decimal? SourceRate,
    int? RatePayBy,
    WorkReportValueProvenance? RateProvenance,
    bool RateSupportsInternalEstimate,
    bool RateSupportsPayrollCompatibility,
    bool RateSupportsContractorInvoice,
    string? DivisionCode,
    int? ActivityId,
    string? ActivityName,
    int? LocationId,
    string? LocationName,
    IReadOnlyList<RecordedWorkFactReview> Reviews)
{
    /// <summary>
    /// Init-only properties outside the constructor are set by an object initializer or a
    /// with-expression, and any left out stay null.
    /// </summary>
    public string? OuterContainerName { get; init; }
    public string? InnerContainerName { get; init; }
    public decimal? ReferenceRate { get; init; }
    /// <summary>
    /// Recomputed on each read, so it follows SourceRate through with-copies and is null whenever
    /// SourceRate is null.
    /// </summary>
    public decimal? EffectiveWorkerRate => SourceRate;
    public string? PieceRateMode { get; init; }
    public decimal? ReferenceHourlyRate { get; init; }
    public decimal? EmployeeHourlyRate { get; init; }
    public string? EmploymentBasis { get; init; }
}
