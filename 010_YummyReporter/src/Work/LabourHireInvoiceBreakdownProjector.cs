/*
 * Turns a Recorded Work contractor-invoice result into invoice breakdown rows in two steps.
 * FromRecordedWork maps each production-detail fact to one source line, taking quantity, basis and
 * approval from RecordedWorkRatedValueProjector. Project then groups lines that agree on every
 * descriptive and rate field, sums quantities, multiplies by the group rate and counts distinct
 * workers, sessions and source units. The result is sorted so the same input yields the same row
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// Converts a finalized Recorded Work contractor-invoice result into the frozen invoice contract.
/// </summary>
public static class LabourHireInvoiceBreakdownProjector
{
    public const string Version = "labour-hire-invoice-breakdown-v1";

    /// <summary>
    /// Produces one ungrouped line per production-detail row; Rate is the fact's effective worker
    /// rate, and RateIsInvoiceAuthoritative is the rated value's approval flag.
    /// </summary>
    public static IReadOnlyList<LabourHireInvoiceSourceLine> FromRecordedWork(RecordedWorkReportResult result)
    {
        ArgumentNullException.ThrowIfNull(result);
        result.Validate();

        return result.Report.ProductionDetail.Select(row =>
        {
            var fact = row.Fact;
            // Every fact is evaluated against the report's single ObservedAt time, not a per-row
            // time.
            var rate = RecordedWorkRatedValueProjector.Project(fact, result.Report.SourceContext.ObservedAt);

            return new LabourHireInvoiceSourceLine(
                SourceStage: "RecordedWork",
                OrgCode: fact.Identity.OrgCode,
                ContractorId: fact.Identity.ContractorId,
                ContractorName: fact.ContractorName,
                WorkDate: fact.WorkDate.Date,
                EmployeeId: fact.Identity.EmployeeId,
                SessionId: fact.Identity.SessionId,
                SourceUnitKey: fact.Identity.SourceUnitKey,
                DivisionCode: fact.DivisionCode,
                ActivityId: fact.ActivityId,
                ActivityName: fact.ActivityName,
                LocationId: fact.LocationId,
                LocationName: fact.LocationName,
                UnitName: fact.UnitName,
                QuantityBasis: rate.QuantityBasis,
                Quantity: rate.Quantity,
                Rate: fact.EffectiveWorkerRate,
                RateProvenance: fact.RateProvenance?.ToString() ?? string.Empty,
                RateIsInvoiceAuthoritative: rate.RateApproved,
                Reviews: fact.Reviews.Select(review => new LabourHireInvoiceReview(
                    review.Code.ToString(),
                    review.Message)).ToArray())
            {
                ReferenceRate = fact.ReferenceRate,
                CalculationBasis = rate.AmountBasis,
                CalculationStatus = rate.CalculationStatus,
                PayrollRulesOutstanding = string.Join("|", rate.OutstandingRules),
            };
        }).ToArray();
    }

    public static IReadOnlyList<LabourHireInvoiceBreakdownRow> Project(
        IEnumerable<LabourHireInvoiceSourceLine> source)
    {
        ArgumentNullException.ThrowIfNull(source);

        // Rows are ordered by contractor name, date and rate, with null rates first under the
        // default comparer, then by activity, location and unit names; all name comparisons ignore
        // case.
        return source
            .GroupBy(line => new
            {
                line.SourceStage,
                line.OrgCode,
                line.ContractorId,
                line.ContractorName,
                WorkDate = line.WorkDate.Date,
                line.DivisionCode,
                line.ActivityId,
                line.ActivityName,
                line.LocationId,
                line.LocationName,
                line.UnitName,
                line.QuantityBasis,
                line.Rate,
                line.ReferenceRate,
                line.CalculationBasis,
                line.CalculationStatus,
                line.PayrollRulesOutstanding,
                line.RateProvenance,
                line.RateIsInvoiceAuthoritative,
            })
            .Select(group =>
            {
                // Null quantities are skipped, so lines with 2.5, null and 1.5 give 4, and at rate
                // 30 the amount is 120. If every quantity is null, or the rate is null, the amount
                // stays null rather than zero.
                var quantity = SumNullable(group.Select(line => line.Quantity));
                var calculatedAmount = quantity.HasValue && group.Key.Rate.HasValue
                    ? quantity.Value * group.Key.Rate.Value
                    : (decimal?)null;
                // Reviews from all lines in the group are merged, deduplicated on code and message
                // together, and ordered ordinally for stable output; a line whose review list is
                // null counts as having none.
                var reviews = group
                    .SelectMany(line => line.Reviews ?? Array.Empty<LabourHireInvoiceReview>())
                    .DistinctBy(review => (review.Code, review.Message))
                    .OrderBy(review => review.Code, StringComparer.Ordinal)
                    .ThenBy(review => review.Message, StringComparer.Ordinal)
                    .ToArray();

                // InvoiceReadyAmount carries the computed amount only when the group's rate is
                // invoice-authoritative and is null otherwise. Worker, session and source-line
                // counts are distinct counts, so an identifier repeated within a group counts
                // once.
                return new LabourHireInvoiceBreakdownRow(
                    SourceStage: group.Key.SourceStage,
                    OrgCode: group.Key.OrgCode,
                    ContractorId: group.Key.ContractorId,
                    ContractorName: group.Key.ContractorName,
                    WorkDate: group.Key.WorkDate,
                    DivisionCode: group.Key.DivisionCode,
                    ActivityId: group.Key.ActivityId,
                    ActivityName: group.Key.ActivityName,
                    LocationId: group.Key.LocationId,
                    LocationName: group.Key.LocationName,
                    UnitName: group.Key.UnitName,
                    QuantityBasis: group.Key.QuantityBasis,
                    Rate: group.Key.Rate,
                    RateProvenance: group.Key.RateProvenance,
                    RateIsInvoiceAuthoritative: group.Key.RateIsInvoiceAuthoritative,
                    WorkerCount: group.Select(line => line.EmployeeId).Distinct().Count(),
                    SessionCount: group.Select(line => line.SessionId).Distinct().Count(),
                    SourceLineCount: group.Select(line => line.SourceUnitKey).Distinct().Count(),
                    Quantity: quantity,
                    ObservedRateAmount: calculatedAmount,
                    InvoiceReadyAmount: group.Key.RateIsInvoiceAuthoritative ? calculatedAmount : null,
                    Reviews: reviews)
                {
                    ReferenceRate = group.Key.ReferenceRate,
                    CalculationBasis = group.Key.CalculationBasis,
                    CalculationStatus = group.Key.CalculationStatus,
                    PayrollRulesOutstanding = group.Key.PayrollRulesOutstanding,
                };
            })
            .OrderBy(row => row.ContractorName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.WorkDate)
            .ThenBy(row => row.Rate)
            .ThenBy(row => row.ActivityName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.LocationName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.UnitName, StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// Returns null instead of zero when no value is present, so callers can tell an absent
    /// quantity from a real zero total.
    /// </summary>
    private static decimal? SumNullable(IEnumerable<decimal?> values)
    {
        var present = values.Where(value => value.HasValue).Select(value => value!.Value).ToArray();
        return present.Length == 0 ? null : present.Sum();
    }
}
