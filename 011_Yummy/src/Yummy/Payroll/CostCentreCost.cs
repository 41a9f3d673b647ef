using System.Collections.Generic;
using System.Linq;
using Yummy.Payroll;

namespace Yummy.Financial;

/// <summary>
/// A pay or business cost against one cost centre: division, location, activity and cost type.
/// Rows without those dimensions (see Basic) are business on-costs of the whole pay run.
/// </summary>
public record CostCentreCost(
    string DivisionCode,
    string? DivisionName,
    string DivisionCostCentreCode,
    int? LocationId,
    string? State,
    string? Region,
    string? LocationName,
    string LocationCostCentreCode,
    string OrgCode,
    string Category,
    string GlCode,
    int? ActivityId,
    string? ActivityName,
    int CostTypeId,
    string CostTypeName,
    decimal Cost,
    decimal HoursWorked) : IPayCost
{
    /// <summary>
    /// A cost of the business as a whole, such as super, commission or payroll tax.
    /// </summary>
    public static CostCentreCost Basic(int costTypeId, string costTypeName, decimal cost)
        => new(null!, null, null!, null, null, null, null, null!, null!, null!, null!, null, null, costTypeId, costTypeName, cost, 0m);

    public static CostCentreCost From(PayItemFlat item)
        => new(item.DivisionCode, item.DivisionName, item.DivisionCostCentreCode, item.LocationId, item.State, item.Region,
            item.LocationName, item.LocationCostCentreCode, item.OrgCode, item.Category, item.GlCode, item.ActivityId,
            item.ActivityName, item.CostTypeId, item.CostTypeName, item.Cost, item.HoursWorked.GetValueOrDefault());

    /// <summary>
    /// One row per cost centre and cost type over all items given.
    /// </summary>
    public static List<CostCentreCost> From(IEnumerable<PayItemFlat> payItems)
        => Combine(payItems.Select(From)).ToList();

    public static List<CostCentreCost> From(IEnumerable<PayslipDisplayViewModel> payslips)
        => From(PayItemFlat.FromPayslips(payslips));

    /// <summary>
    /// Rows with the same dimensions and cost type become one, their costs and hours added.
    /// </summary>
    public static IEnumerable<CostCentreCost> Combine(IEnumerable<CostCentreCost> costs)
        => costs.GroupBy(a => a with { Cost = 0m, HoursWorked = 0m })
            .Select(g => g.Key with { Cost = g.Sum(a => a.Cost), HoursWorked = g.Sum(a => a.HoursWorked) });
}
