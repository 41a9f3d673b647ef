/*
 * Decides, for each piece of work, whether a live payable estimate or a committed payroll item
 * supplies the labour cost. Resolve checks that each input set holds only its own stage, then
 * groups both sets by the key from TryCreateMatchKey and compares the groups key by key. Items
 * without a key skip matching: live ones become eligible estimates, and committed ones are used
 * directly. Each unresolved outcome is also recorded as a LabourCostDifference beside the returned
 * lists.
 */
namespace Yummy.Payroll.LabourCosts;

public static class LabourCostPrecedence
{
    public static LabourCostPrecedenceResult Resolve(
        IEnumerable<LabourCostItemFact> liveFacts,
        IEnumerable<LabourCostItemFact> committedFacts)
    {
        ArgumentNullException.ThrowIfNull(liveFacts);
        ArgumentNullException.ThrowIfNull(committedFacts);

        LabourCostItemFact[] live = liveFacts.ToArray();
        LabourCostItemFact[] committed = committedFacts.ToArray();

        // Both stage checks run before any list is built, so a mixed set yields an exception and
        // no partial result.
        if (live.Any(a => a.Provenance.Stage != LabourCostSourceStage.LivePayableEstimate))
            throw new InvalidOperationException("The live set contains a non-live labour-cost fact.");

        if (committed.Any(a => a.Provenance.Stage != LabourCostSourceStage.CommittedPayroll))
            throw new InvalidOperationException("The committed set contains a non-committed labour-cost fact.");

        var use = new List<LabourCostItemFact>();
        var eligible = new List<LabourCostItemFact>();
        var matched = new List<LabourCostItemFact>();
        var ambiguous = new List<LabourCostItemFact>();
        var differences = new List<LabourCostDifference>();

        // Facts without a key are dropped here and handled by the two loops below. A key shared by
        // several facts keeps all of them, so duplicates surface later as ambiguous.
        Dictionary<LabourCostMatchKey, LabourCostItemFact[]> liveByKey = live
            .Select(a => (Fact: a, Key: TryCreateMatchKey(a)))
            .Where(a => a.Key is not null)
            .GroupBy(a => a.Key!)
            .ToDictionary(a => a.Key, a => a.Select(b => b.Fact).ToArray());

        Dictionary<LabourCostMatchKey, LabourCostItemFact[]> committedByKey = committed
            .Select(a => (Fact: a, Key: TryCreateMatchKey(a)))
            .Where(a => a.Key is not null)
            .GroupBy(a => a.Key!)
            .ToDictionary(a => a.Key, a => a.Select(b => b.Fact).ToArray());

        // No lineage or no committed row means use the estimate.
        foreach (LabourCostItemFact fact in live.Where(a => TryCreateMatchKey(a) is null))
        {
            eligible.Add(fact);
            differences.Add(new LabourCostDifference(
                LabourCostDifferenceKind.EstimateWithoutCommittedPayroll,
                null, 1, 0,
                "The live estimate has insufficient lineage for committed-payroll matching."));
        }

        // Committed payroll items without work lineage are used as-is, with no estimate subtraction.
        foreach (LabourCostItemFact fact in committed.Where(a => TryCreateMatchKey(a) is null))
        {
            use.Add(fact);
            differences.Add(new LabourCostDifference(
                LabourCostDifferenceKind.CommittedWithoutWorkLineage,
                null, 0, 1,
                "The committed item has no Work lineage; it may be leave, an obligation or a manual payroll item."));
        }

        // The union yields each key once even when it appears on both sides, so every key is
        // classified exactly once.
        IEnumerable<LabourCostMatchKey> keys = liveByKey.Keys.Union(committedByKey.Keys);

        foreach (LabourCostMatchKey key in keys)
        {
            liveByKey.TryGetValue(key, out LabourCostItemFact[]? liveItems);
            committedByKey.TryGetValue(key, out LabourCostItemFact[]? committedItems);

            liveItems ??= [];
            committedItems ??= [];

            // Exactly one fact per side is the only case resolved automatically: the committed
            // fact is used and the live fact is only recorded as matched.
            if (liveItems.Length == 1 && committedItems.Length == 1)
            {
                // The same positive source row is never counted twice.
                matched.Add(liveItems[0]);
                use.Add(committedItems[0]);
            }
            else if (liveItems.Length == 0)
            {
                use.AddRange(committedItems);
                differences.Add(new LabourCostDifference(
                    LabourCostDifferenceKind.CommittedWithoutMatchingEstimate,
                    key, 0, committedItems.Length,
                    "Committed payroll has Work lineage but no matching live estimate in the selected set."));
            }
            else if (committedItems.Length == 0)
            {
                // Unmatched estimates go to eligible, not use, so they stay apart from committed
                // costs.
                eligible.AddRange(liveItems);
                differences.Add(new LabourCostDifference(
                    LabourCostDifferenceKind.EstimateWithoutCommittedPayroll,
                    key, liveItems.Length, 0,
                    "Live payable work has no matching committed payroll item in the selected set."));
            }
            else
            {
                // Example: two live facts and one committed fact under one key put all three here,
                // none in use or eligible, with counts 2 and 1 in the difference.
                ambiguous.AddRange(liveItems);
                ambiguous.AddRange(committedItems);
                differences.Add(new LabourCostDifference(
                    LabourCostDifferenceKind.AmbiguousMatch,
                    key, liveItems.Length, committedItems.Length,
                    "Multiple live or committed items share the default match key; no precedence was guessed."));
            }
        }

        return new LabourCostPrecedenceResult(
            use.ToArray(),
            eligible.ToArray(),
            matched.ToArray(),
            ambiguous.ToArray(),
            differences.ToArray());
    }

    /// <summary>
    /// Returns null unless both WorkDate and SessionId are present, since a fact lacking either
    /// cannot be paired.
    /// </summary>
    public static LabourCostMatchKey? TryCreateMatchKey(LabourCostItemFact fact)
    {
        if (fact.WorkDate is null || fact.Provenance.SessionId is null)
            return null;

        // Only the date part of WorkDate is kept, so facts for the same day at different times
        // share a key.
        return new LabourCostMatchKey(
            fact.EmployerId,
            fact.EmployeeId,
            fact.WorkDate.Value.Date,
            fact.Provenance.SessionId.Value,
            fact.CostTypeId,
            fact.ActivityId,
            fact.LocationId,
            CreateSourceLineDiscriminator(fact));
    }

    /// <summary>
    /// Uses the trimmed description when it has any non-whitespace text; otherwise it joins the
    /// trimmed unit name and measure with a pipe, and a null part becomes empty, so two null units
    /// give "|".
    /// </summary>
    private static string CreateSourceLineDiscriminator(LabourCostItemFact fact)
    {
        if (!string.IsNullOrWhiteSpace(fact.SourceDescription))
            return fact.SourceDescription.Trim();

        return fact.UnitName?.Trim() + "|" + fact.UnitMeasure?.Trim();
    }
}
