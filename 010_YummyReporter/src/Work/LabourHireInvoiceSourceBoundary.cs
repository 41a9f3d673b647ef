using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>One validation finding on a charge source row.</summary>
public sealed record LabourHireInvoiceReview(string Code, string Message);

/// <summary>
/// A candidate source fact for an employer charge.
/// </summary>
public sealed record LabourHireInvoiceSourceLine(
    string SourceStage,
    string OrgCode,
    int ContractorId,
    string ContractorName,
    DateTime WorkDate,
    int EmployeeId,
    int SessionId,
    string SourceUnitKey,
    string DivisionCode,
    int? ActivityId,
    string ActivityName,
    int? LocationId,
    string LocationName,
    string UnitName,
    string QuantityBasis,
    decimal? Quantity,
    decimal? Rate,
    string RateProvenance,
    bool RateIsInvoiceAuthoritative,
    IReadOnlyList<LabourHireInvoiceReview> Reviews)
{
    /// <summary>Optional comparison rate.</summary>
    public decimal? ReferenceRate { get; init; }

    /// <summary>
    /// Records how the amount was derived; defaults to the enum's zero value when not set.
    /// </summary>
    public RecordedWorkAmountBasis CalculationBasis { get; init; }

    /// <summary>
    /// Left null unless set, since the property has no initializer.
    /// </summary>
    public string CalculationStatus { get; init; }

    /// <summary>
    /// Left null unless set; an empty or null value does not by itself show that payroll rules are
    /// complete.
    /// </summary>
    public string PayrollRulesOutstanding { get; init; }
}
