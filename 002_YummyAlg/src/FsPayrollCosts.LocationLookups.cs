using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Yummy.Financial;

namespace Yummy.Alg;

/// <summary>
/// The per-location lookups that fillLocCostArray fills a location grid with.
/// </summary>
public static partial class FsPayrollCosts
{
    /// <summary>
    /// The expense of the cost at the location. A location with no cost takes the expense of the
    /// first cost, so a grid row keeps one expense across all its locations.
    /// </summary>
    internal static string findLocExpense(int location, FSharpList<LocationCost> locCosts) =>
        (SeqModule.TryFind(FuncConvert.FromFunc((LocationCost x) => x.LocationId == location), locCosts)?.Value
            ?? ListModule.Head(locCosts)).Expense;

    /// <summary>
    /// The costs at the location added up; zero where the location has none.
    /// </summary>
    internal static decimal findLocCost(int location, FSharpList<LocationCost> locCosts) =>
        ListModule.Fold(
            FuncConvert.FromFunc((decimal sum, LocationCost x) => x.LocationId == location ? sum + x.Cost : sum),
            0m,
            locCosts);
}
