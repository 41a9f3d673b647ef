using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Contractors;
using Yummy.Central;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll;

public interface IBusinessPayrollReport
{
    DateTime PeriodStart { get; }
    DateTime PeriodEnd { get; }
    int ContractorId { get; }
    string BusinessName { get; }
    string BusinessABN { get; }
    decimal GrossWage { get; }
    decimal CostExGst { get; }
    CostCentres CostCentres { get; }

    /// <summary>
    /// Gets the specific costs that add up to the gross wage. This excludes
    /// costs that are part of business administration such as super levy,
    /// rent etc.
    /// </summary>
    /// <returns></returns>
    IEnumerable<CostCentreCost> GetGrossCostBreakdown()
            => CostCentres.Costs.Where(a => a.CostTypeId < 100);

    /// <summary>
    /// This gets ALL cost centre costs including business on-costs such
    /// as rent and super. This is calculated by multiplying all costs per person
    /// per week plus business administrative costs per week by a factor so that the
    /// grand total costs add up to the cost-ex-gst from the original contractor
    /// payslip
    /// </summary>
    /// <returns></returns>
    IEnumerable<BasicCost> GetFullCostBreakdown()
    {
        // Cost type ids below 100 are the gross wage items; ids of 100 and up (such as 120 super
        // and 1053 payroll tax) are on-costs and only enter through the scaling factor below.
        var gc = CostCentres.Costs.Where(a => a.CostTypeId < 100);
        var grossTotal = gc.Sum(a => a.Cost);
        var total = CostExGst;
        // Each gross cost is scaled by CostExGst / grossTotal, so the results sum to CostExGst.
        // For example, costs of 600 and 400 with CostExGst 1500 become 900 and 600. A zero gross
        // total gives an empty list rather than dividing by zero.
        return (grossTotal == 0) ? Array.Empty<BasicCost>()
            : gc.Select(gc => new BasicCost(gc.CostTypeName, gc.CostTypeId,
                    gc.LocationId ?? 0, gc.DivisionCode, total * gc.Cost / grossTotal));

    }

    /// <summary>
    /// Build payroll reports from a list of payslips.
    /// </summary>
    /// <param name="contractors"></param>
    /// <param name="payslips"></param>
    /// <param name="gstRate"></param>
    /// <param name="superRate"></param>
    /// <returns></returns>
    public static IEnumerable<IBusinessPayrollReport> BuildReports(Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips,
                                                                   decimal gstRate, decimal superRate)
    {
        var results = new List<IBusinessPayrollReport>();
        // Payslips are grouped per contractor per week, so each report covers exactly one
        // contractor-week, ordered by contractor and then by week start.
        var sortedPayslips = payslips.GroupBy(p => new { p.ContractorId, Week = YummyWeek.FromDate(p.PayPeriodStart) })
            .OrderBy(g => g.Key.ContractorId)
            .ThenBy(g => g.Key.Week.StartDate);
        foreach (var r in sortedPayslips
                                    .Select(g => new { g.Key.Week, g.Key.ContractorId, Slips = g }))
        {
            IBusinessPayrollReport report;
            // Single throws if the contractor is missing from the array or appears more than once,
            // so every ContractorId in the input must match exactly one contractor.
            var employer = contractors.Single(a => a.Id == r.ContractorId);
            if (employer.IsInternal)
            {
                report = InHousePayrollReport.FromPayslips(r.Week, r.Slips, employer, superRate);
            }
            else
            {
                report = ContractorBusinessPayrollReport.FromPayslips(r.Week, r.Slips, employer, gstRate, superRate);
            }
            results.Add(report);
        }
        return results;
    }

