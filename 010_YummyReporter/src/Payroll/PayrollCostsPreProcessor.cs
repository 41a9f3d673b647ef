using Yummy.Payroll;
using Yummy.Work;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// One activity's gross cost over a set of payslip lines, as the in-house payroll report lists it.
/// </summary>
public record GrossActivityCost(int ActivityId, string ActivityName, decimal HoursWorked, decimal Cost);

public static class PayrollCostsPreProcessor
{
    /// <summary>
    /// Sums hours and amounts of the payslip lines per activity, named from the given timesheet
    /// activities (the line's own activity where the list lacks it). Lines with no activity are
    /// not activity costs and are left out.
    /// </summary>
    public static List<GrossActivityCost> BreakdownToGrossActivityCosts(IEnumerable<PayslipItemDisplayViewModel> items, IEnumerable<TimesheetActivity> activities)
        => items.Where(a => a.Activity != null)
            .GroupBy(a => a.Activity!.Id)
            .Select(g => new GrossActivityCost(g.Key,
                (activities.FirstOrDefault(a => a.Id == g.Key) ?? g.First().Activity!).Description,
                g.Sum(a => a.HoursWorked ?? 0m), g.Sum(a => a.Amount)))
            .OrderBy(a => a.ActivityName)
            .ToList();
}
