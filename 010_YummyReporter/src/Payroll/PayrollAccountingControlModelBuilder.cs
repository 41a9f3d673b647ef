/*
 * Groups payslips by contractor into per-employer accounting positions and one combined position,
 * then lays them out as a control table, an employer summary table and flat export rows, all keyed
 * into one dictionary. Build checks the date range first, then sorts employer positions by name
 * and then id. The total goes through the same BuildPosition summing routine, fed the full payslip
 * list directly rather than the employer results. Display tables use current-culture text, while
 * export rows keep raw decimals and invariant-culture dates.
 */
namespace Yummy.Reporter.Payroll;

using System.Globalization;
using Yummy.Payroll;

/// <summary>
/// Builds the payroll accounting control model per employer and in total, on a payment-date basis.
/// </summary>
internal sealed class PayrollAccountingControlModelBuilder : Yummy.Reporter.Model.IReportModelBuilder<PayrollAccountingControlInput>
{
    /// <summary>
    /// Stamped into the model and into every export row, so each row carries the calculation that
    /// produced it.
    /// </summary>
    public const string CalculationVersion = "payroll-accounting-control-v1";

    public IReadOnlyDictionary<string, object> Build(PayrollAccountingControlInput input)
    {
        // Only the date parts are compared, so time of day is ignored and a single-day range with
        // equal dates passes.
        if (input.EndDate.Date < input.StartDate.Date)
        {
            throw new InvalidOperationException("The report end date cannot precede its start date.");
        }

        // One position per contractor group, ordered case-insensitively by name with employer id
        // breaking ties; no payslips yields an empty array.
        var employers = input.Payslips
            .GroupBy(a => a.ContractorId)
            .Select(BuildEmployerPosition)
            .OrderBy(a => a.EmployerName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(a => a.EmployerId)
            .ToArray();

        // The total has a null id; its scope name is the sole employer's name when there is
        // exactly one, otherwise a count such as "3 employers" (or "0 employers" with an empty
        // ABN).
        var total = BuildPosition(
            null,
            employers.Length == 1 ? employers[0].EmployerName : $"{employers.Length} employers",
            employers.Length == 1 ? employers[0].Abn : string.Empty,
            input.Payslips);

        return new Dictionary<string, object>
        {
            ["periodString"] = $"{input.StartDate:yyyy-MM-dd} to {input.EndDate:yyyy-MM-dd}",
            ["basis"] = "Payment date",
            ["calculationVersion"] = CalculationVersion,
            ["scope"] = total.EmployerName,
            ["payslipCount"] = total.PayslipCount,
            ["employeeCount"] = total.EmployeeCount,
            ["controlRows"] = BuildControlRows(total),
            ["employerRows"] = BuildEmployerRows(employers),
            ["rows"] = BuildCsvRows(input, employers),
        };
    }

    /// <summary>
    /// Name and ABN come from the group's first payslip; the other payslips in the group are not
    /// compared against it.
    /// </summary>
    private static AccountingPosition BuildEmployerPosition(
        IGrouping<int, PayslipDisplayViewModel> group)
    {
        var first = group.First();
        return BuildPosition(group.Key, first.EmployerName, first.ContractorABN, group);
    }

    private static AccountingPosition BuildPosition(
        int? employerId,
        string employerName,
        string abn,
        IEnumerable<PayslipDisplayViewModel> payslips)
    {
        // Materialised because the payslips are walked twice, once for costs and once for distinct
        // employees.
        var slips = payslips.ToArray();
        // Every payslip's cost entries are flattened into one bucket, whose IPayCosts totals
        // supply all the aggregate figures below.
        IPayCosts summary = new CostBucket(slips.SelectMany(a => ((IPayCosts)a).GetCosts()).ToArray());
        // Sums entries whose type id lies in 141–156 inclusive, e.g. entries of type 141 at 20.00
        // and 157 at 5.00 give 20.00.
        decimal eligibleAllowances = summary.GetCosts()
            .Where(a => a.CostTypeId is >= 141 and <= 156)
            .Sum(a => a.Cost);

        // W1 takes gross pay and W2 the absolute tax, and both child support figures are also made
        // positive, so a tax total of -350.25 reports as 350.25.
        return new AccountingPosition(
            employerId,
            employerName,
            abn,
            slips.Length,
            slips.Select(a => a.EmployeeId).Distinct().Count(),
            summary.GrossWages,
            eligibleAllowances,
            summary.SuperSalarySacrifice,
            summary.GrossPay,
            Math.Abs(summary.Tax),
            summary.NetPay,
            summary.SuperGuarantee,
            summary.SuperEmployerContribution,
            summary.SuperPayable,
            Math.Abs(summary.ChildSupportDeduction),
            Math.Abs(summary.ChildSupportGarnishee));
    }

    /// <summary>
    /// The first row is the header; only W1 and W2 get a whole-dollar BAS value, with "-"
    /// elsewhere.
    /// </summary>
    private static List<List<object>> BuildControlRows(AccountingPosition total) =>
    [
        ["Control", "Exact payroll cents", "BAS whole dollars"],
        ["Gross wages", Money(total.GrossWages), "-"],
        ["Eligible allowances", Money(total.EligibleAllowances), "-"],
        ["Salary sacrifice reduction", Money(total.SalarySacrifice), "-"],
        ["W1-compatible gross", Money(total.W1), Whole(total.W1)],
        ["W2 PAYGW", Money(total.W2), Whole(total.W2)],
        ["Net pay", Money(total.NetPay), "-"],
        ["Super guarantee", Money(total.SuperGuarantee), "-"],
        ["Additional employer super", Money(total.EmployerSuper), "-"],
        ["Total super payable", Money(total.SuperPayable), "-"],
        ["Child support deduction payable", Money(total.ChildSupportDeduction), "-"],
        ["Child support garnishee payable", Money(total.ChildSupportGarnishee), "-"],
    ];

    private static List<List<object>> BuildEmployerRows(IEnumerable<AccountingPosition> positions)
    {
        var rows = new List<List<object>>
        {
            new List<object> { "Employer ID", "Employer", "ABN", "Payslips", "Employees", "W1", "W2", "Net pay", "Super payable" },
        };
        // One row per employer in the sorted order received; there is no total row here.
        rows.AddRange(positions.Select(a => new List<object>
        {
            a.EmployerId,
            a.EmployerName,
            a.Abn,
            a.PayslipCount,
            a.EmployeeCount,
            Money(a.W1),
            Money(a.W2),
            Money(a.NetPay),
            Money(a.SuperPayable),
        }));
        return rows;
    }

    private static List<List<object>> BuildCsvRows(
        PayrollAccountingControlInput input,
        IEnumerable<AccountingPosition> positions)
    {
        var rows = new List<List<object>>
        {
            new List<object> { "Calculation version", "Allocation basis", "Period start", "Period end", "Employer ID", "Employer", "ABN", "Payslip count", "Employee count", "Gross wages", "Eligible allowances", "Salary sacrifice reduction", "W1 exact", "W1 BAS whole dollars", "W2 exact", "W2 BAS whole dollars", "Net pay", "Super guarantee", "Additional employer super", "Super payable", "Child support deduction payable", "Child support garnishee payable" },
        };
        // Values stay as unformatted decimals for export, with truncated whole-dollar W1 and W2
        // beside the exact ones; only employer rows are emitted.
        rows.AddRange(positions.Select(a => new List<object>
        {
            CalculationVersion,
            "PaymentDate",
            input.StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            input.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            a.EmployerId,
            a.EmployerName,
            a.Abn,
            a.PayslipCount,
            a.EmployeeCount,
            a.GrossWages,
            a.EligibleAllowances,
            a.SalarySacrifice,
            a.W1,
            decimal.Truncate(a.W1),
            a.W2,
            decimal.Truncate(a.W2),
            a.NetPay,
            a.SuperGuarantee,
            a.EmployerSuper,
            a.SuperPayable,
            a.ChildSupportDeduction,
            a.ChildSupportGarnishee,
        }));
        return rows;
    }

    private static string Money(decimal value) => value.ToString("N2", CultureInfo.CurrentCulture);
    /// <summary>
    /// Truncation drops cents toward zero before grouping, e.g. 1234.99 becomes "1,234" under an
    /// en-US culture and -5.70 becomes "-5".
    /// </summary>
    private static string Whole(decimal value) => decimal.Truncate(value).ToString("N0", CultureInfo.CurrentCulture);

    /// <summary>
    /// Figures for one employer or, with a null EmployerId, for the whole input.
    /// </summary>
    private sealed record AccountingPosition(
        int? EmployerId,
        string EmployerName,
        string Abn,
        int PayslipCount,
        int EmployeeCount,
        decimal GrossWages,
        decimal EligibleAllowances,
        decimal SalarySacrifice,
        decimal W1,
        decimal W2,
        decimal NetPay,
        decimal SuperGuarantee,
        decimal EmployerSuper,
        decimal SuperPayable,
        decimal ChildSupportDeduction,
        decimal ChildSupportGarnishee);
}
