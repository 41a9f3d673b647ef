/*
 * Turns payroll payment summaries into reconciliation positions. One method produces a single
 * BAS-period total for a contractor, and the other produces one year-to-date position per employee
 * and STP income stream group. Both pool the cost lines of the chosen rows into a CostBucket and
 * read every total through IPayCosts, so summing comes from that bucket. Tax is reported as a
 * magnitude, and child support figures are negated here. The year-to-date output has the shape the
 * diagnostic builder takes as its payroll input.
 */
namespace Yummy.Payroll.Reconciliation;

public static class PayrollReconciliationProjector
{
    public static PayrollBasPeriodPosition ProjectBasPeriod(
        int contractorId,
        BasPeriodWindow period,
        IEnumerable<PaymentSummaryYtd> employeePeriodPositions,
        ReconciliationSourceWatermark watermark)
    {
        // Validation runs first, so a reversed window or a blank period reference throws before
        // any rows are read.
        period.Validate();

        // A summary counts only when its whole payment range falls inside the period by date. A
        // summary running 28 Sep to 4 Oct is dropped from a 1 Jul to 30 Sep period rather than
        // split.
        IEnumerable<PaymentSummaryYtd> queriedPositions = (employeePeriodPositions ?? [])
            .Where(a =>
                a.ContractorId == contractorId &&
                a.PaymentStartDate.Date >= period.StartDate.Date &&
                a.PaymentEndDate.Date <= period.EndDate.Date)
            .ToArray();

        IPayCosts costs = new CostBucket(queriedPositions.SelectMany(a => ((IPayCosts)a).GetCosts()).ToArray());

        // Deductible allowances are the cost lines whose type id lies in the inclusive range
        // between the two enum bounds.
        decimal deductibleAllowances = costs.GetCosts()
            .Where(a => a.CostTypeId is >= (int)PayslipItemTypes.AllowanceDeductableNonOTEMin and <= (int)PayslipItemTypes.AllowanceDeductableNonOTEMax)
            .Sum(a => a.Cost);

        return new PayrollBasPeriodPosition(
            contractorId,
            period,
            costs.GrossPay,
            Math.Abs(costs.Tax),
            costs.GrossWages,
            deductibleAllowances,
            costs.GrossPay,
            costs.StpGross,
            costs.NetPay,
            costs.SuperPayable,
            costs.SuperSalarySacrifice,
            -costs.ChildSupportDeduction,
            -costs.ChildSupportGarnishee,
            watermark);
    }

    /// <summary>
    /// The financial year is used only to stamp the key, and summaries are not filtered by date
    /// here. When warnings is null, missing WHM country warnings are discarded.
    /// </summary>
    public static IReadOnlyList<PayrollEmployeeYtdPosition> ProjectEmployeeYtd(
        FinancialYearWindow financialYear,
        IEnumerable<PaymentSummaryYtd> summaries,
        ReconciliationSourceWatermark watermark,
        ICollection<ReconciliationWarning>? warnings = null,
        IReadOnlyDictionary<int, string>? whmCountryCodes = null)
    {
        var positions = new List<PayrollEmployeeYtdPosition>();

        foreach (var summary in summaries ?? [])
        {
            // Grouping on the raw tax type group is case-sensitive. Ordinal ordering on that raw
            // key keeps each summary's output order stable.
            var groupedStreams = summary.GetIncomeStreams()
                .GroupBy(a => a.StpTaxTypeGroup)
                .OrderBy(a => a.Key, StringComparer.Ordinal);

            foreach (var stream in groupedStreams)
            {
                // Any value other than exactly "whm" or "swp", null included, maps to SAW. Two raw
                // groups can therefore yield two positions with the same group and country.
                var group = stream.Key switch
                {
                    "whm" => "WHM",
                    "swp" => "SWP",
                    _ => "SAW"
                };
                var country = string.Empty;

                if (group == "WHM")
                {
                    // The country is looked up by employee id; a null map, a missing entry or a
                    // blank value all leave it empty and add a warning.
                    if (whmCountryCodes is null ||
                        !whmCountryCodes.TryGetValue(summary.EmployeeId, out country!) ||
                        string.IsNullOrWhiteSpace(country))
                    {
                        country = string.Empty;
                        warnings?.Add(new ReconciliationWarning(
                            "PAYROLL_STREAM_QUALIFIER_REQUIRED",
                            $"Employee {summary.EmployeeId} has a WHM payroll stream, but the " +
                            "payroll YTD contract does not contain its STP country qualifier. " +
                            "The stream remains distinct and must not be collapsed."));
                    }
                }

                // Costs are pooled per stream, so each position carries only that stream's lines.
                IPayCosts costs = new CostBucket(
                    stream.SelectMany(a => ((IPayCosts)a).GetCosts()).ToArray());

                // The employee id is formatted with the invariant culture so the key text does not
                // change with the thread culture.
                var key = new EmployeeStpPositionKey(
                    summary.ContractorId,
                    financialYear.StartDate,
                    summary.EmployeeId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    new StpIncomeStreamIdentity(group, country));

                // The position spans from the earliest payment start to the latest payment end
                // among the stream's rows.
                positions.Add(new PayrollEmployeeYtdPosition(
                    key,
                    summary.EmployeeId,
                    stream.Min(a => a.PaymentStartDate),
                    stream.Max(a => a.PaymentEndDate),
                    costs.GrossPay,
                    Math.Abs(costs.Tax),
                    costs.StpGross,
                    costs.StpOvertime,
                    costs.StpBonusesAndCommissions,
                    costs.SuperPayable,
                    costs.QualifyingEarnings,
                    watermark));
            }
        }

        return positions;
    }
}
