using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Yummy.Financial;
using Yummy.Payroll;

namespace Yummy.Alg;

/// <summary>
/// LocationCost list operations — aggregation, expansion, and conversion.
/// </summary>
public static partial class FsPayrollCosts
{
    /// <summary>
    /// Element-wise sum of two equal-length LocationCost lists.
    /// Pairs cost[i] from each list element-wise.
    /// </summary>
    public static FSharpList<LocationCost> AddLocCosts(
        FSharpList<LocationCost> a,
        FSharpList<LocationCost> b) =>
        ListModule.MapIndexed2(
            FuncConvert.FromFunc((int _, LocationCost x, LocationCost y) =>
                new LocationCost(x.Expense, x.LocationId, x.Cost + y.Cost)),
            a,
            b);

    /// <summary>
    /// Fills the given locations with the corresponding LocationCosts.
    /// </summary>
    internal static LocationCost[] fillLocCostArray(
        FSharpList<LocationCost> locCosts,
        int[] locations) =>
        [.. locations.Select(i =>
            new LocationCost(
                findLocExpense(i, locCosts),
                i,
                findLocCost(i, locCosts)))];

    /// <summary>
    /// Spread a total over the costs in proportion to their current distribution.
    /// </summary>
    public static PayrollCost[] SpreadCost(PayrollCost[] costs, decimal total)
    {
        // The exception names "array" as the parameter rather than costs. A null input is rejected
        // before Sum reads it.
        if (costs is null) throw new ArgumentNullException("array");

        // Sum is taken over each cost's Total, while the spread scales each LocationCost, so every
        // location receives total * cost / sum. Example: costs of 30 and 10 (sum 40) with total
        // 100 become 75 and 25. This keeps the proportions only if a PayrollCost's Total equals
        // the sum of its LocationCosts.
        var sum = costs.Sum(x => x.Total);
        // When the costs sum to zero there is no proportion to follow, so an empty array comes
        // back instead of the input. This also avoids dividing by zero. Callers must handle the
        // empty result rather than expect one entry per input cost. Negative costs that cancel to
        // zero take this path as well.
        return sum == 0m
            ? Array.Empty<PayrollCost>()
            : [.. costs.Select(x =>
                new PayrollCost(x.Expense,
                    [.. x.LocationCosts.Select(lc =>
                        new LocationCost(lc.Expense, lc.LocationId,
                            total * lc.Cost / sum))]))];
    }

    /// <summary>
    /// Groups LocationCosts by expense and fills every given location
    /// for each expense group.
    /// </summary>
    public static FSharpList<PayrollCost> MapToPayrollCosts(
        FSharpList<LocationCost> locCosts,
        int[] locations) =>
        ListModule.Map(
            FuncConvert.FromFunc((Tuple<string, FSharpList<LocationCost>> tuple) =>
                new PayrollCost(tuple.Item1, fillLocCostArray(tuple.Item2, locations))),
            ListModule.GroupBy(FuncConvert.FromFunc((LocationCost x) => x.Expense), locCosts));

    /// <summary>
    /// Converts PayrollCosts to pure ExpenseCosts by dropping
    /// the per-location breakdown.
    /// </summary>
    public static IEnumerable<ExpenseCost> ToExpenseCosts(IEnumerable<PayrollCost> a)
        => SeqModule.Map(FuncConvert.FromFunc((PayrollCost x) => new ExpenseCost(x.Expense, x.Total)), a);

    /// <summary>
    /// Reduces per-location costs to one ExpenseCost per distinct expense
    /// by summing across all locations.
    /// </summary>
    public static FSharpList<ExpenseCost> ReduceToExpenseCosts(
        FSharpList<LocationCost> locCosts) =>
        ListModule.Map(
            FuncConvert.FromFunc((Tuple<string, FSharpList<LocationCost>> tuple) => new ExpenseCost(tuple.Item1,
                ListModule.Reduce(
                    FuncConvert.FromFunc((LocationCost x, LocationCost y) => new LocationCost(x.Expense, x.LocationId, x.Cost + y.Cost)),
                    tuple.Item2).Cost)),
            ListModule.GroupBy(FuncConvert.FromFunc((LocationCost x) => x.Expense), locCosts));
}
