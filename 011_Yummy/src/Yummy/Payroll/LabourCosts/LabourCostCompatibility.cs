namespace Yummy.Payroll.LabourCosts;
 
#if SECOND_COPY // second copy; LabourCostCompatibilityDifferenceKind is built from LabourCostFact.cs
/// <summary>
/// Identifies the part of the existing projection compared with the candidate
/// labour-cost fact model.
/// </summary>
public enum LabourCostCompatibilityDifferenceKind
{
    /// <summary>
    /// A dimension was absent from the legacy projection but present in the
    /// candidate projection.
    /// </summary>
    MissingLegacyDimension,

    /// <summary>
    /// A dimension was present in the legacy projection but absent from the
    /// candidate projection.
    /// </summary>
    MissingCandidateDimension,

    DimensionalAmount,
    DimensionalHours,
    PayrollMeasure,
}
#endif

/// <summary>
/// Describes one numeric difference between the legacy and candidate
/// projections.
/// </summary>
public sealed record LabourCostCompatibilityDifference(
    LabourCostCompatibilityDifferenceKind Kind,
    string ContractMember,
    LabourCostDimensionKey? Dimension,
    decimal? LegacyValue,
    decimal? CandidateValue);

/// <summary>
/// Contains the legacy and candidate aggregate amounts and hours and any
/// numeric divergences between the two projections.
/// </summary>
public sealed record LabourCostCompatibilityResult(
    decimal LegacyAmount,
    decimal CandidateAmount,
    decimal LegacyHours,
    decimal CandidateHours,
    IReadOnlyList<LabourCostCompatibilityDifference> Differences)
{
    /// <summary>
    /// True only when no difference of any kind was found; amount and hour totals are not checked
    /// separately.
    /// </summary>
    public bool IsCompatible =>
        Differences.Count == 0;
}

/// <summary>
/// Compares the existing payroll costing contract with the candidate
/// labour-cost fact model.
/// </summary>
public static class LabourCostCompatibility
{
    /// <summary>
    /// Every public decimal property of IPayCosts is compared, sorted by ordinal name so
    /// payroll-measure differences always come out in the same order; a new decimal member on the
    /// interface is picked up without changes here.
    /// </summary>
    private static readonly System.Reflection.PropertyInfo[]
        DecimalPayCostProperties =
            [.. typeof(IPayCosts)
                .GetProperties()
                .Where(static a => a.PropertyType == typeof(decimal))
                .OrderBy(
                    static a => a.Name,
                    System.StringComparer.Ordinal)];

    public static LabourCostCompatibilityResult ComparePayItems(
        System.Collections.Generic.IEnumerable<PayItemFlat> payItems,
        LabourCostFactContext candidateContext)
    {
        ArgumentNullException.ThrowIfNull(payItems);
        ArgumentNullException.ThrowIfNull(candidateContext);
 
        // Materialised once because the items are enumerated twice, once per projection, and a
        // lazy source could otherwise yield different items to each.
        PayItemFlat[] sourceItems = payItems.ToArray();
        System.Collections.Generic.IReadOnlyList<
            Yummy.Financial.CostCentreCost
        >
            legacyRows = Yummy.Financial.CostCentreCost.From(sourceItems);
        System.Collections.Generic.IReadOnlyList<
            Yummy.Financial.CostCentreCost
        >
            candidateRows = LabourCostFactProjector.ToCostCentreCosts(
                sourceItems.Select(
                    item => LabourCostFactAdapter.FromPayItemFlat(
                        item,
                        candidateContext)));

        return CompareProjections(legacyRows, candidateRows);
    }

