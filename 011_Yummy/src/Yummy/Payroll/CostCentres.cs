using System.Collections.Generic;
using System.Linq;
using Yummy.Financial;

namespace Yummy.Payroll;

/// <summary>
/// The cost centre costs of a pay run, read through IPayCosts for its totals.
/// </summary>
public class CostCentres : IPayrollCostSource
{
    public CostCentres(IEnumerable<CostCentreCost> costs)
    {
        Costs = costs.ToList();
    }

    public IReadOnlyList<CostCentreCost> Costs { get; }

    public IEnumerable<ICost> GetCosts() => Costs;

    public IEnumerable<IPayCost> GetPayCosts() => Costs;

    /// <summary>
    /// Shares the business on-costs out over the gross wage rows, in proportion to each row's
    /// gross cost: a row with a quarter of the gross wages carries a quarter of the super,
    /// commission, workcover, payroll tax and GST.
    /// </summary>
    public IEnumerable<BusinessCostAllocation> GetAllocations()
    {
        IPayCosts totals = this;
        var gross = Costs.Where(a => a.CostTypeId < 100).ToArray();
        var grossTotal = gross.Sum(a => a.Cost);
        if (grossTotal == 0)
            return [];
        return gross.Select(a =>
        {
            var share = a.Cost / grossTotal;
            return new BusinessCostAllocation(a.DivisionCode, a.DivisionName, a.DivisionCostCentreCode, a.LocationId,
                a.State, a.Region, a.LocationName, a.LocationCostCentreCode, a.OrgCode, a.Category, a.GlCode,
                a.ActivityId, a.ActivityName, a.CostTypeId, a.CostTypeName, a.Cost, a.HoursWorked,
                totals.SuperGuarantee * share, totals.Commission * share, totals.Workcover * share,
                totals.PayrollTax * share, totals.GST * share);
        }).ToArray();
    }
}

/// <summary>
/// A gross wage row of a cost centre with its share of the business on-costs.
/// </summary>
public record BusinessCostAllocation(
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
    decimal GrossCost,
    decimal HoursWorked,
    decimal Super,
    decimal Commission,
    decimal Workcover,
    decimal PayrollTax,
    decimal GstAmount)
{
    public decimal Subtotal => GrossCost + Super + Commission + Workcover + PayrollTax;
    public decimal Total => Subtotal + GstAmount;

    /// <summary>
    /// The ledger code of this cost centre: organisation, division and location codes, each left
    /// out when not set, with the organisation's own code where the row names none.
    /// </summary>
    public string GetCostCentreCode(string orgCode)
        => string.Join("-", new[] { string.IsNullOrEmpty(OrgCode) ? orgCode : OrgCode, DivisionCostCentreCode, LocationCostCentreCode }
            .Where(a => !string.IsNullOrEmpty(a)));

    /// <summary>
    /// Hourly wage rows of the same cost centre and activity become one row.
    /// </summary>
    public static IEnumerable<BusinessCostAllocation> MergeHourly(IEnumerable<BusinessCostAllocation> allocations)
        => Merge(allocations, a => a.CostTypeId == (int)PayCostType.Hourly);

    /// <summary>
    /// All wage rows (hourly and piece) of the same cost centre and activity become one row.
    /// </summary>
    public static IEnumerable<BusinessCostAllocation> MergeHourlyAndPiece(IEnumerable<BusinessCostAllocation> allocations)
        => Merge(allocations, a => a.CostTypeId is (int)PayslipItemTypes.HourlyWage or (int)PayslipItemTypes.PieceRateWage or (int)PayslipItemTypes.PieceRateMinFloor);

    static IEnumerable<BusinessCostAllocation> Merge(IEnumerable<BusinessCostAllocation> allocations, Func<BusinessCostAllocation, bool> merges)
    {
        var list = allocations.ToList();
        var kept = list.Where(a => !merges(a));
        var merged = list.Where(merges)
            .GroupBy(a => a with { CostTypeId = 0, CostTypeName = null!, GrossCost = 0, HoursWorked = 0, Super = 0, Commission = 0, Workcover = 0, PayrollTax = 0, GstAmount = 0 })
            .Select(g => g.First() with
            {
                CostTypeId = g.Min(a => a.CostTypeId),
                CostTypeName = g.First().CostTypeName,
                GrossCost = g.Sum(a => a.GrossCost),
                HoursWorked = g.Sum(a => a.HoursWorked),
                Super = g.Sum(a => a.Super),
                Commission = g.Sum(a => a.Commission),
                Workcover = g.Sum(a => a.Workcover),
                PayrollTax = g.Sum(a => a.PayrollTax),
                GstAmount = g.Sum(a => a.GstAmount),
            });
        return merged.Concat(kept).ToArray();
    }
}

public static class BusinessCostAllocationExtensions
{
    public static IEnumerable<BusinessCostAllocation> MergeHourly(this IEnumerable<BusinessCostAllocation> allocations)
        => BusinessCostAllocation.MergeHourly(allocations);
}
