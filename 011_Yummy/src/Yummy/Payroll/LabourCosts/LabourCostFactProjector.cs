using Yummy.Financial;

namespace Yummy.Payroll.LabourCosts;

/// <summary>
/// Bridges validated dimensional labour-cost rows to the existing aggregate cost-centre accumulator.
/// It deliberately changes neither workbook presentation aggregation nor pricing semantics: the source cost bucket
/// supplies the cost and hours, while the dimensions supersede the old positional cost-centre code.
/// </summary>
public static class LabourCostFactProjector
{
    public static IReadOnlyList<CostCentreCost> ToCostCentreCosts(IEnumerable<LabourCostItemFact> facts)
    {
        ArgumentNullException.ThrowIfNull(facts);
        // The input is enumerated once here because it is read again for both reconciliation sums.
        var materialized = facts.ToArray();
        // Each fact becomes one cost-centre row keyed by its dimensions, not by a positional code,
        // before rows are combined.
        var projected = CostCentreCost.Combine(materialized.Select(ToCostCentreCost)).ToArray();
        // Combining must neither drop nor duplicate cost, so the combined total has to equal the
        // source total exactly; any mismatch throws instead of returning partial totals.
        if (projected.Sum(a => a.Cost) != materialized.Sum(a => a.Cost))
            throw new InvalidOperationException("Dimensional labour-cost projection did not reconcile to its source amount.");
        // A fact with null hours counts as zero on both sides, so records without hours still
        // reconcile. For example, source hours of 7.5, null and 2 must combine to 9.5.
        if (projected.Sum(a => a.HoursWorked) != materialized.Sum(a => a.HoursWorked.GetValueOrDefault()))
            throw new InvalidOperationException("Dimensional labour-cost projection did not reconcile to its source hours.");
        return projected;
    }

    public static CostCentres ToCostCentres(IEnumerable<LabourCostItemFact> facts)
        => new(ToCostCentreCosts(facts));

    private static CostCentreCost ToCostCentreCost(LabourCostItemFact fact)
        => new(fact.DivisionCode, fact.DivisionName, fact.DivisionCostCentreCode,
            fact.LocationId, fact.State, fact.Region, fact.LocationName, fact.LocationCostCentreCode, fact.OrgCode,
            fact.Category, fact.GlCode, fact.ActivityId, fact.ActivityName, fact.CostTypeId, fact.CostTypeName,
            fact.Cost, fact.HoursWorked.GetValueOrDefault());
}

/// <summary>
/// The identity of a labour-cost item, including the source-line discriminator.
/// </summary>
public sealed record LabourCostMatchKey(
    int EmployerId,
    int EmployeeId,
    DateTime WorkDate,
    int SessionId,
    int CostTypeId,
    int? ActivityId,
    int? LocationId,
    string SourceLineDiscriminator);

/// <summary>
/// A pure comparison artifact between source-derived facts and the committed canonical snapshot.
/// </summary>
public sealed record LabourCostDifference(
    LabourCostDifferenceKind Kind,
    LabourCostMatchKey MatchKey,
    int LiveCount,
    int CommittedCount,
    string Message);

public sealed record LabourCostPrecedenceResult(
    IReadOnlyList<LabourCostItemFact> Actual,
    IReadOnlyList<LabourCostItemFact> Estimated,
    IReadOnlyList<LabourCostItemFact> SupersededEstimates,
    IReadOnlyList<LabourCostItemFact> AmbiguousFacts,
    IReadOnlyList<LabourCostDifference> Differences)
{
    /// <summary>
    /// Actual facts come first, then estimated ones. Superseded estimates and ambiguous facts are
    /// never part of the selection.
    /// </summary>
    public IReadOnlyList<LabourCostItemFact> SelectedFacts
        => Actual.Concat(Estimated).ToArray();
}
