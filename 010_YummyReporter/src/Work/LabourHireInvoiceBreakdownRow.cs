/*
 * An immutable record holding one invoice breakdown line's identifying fields, quantity, rate and
 * amount figures, and review items. Init-only properties add optional calculation details, and two
 * read-only properties derive report values from the constructor fields.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work
{
    public sealed record LabourHireInvoiceBreakdownRow(
        string SourceStage,
        string OrgCode,
        int ContractorId,
        string ContractorName,
        DateTime WorkDate,
        string DivisionCode,
        int? ActivityId,
        string ActivityName,
        int? LocationId,
        string LocationName,
        string UnitName,
        string QuantityBasis,
        decimal? Rate,
        string RateProvenance,
        bool RateIsInvoiceAuthoritative,
        int WorkerCount,
        int SessionCount,
        int SourceLineCount,
        decimal? Quantity,
        decimal? ObservedRateAmount,
        decimal? InvoiceReadyAmount,
        IReadOnlyList<LabourHireInvoiceReview> Reviews)
    {
        public decimal? ReferenceRate { get; init; }

        /// <summary>
        /// Rows that never set a basis default to Unavailable.
        /// </summary>
        public RecordedWorkAmountBasis CalculationBasis { get; init; }
            = RecordedWorkAmountBasis.Unavailable;

        public string? CalculationStatus { get; init; }

        public string? PayrollRulesOutstanding { get; init; }

        /// <summary>
        /// Returns ObservedRateAmount, not InvoiceReadyAmount, so it is null whenever no observed
        /// amount was supplied.
        /// </summary>
        public decimal? CalculatedAmount => ObservedRateAmount;

        /// <summary>
        /// A null Rate gives "Not set" whatever the authoritative flag says; otherwise the flag
        /// chooses between "Approved" and "Not approved".
        /// </summary>
        public string RateStatus => Rate is null
            ? "Not set"
            : RateIsInvoiceAuthoritative
                ? "Approved"
                : "Not approved";
    }
}
