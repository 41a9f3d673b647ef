using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// One production group of a worker session, as written into the Worker/Session CSV's JSON cell:
/// the lines of one unit, division, activity and location, their count and summed amounts (null
/// where no line recorded the value), and the distinct rates, pay-by codes and rate provenances.
/// </summary>
public sealed record RecordedWorkProductionGroupCsvValue(
    string? UnitName,
    string? UnitMeasure,
    string? DivisionCode,
    int? ActivityId,
    string? ActivityName,
    int? LocationId,
    string? LocationName,
    int LineCount,
    decimal? RecordedQuantity,
    decimal? Kilograms,
    decimal? OuterCount,
    decimal? InnerCount,
    decimal[] SourceRates,
    int[] RatePayBy,
    WorkReportValueProvenance[] RateProvenances);