    /// <summary>
    /// Build payroll reports from a list of individual pay items.
    /// </summary>
    /// <param name="contractors"></param>
    /// <param name="payitems"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public static IEnumerable<IBusinessPayrollReport> BuildReports(Contractor[] contractors, IEnumerable<PayItemFlat> payitems,
                                                                   decimal gstRate, decimal superRate)
    {
        // Items are grouped by the week of WorkDate, so an item without one can't be placed and
        // the whole batch is rejected before any report is built.
        if (payitems.Any(a => a.WorkDate == null))
        {
            throw new Exception("Got a pay item with no work date. Can't happen.");
        }
        var results = new List<IBusinessPayrollReport>();
        var sortedPayitems = payitems.GroupBy(p => new { p.ContractorId, Week = YummyWeek.FromDate(p.WorkDate!.Value) })
            .OrderBy(g => g.Key.ContractorId)
            .ThenBy(g => g.Key.Week.StartDate);
        foreach (var r in sortedPayitems
            .Select(g => new { g.Key.Week, g.Key.ContractorId, Items = g }))
        {
            IBusinessPayrollReport report;
            var employer = contractors.Single(a => a.Id == r.ContractorId);
            if (employer.IsInternal)
            {
                report = InHousePayrollReport.FromPayItems(r.Week, r.Items, employer, superRate);
            }
            else
            {
                report = ContractorBusinessPayrollReport.FromPayItems(r.Week, r.Items, employer, gstRate, superRate);
            }
            results.Add(report);
        }
        return results;
    }

    /// <summary>
    /// Build payroll reports from a list of PayrollCosts objects.
    /// </summary>
    /// <param name="contractors"></param>
    /// <param name="payrollCosts"></param>
    /// <param name="gstRate"></param>
    /// <param name="superRate"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public static IEnumerable<IBusinessPayrollReport> BuildReports(Contractor[] contractors, IEnumerable<PayrollCosts> payrollCosts,
                                                                   decimal gstRate, decimal superRate)
    {
        var results = new List<IBusinessPayrollReport>();
        foreach (var r in payrollCosts)
        {
            IBusinessPayrollReport report;
            var employer = contractors.Single(a => a.Id == r.EntityId);
            // The report type strings must match exactly; any value other than these two,
            // including null, falls through to the contractor business report.
            if (r.ReportType == "In house")
            {
                report = InHousePayrollReport.FromCosts(r, employer, superRate);
            }
            else if (r.ReportType == "Recruiter")
            {
                report = RecruiterPayrollReport.FromCosts(r, employer);
            }
            else
            {
                report = ContractorBusinessPayrollReport.FromCosts(r, employer, gstRate, superRate);
            }
            results.Add(report);
        }
        return results;
    }

    public static async Task<IEnumerable<IBusinessPayrollReport>> GenerateReports(Contractor[] contractors, IEnumerable<PayrollCosts> payrollCosts,
                                                                                  IOrgConfigQuery configQuery)
    {
        var results = new List<IBusinessPayrollReport>();
        // Returning early avoids calling Min and Max on an empty sequence, which would throw.
        if (payrollCosts.Count() == 0) return results;
        var startWeek = YummyWeek.FromDate(payrollCosts.Min(a => a.FirstDay));
        var endWeek = YummyWeek.FromDate(payrollCosts.Max(a => a.LastDay));
        var week = YummyWeek.FromDate(startWeek.Date);
        // The rates in force at the end of the first week apply until the loop crosses into July.
        var config= await configQuery.GetCurrentConfig(startWeek.EndDate);
        var gstRate = config.GovernmentGST;
        // When the config has no super rate, 11 is used as the starting rate.
        var superRate = config.SuperRate ?? 11m;
        var month = startWeek.EndDate.Month;

        // Generate reports for the whole period
        while (week.Date <= endWeek.Date)
        {
            // Only costs whose FirstDay equals the week's start date are picked up, so a cost
            // starting mid-week is not included in any report.
            var weeklyCosts = payrollCosts.Where(a => a.FirstDay == week.StartDate);
            var payperiodReports = BuildReports(contractors, weeklyCosts, gstRate, superRate);
            results.AddRange(payperiodReports);
            week = week.GetNextWeek();
            // Moving from a June week end to a July week end marks the start of a new financial
            // year, so the rates are fetched again for the new week. This relies on month being
            // updated after every step.
            if (week.EndDate.Month == 7 && month == 6)
            {
                // If this comes true, then it means we've crossed over the government
                // financial year, and then we need to update payroll taxes
                config = await configQuery.GetCurrentConfig(week.EndDate);
                gstRate = config.GovernmentGST;
                // A missing super rate in the new year's config keeps the previous rate rather
                // than resetting it to the default.
                superRate = config.SuperRate ?? superRate;
            }
            month = week.EndDate.Month;
        }

        return results;
    }
}
