/*
 * Holds one entity's payroll cost lines for a date range, tagged with a report type, and turns
 * them into summaries and business reports. Cost lines are split by cost type id into gross (up to
 * PayslipItemTypes.MaxGross) and non-gross (above that, up to MaxPayId) totals. Combine folds many
 * period reports into one per report type and entity through MergeCost. ToBusinessReports finds
 * each report's contractor by EntityId and picks a report builder by ReportType.
 * CollapseIntoBusinessCosts runs that pipeline with fixed rates, filters by division and location,
 * and collapses the result into expense totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll;

public class PayrollCosts : IPayCosts
{
    public const string ReportTypeInHouse = "In house";
    public const string ReportTypeContractor = "Contractor";
    public const string ReportTypeRecruiter = "Recruiter";
    public const string ReportTypeActivity = "Activity cost";

    public const string LabelCommission = "Commission";
    public const string LabelWorkcover = "Workcover";
    public const string LabelGst = "GST";
    /// <summary>
    /// Private list so MergeCost can append; Costs exposes it read-only as an enumerable.
    /// </summary>
    private readonly List<BasicCost> costs;

    public PayrollCosts(string reportType, int entityId, DateTime firstDay, DateTime lastDay,
        IEnumerable<BasicCost> costs, IEnumerable<CostCentreCost> costCentreCosts)
    {
        this.ReportType = reportType;
        this.EntityId = entityId;
        this.FirstDay = firstDay;
        this.LastDay = lastDay;
        // Copies the incoming sequence, so adding through MergeCost never changes the caller's
        // collection.
        this.costs = new List<BasicCost>(costs);
        this.CostCentreCosts = costCentreCosts;
    }

    public string ReportType { get; set; }

    public int EntityId { get; set; }

    public DateTime FirstDay { get; set; }

    public DateTime LastDay { get; set; }

    public IEnumerable<BasicCost> Costs => this.costs;
    public IEnumerable<CostCentreCost> CostCentreCosts { get; set; }

    public IEnumerable<ExpenseCost> GetGrossCosts()
    {
        // The label is prefixed with the division code, so "[D1] Wages" and "[D2] Wages" stay
        // separate totals, while lines sharing a prefixed label are summed across locations and
        // cost types.
        return this.Costs.Where(c => c.CostTypeId <= (int)PayslipItemTypes.MaxGross)
            .Select(c => new ExpenseCost("[" + c.DivisionCode + "] " + c.Label, c.Cost)).GroupBy(c => c.Expense).Select(g =>
                new ExpenseCost(g.Key, g.Sum(a => a.Cost))).ToList();
    }

    public IEnumerable<LocationCost> GetGrossCostsByLocation()
    {
        // Same as GetGrossCosts, but the grouping key also holds LocationId, giving one total per
        // prefixed label and location.
        return this.Costs.Where(c => c.CostTypeId <= (int)PayslipItemTypes.MaxGross).Select(c =>
                new LocationCost("[" + c.DivisionCode + "] " + c.Label, c.LocationId, c.Cost)).GroupBy(c => new { Expense = c.Expense, LocationId = c.LocationId })
            .Select(g =>
                new LocationCost(g.Key.Expense, g.Key.LocationId, g.Sum(a => a.Cost))).ToList();
    }

    public IEnumerable<ExpenseCost> GetNonGrossCosts()
    {
        // No division prefix here, so lines with the same label from different divisions add into
        // one total.
        return this.Costs.Where(c => c.CostTypeId > (int)PayslipItemTypes.MaxGross && c.CostTypeId <= (int)PayslipItemTypes.MaxPayId)
            .Select(c => new ExpenseCost(c.Label, c.Cost)).GroupBy(c => c.Expense).Select(g =>
                new ExpenseCost(g.Key, g.Sum(a => a.Cost))).ToList();
    }
    public YummyDateRange GetPeriod()
    {
        return new(this.FirstDay,this.LastDay);
    }
    public void MergeCost(BasicCost cost)
    {
        // A cost matches only when cost type, division, location and label are all equal;
        // otherwise it is appended as a new line.
        var alreadyThere = this.costs.FirstOrDefault(a =>
            a.CostTypeId == cost.CostTypeId && a.DivisionCode == cost.DivisionCode &&
            a.LocationId == cost.LocationId && a.Label == cost.Label);
        if (alreadyThere != null)
        {
            alreadyThere.AddToCost(cost.Cost);
        }
        else
        {
            this.costs.Add(cost);
        }
    }

    /// <summary>
    /// Explicit interface member, so it is only reachable through an IPayCosts reference.
    /// </summary>
    IEnumerable<ICost> IPayCosts.GetCosts()
    {
        return this.costs.Cast<ICost>();
    }

    public static IBusinessPayrollReport ToBusinessReport(PayrollCosts costs, Contractor employer,decimal gstRate, decimal superRate)
    {
        switch (costs.ReportType)
        {
            case PayrollCosts.ReportTypeInHouse:
                return InHousePayrollReport.FromCosts(costs, employer, superRate);
            case PayrollCosts.ReportTypeRecruiter:
                return RecruiterPayrollReport.FromCosts(costs, employer);
            case PayrollCosts.ReportTypeContractor:
                return ContractorBusinessPayrollReport.FromCosts(costs, employer, gstRate, superRate);
            // Any report type other than the three named ones is built as a contractor report.
            default:
                return ContractorBusinessPayrollReport.FromCosts(costs, employer, gstRate, superRate);
        }
    }

    public static IEnumerable<IBusinessPayrollReport> ToBusinessReports(IEnumerable<PayrollCosts> payrollCosts, IEnumerable<Contractor> contractors,  decimal gstRate, decimal superRate)
    {
        var list = new List<IBusinessPayrollReport>();
        foreach (var costs in payrollCosts)
        {
            // First throws InvalidOperationException when no contractor has this EntityId.
            var employer = contractors.First(a => a.Id == costs.EntityId);
            list.Add(PayrollCosts.ToBusinessReport(costs,  employer, gstRate, superRate));
        }

        return list;
    }

    public static IEnumerable<PayrollCosts> Combine(IEnumerable<PayrollCosts> periodreports)
    {
        // An empty input is returned as is, so no combined report is created.
        if (periodreports.Count() == 0)
        {
            return periodreports;
        }

        var reports = new List<PayrollCosts>();
        // Every combined report spans the earliest FirstDay to the latest LastDay of all inputs,
        // e.g. weeks 1–7 and 8–14 give 1–14.
        var startDate = periodreports.Min(a => a.FirstDay);
        var endDate = periodreports.Max(a => a.LastDay);
        // Returns the combined report for this type and entity, creating and registering an empty
        // one on first use, so each pair appears once.
        Func<string, int, PayrollCosts> FindMergeCostsReport =
            (reportType, id) =>
            {
                var report = reports.FirstOrDefault(a => a.EntityId == id && a.ReportType == reportType);
                if (report == null)
                {
                    report = new PayrollCosts(reportType, id, startDate, endDate, new List<BasicCost>(),
                        new List<CostCentreCost>());
                    reports.Add(report);
                }

                return report;
            };
        foreach (var report in periodreports)
        {
            var reportcosts = FindMergeCostsReport(report.ReportType, report.EntityId);

            foreach (var cost in report.costs)
            {
                {
                    reportcosts.MergeCost(cost);
                }
            }
            // Cost-centre rows with the same dimensions and cost type are added together.
            reportcosts.CostCentreCosts = CostCentreCost.Combine(reportcosts.CostCentreCosts.Concat(report.CostCentreCosts ?? [])).ToList();
        }

        return reports;
    }

    public static IEnumerable<ExpenseCost> CollapseIntoBusinessCosts(IEnumerable<PayrollCosts> pcosts,
        IEnumerable<Contractor> contractors, string[] divs,
        int[] locationIds )
    {

        if (divs == null)
        {
            // Null filters are rejected, while empty arrays mean no filtering on that dimension.
            throw new ArgumentNullException(nameof(divs));
        }

        if (locationIds == null)
        {
            throw new ArgumentNullException(nameof(locationIds));
        }

        // Rates are fixed here rather than taken from the caller.
        var gstRate = 10.0m;
        var superRate = 11.0m;
        var costs = PayrollCosts.ToBusinessReports(pcosts, contractors, gstRate, superRate)
            .SelectMany(a =>
                a.GetFullCostBreakdown().Where(b =>
                    ( divs.Length == 0 || divs.Contains(b.DivisionCode) ) &&
                    (locationIds.Length == 0 ||locationIds.Contains(b.LocationId))));
        return Yummy.Financial.BasicCost.CollapseToExpenses(costs);
    }
}
