using Yummy.Payroll.LabourCosts;

namespace Yummy.Payroll;

/// <summary>
/// Dimensional rows discarded by the legacy contractor/date/category total.
/// </summary>
public enum EmployeePayEarningDimension
{
    /// <summary>
    /// Explicit values are persisted and must stay fixed.
    /// </summary>
    Activity = 0,
    PayItem = 1
}

/// <summary>
/// An earnings column of a pay report: an activity worked, or, for pay items with no activity,
/// the pay item type.
/// </summary>
public record EmployeePayEarningColumn(EmployeePayEarningDimension Dimension, string Label)
{
    public bool Matches(EmployeePayItemStat item) => Dimension == EmployeePayEarningDimension.Activity
        ? item.ActivityName == Label
        : item.ActivityName == null && item.PayslipItemTypeName == Label;
}

public static class EmployeePayEarningGrouping
{
    /// <summary>
    /// One column per activity the items were worked in, then one per pay item type of the items
    /// without an activity, each in name order.
    /// </summary>
    public static IReadOnlyList<EmployeePayEarningColumn> BuildColumns(IEnumerable<EmployeePayItemStat> items)
    {
        var list = items.ToList();
        return [
            .. list.Where(a => a.ActivityName != null).Select(a => a.ActivityName!).Distinct().Order(StringComparer.Ordinal)
                .Select(a => new EmployeePayEarningColumn(EmployeePayEarningDimension.Activity, a)),
            .. list.Where(a => a.ActivityName == null).Select(a => a.PayslipItemTypeName).Distinct().Order(StringComparer.Ordinal)
                .Select(a => new EmployeePayEarningColumn(EmployeePayEarningDimension.PayItem, a)),
        ];
    }
}