    public static LabourCostCompatibilityResult CompareProjections(
        System.Collections.Generic.IEnumerable<
            Yummy.Financial.CostCentreCost
        > legacyRows,
        System.Collections.Generic.IEnumerable<
            Yummy.Financial.CostCentreCost
        > candidateRows)
    {
        ArgumentNullException.ThrowIfNull(legacyRows);
        ArgumentNullException.ThrowIfNull(candidateRows);
 
        // Rows are combined before keying because ToDictionary throws on a duplicate key; each
        // side must have at most one row per dimension key.
        Yummy.Financial.CostCentreCost[] legacy =
            Yummy.Financial.CostCentreCost.Combine(legacyRows).ToArray();
        Yummy.Financial.CostCentreCost[] candidate =
            Yummy.Financial.CostCentreCost.Combine(candidateRows).ToArray();
        List<LabourCostCompatibilityDifference> differences = [];

        var legacyByKey = legacy.ToDictionary(ToKey);
        var candidateByKey = candidate.ToDictionary(ToKey);
        // The union visits every key present on either side exactly once, so a row missing from
        // one projection is still reported.
        foreach (LabourCostDimensionKey key in legacyByKey.Keys.Union(
            candidateByKey.Keys))
        {
            bool legacyExists =
                legacyByKey.TryGetValue(key, out Yummy.Financial.CostCentreCost?
                    legacyRow);
            bool candidateExists =
                candidateByKey.TryGetValue(key, out Yummy.Financial.CostCentreCost?
                    candidateRow);
 
            // Both lookups cannot fail together since the key came from one of the dictionaries,
            // so the row dereferenced in each branch is never null.
            if (!legacyExists)
            {
                differences.Add(new LabourCostCompatibilityDifference(
                    LabourCostCompatibilityDifferenceKind.MissingLegacyDimension,
                    nameof(LabourCostCompatibilityDifference.Dimension),
                    key,
                    default,
                    candidateRow!.Cost));
                // A missing row reports only its cost; hours are not compared, and the row still
                // counts in the overall sums.
                continue;
            }

            if (!candidateExists)
            {
                differences.Add(new LabourCostCompatibilityDifference(
                    LabourCostCompatibilityDifferenceKind.MissingCandidateDimension,
                    nameof(LabourCostCompatibilityDifference.Dimension),
                    key,
                    legacyRow!.Cost,
                    default));
                continue;
            }

            // Amount and hours are checked independently, so one dimension can yield two
            // differences.
            if (legacyRow!.Cost != candidateRow!.Cost)
            {
                differences.Add(new LabourCostCompatibilityDifference(
                    LabourCostCompatibilityDifferenceKind.DimensionalAmount,
                    nameof(Yummy.Financial.CostCentreCost.Cost),
                    key,
                    legacyRow.Cost,
                    candidateRow.Cost));
            }

            if (legacyRow.HoursWorked != candidateRow.HoursWorked)
            {
                differences.Add(new LabourCostCompatibilityDifference(
                    LabourCostCompatibilityDifferenceKind.DimensionalHours,
                    nameof(Yummy.Financial.CostCentreCost.HoursWorked),
                    key,
                    legacyRow.HoursWorked,
                    candidateRow.HoursWorked));
            }
        }

        // Payroll measures are computed from the combined rows, so they can differ even when every
        // dimensional row matches, for example when a measure depends on rows in a way the per-key
        // check does not capture.
        IPayCosts legacyCosts = new CostCentres(legacy);
        IPayCosts candidateCosts = new CostCentres(candidate);
        foreach (System.Reflection.PropertyInfo property
            in DecimalPayCostProperties)
        {
            // The cast assumes the getter never returns null, which holds because the property
            // type is decimal.
            decimal legacyValue = (decimal)property.GetValue(legacyCosts)!;
            decimal candidateValue = (decimal)property.GetValue(candidateCosts)!;
            if (legacyValue != candidateValue)
            {
                differences.Add(new LabourCostCompatibilityDifference(
                    LabourCostCompatibilityDifferenceKind.PayrollMeasure,
                    property.Name,
                    default,
                    legacyValue,
                    candidateValue));
            }
        }

        // Totals cover all rows on each side, including unmatched ones; equal totals do not imply
        // compatibility, which IsCompatible judges solely from Differences.
        return new LabourCostCompatibilityResult(
            legacy.Sum(
                static a => a.Cost),
            candidate.Sum(
                static a => a.Cost),
            legacy.Sum(
                static a => a.HoursWorked),
            candidate.Sum(
                static a => a.HoursWorked),
            differences.ToArray());
    }

    /// <summary>
    /// Every dimension, names as well as codes, is part of the key, so a renamed division or
    /// activity with the same code shows up as one missing row on each side rather than a mismatch.
    /// </summary>
    private static LabourCostDimensionKey ToKey(
        Yummy.Financial.CostCentreCost row) =>
        new LabourCostDimensionKey(
            row.DivisionCode,
            row.DivisionName,
            row.DivisionCostCentreCode,
            row.LocationId,
            row.State,
            row.Region,
            row.LocationName,
            row.LocationCostCentreCode,
            row.OrgCode,
            row.Category,
            row.GlCode,
            row.ActivityId,
            row.ActivityName,
            row.CostTypeId,
            row.CostTypeName);
}
