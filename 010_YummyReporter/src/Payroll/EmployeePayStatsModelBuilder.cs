/*
 * Turns a set of payslips into a table for the employee pay stats report. Per-employee stats are
 * sorted, and pay items are split at type id 100 into earning columns and non-gross columns. A
 * header row is built first, then one row per employee whose cells line up with that header. The
 * result is a dictionary holding the formatted end date and the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talredex;
using Yummy.Payroll;
using Yummy.Reporter.Model;

namespace Yummy.Reporter.Payroll;

internal sealed class EmployeePayStatsModelBuilder : IReportModelBuilder<EmployeePayStatsInput>
{
    public IReadOnlyDictionary<string, object> Build(EmployeePayStatsInput input)
    {
        // Sorted by contractor name and then by employee id, so employees under the same
        // contractor appear together in a stable order.
        var paystats = EmployeePayStat.StatsByEmployee(input.Payslips)
            .OrderBy(a => a.ContractorName)
            .ThenBy(a => a.EmployeeId)
            .ToList();

        var earningAndDeductions = paystats.SelectMany(p => p.PayItems).Where(a => a.PayslipItemTypeId < 100).ToList();

        ////////////////////
        /////// Headers
        ////////////////////
        var nonGrossItems = paystats.SelectMany(p => p.PayItems).Where(a => a.PayslipItemTypeId >= 100).ToList();
        // The columns come from every employee's items, so each row gets the same columns even
        // where an employee has none of an item; that cell then sums to zero.
        var earningColumns = EmployeePayEarningGrouping.BuildColumns(earningAndDeductions);
        // Distinct names sorted alphabetically give one column per non-gross item name, and
        // BuildEmployeeRow fills its cells in this same order.
        var nonGrossHeaders = nonGrossItems
            .Select(a => a.PayslipItemTypeName)
            .Distinct().OrderBy(a => a)
            .ToArray();

        // The header row is always the first element of rows, and employee rows follow in sorted
        // order.
        var rows = new List<List<object>> { BuildHeaderRow(earningColumns, nonGrossHeaders) };

        foreach (var paystat in paystats)
        {
            rows.Add(BuildEmployeeRow(paystat, earningColumns, nonGrossHeaders));
        }

        return new Dictionary<string, object>
        {
            {"endDateString", input.EndDate.ToShortDateString()},
            {"rows", rows}
        };

    }

    static List<object> BuildHeaderRow(IEnumerable<EmployeePayEarningColumn> earningColumns, IEnumerable<string> nonGrossHeaders)
    {
        var row = new List<object>
        {
            "Period start",
            "Period end",
            "Employee Id",
            "Name",
            "Employer",
            "Gross pay",
            "Net pay",
            "Hours"
        };
        // Earning labels come first, then non-gross names, in the order BuildEmployeeRow fills its
        // cells, which keeps header and data aligned.
        row.AddRange(earningColumns.Select(a => a.Label));
        row.AddRange(nonGrossHeaders);
        row.Add("Region");
        row.Add("State");
        return row;
    }

    static List<object> BuildEmployeeRow(EmployeePayStat paystat, IReadOnlyList<EmployeePayEarningColumn> earningColumns, IReadOnlyList<string> nonGrossHeaders)
    {
        var row = new List<object>
        {
            paystat.PayPeriodStart.ToShortDateString(),
            paystat.PayPeriodEnd.ToShortDateString(),
            paystat.EmployeeId,
            paystat.EmployeeName,
            paystat.EmployerName,
            paystat.GrossPayAmount,
            paystat.NetPayAmount,
            paystat.HoursWorked
        };
        foreach (var column in earningColumns)
        {
            // The type id filter repeats the split made in Build, so an item counts only in its
            // own section. For example, two items of 50 and 25 that match one column give 75.
            var amount = paystat.PayItems
                .Where(a => a.PayslipItemTypeId < 100 && column.Matches(a))
                .Sum(a => a.Amount);
            row.Add(DecimalFix.Normalize(amount));
        }
        foreach (var header in nonGrossHeaders)
        {
            // Items are matched by name, so items with different type ids but the same name fall
            // into one column.
            var amount = paystat.PayItems.Where(a => a.PayslipItemTypeId >= 100 && a.PayslipItemTypeName == header).Sum(a => a.Amount);
            row.Add(DecimalFix.Normalize(amount));
        }
        row.Add(paystat.Regions);
        row.Add(paystat.States);
        return row;
    }
}
