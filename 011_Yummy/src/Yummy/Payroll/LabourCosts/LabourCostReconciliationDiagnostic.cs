namespace Yummy.Payroll.LabourCosts;

#if SECOND_COPY // second copy; LabourCostReconciliationBucketKind is built from LabourCostFact.cs
public enum LabourCostReconciliationBucketKind
{
    ExactMatch,
    CommittedWithoutWorkLineage,
    CommittedWithoutMatchingEstimate,
    EstimateWithoutCommittedPayroll,
    AmbiguousMatch,
}
#endif

public sealed record LabourCostShadowPeriod(
    DateTime StartDate,
    DateTime EndDate,
    int? SourceContractorId)
{
    public void Validate()
    {
        // Only the date parts are compared. An end earlier on the same day is allowed.
        if (EndDate.Date < StartDate.Date) throw new InvalidOperationException("A labour-cost shadow period end date cannot precede its start date.");
    }
}

public sealed record LabourCostWarningCount(LabourCostFactWarningCode Code, int Count);

public sealed record LabourCostReconciliationOutcome(
    int ExactEstimateCount,
    int ExactCostVarianceCount,
    decimal ExactEstimateCost,
    decimal ExactCommittedCost,
    decimal ExactCostVariance,
    int CommittedWithoutWorkLineageCount,
    decimal CommittedWithoutWorkLineageCost,
    int CommittedWithoutMatchingEstimateCount,
    decimal CommittedWithoutMatchingEstimateCost,
    int EstimatesWithoutCommittedPayrollCount,
    decimal EstimatesWithoutCommittedPayrollCost,
    int AmbiguousMatchCount,
    decimal AmbiguousEstimateCost,
    int AmbiguousCommittedCount,
    decimal AmbiguousCommittedCost,
    int StructuredDifferenceCount,
    int RepeatedPhysicalCostFieldCount,
    int StructuredDifferenceExcess,
    bool Reconciles);

public sealed record LabourCostReconciliationBucket(
    LabourCostReconciliationBucketKind Outcome,
    int CostTypeId,
    string CostTypeName,
    int LiveCount,
    decimal LiveCost,
    int CommittedCount,
    decimal CommittedCost);

public sealed record LabourCostReconciliationDiagnostic(
    string DiagnosticVersion,
    LabourCostEmployerScope EmployerScope,
    LabourCostShadowPeriod Period,
    LabourCostShadowDiagnostic LiveSource,
    LabourCostShadowDiagnostic CommittedSource,
    LabourCostReconciliationOutcome Outcome,
    IReadOnlyList<LabourCostReconciliationBucket> CostTypeBuckets,
    DateTimeOffset BuiltAt);

public static class LabourCostReconciliationDiagnosticBuilder
{
    public const string DiagnosticVersion = "labour-cost-reconciliation-v1";

    /// <summary>
    /// Sorts live estimates and committed payroll facts for one employer into outcome totals and
    /// per-cost-type buckets. Each source must carry its own stage and share the period.
    /// </summary>
    public static LabourCostReconciliationDiagnostic Build(
        LabourCostEmployerScope employerScope,
        LabourCostShadowDiagnostic liveSource,
        IEnumerable<PayItemFlat> liveItems,
        LabourCostShadowDiagnostic committedSource,
        IEnumerable<PayItemFlat> committedItems)
    {
        ArgumentNullException.ThrowIfNull(employerScope);
        ArgumentNullException.ThrowIfNull(liveSource);
        ArgumentNullException.ThrowIfNull(liveItems);
        ArgumentNullException.ThrowIfNull(committedSource);
        ArgumentNullException.ThrowIfNull(committedItems);
        employerScope.Validate();
        if (liveSource.Context.Stage != LabourCostSourceStage.LivePayableEstimate) throw new InvalidOperationException("The live diagnostic has the wrong source stage.");
        if (committedSource.Context.Stage != LabourCostSourceStage.CommittedPayroll) throw new InvalidOperationException("The committed diagnostic has the wrong source stage.");
        // Both sources must cover the same period as a whole, contractor included, so that absence
        // on one side means a real gap and not a scope mismatch.
        if (liveSource.Period != committedSource.Period) throw new InvalidOperationException("Live and committed diagnostics must cover the same source scope and period.");
        if (liveSource.Period.SourceContractorId != employerScope.SourceContractorId) throw new InvalidOperationException("The diagnostic source contractor does not match the declared employer scope.");
        // Every employer seen in either source must equal the declared contractor. Empty lineage
        // lists pass.
        if (liveSource.Lineage.EmployerIds.Concat(committedSource.Lineage.EmployerIds).Any(a => a != employerScope.SourceContractorId)) throw new InvalidOperationException("A source result contains an employer outside the declared source scope.");
        var live = liveItems.Select(a => LabourCostFactAdapter.FromPayItemFlat(a, liveSource.Context)).ToArray();
        var committed = committedItems.Select(a => LabourCostFactAdapter.FromPayItemFlat(a, committedSource.Context)).ToArray();
        var precedence = LabourCostPrecedence.Resolve(live, committed);
        var supersededEstimates = precedence.SupersededEstimates.ToArray();
        // Estimates without a key are dropped here, so only keyed superseded estimates can pair
        // with committed facts.
        var exactKeys = supersededEstimates.Select(LabourCostPrecedence.TryCreateMatchKey).Where(a => a != null).ToHashSet()!;
        var exactCommitted = committed.Where(a => exactKeys.Contains(LabourCostPrecedence.TryCreateMatchKey(a)!)).ToArray();
        var exactCommittedByKey = exactCommitted.ToDictionary(a => LabourCostPrecedence.TryCreateMatchKey(a)!);
        // The indexer throws if an estimate's key has no committed fact, and the dictionary above
        // throws on two committed facts with one key. So every superseded estimate must own a key,
        // unique on the committed side.
        var exactCostVarianceCount = supersededEstimates.Count(a => exactCommittedByKey[LabourCostPrecedence.TryCreateMatchKey(a)!].Cost != a.Cost);
        var committedWithoutLineage = committed.Where(a => LabourCostPrecedence.TryCreateMatchKey(a) == null).ToArray();
        var committedWithoutEstimate = FactsForDifference(committed, precedence.Differences, LabourCostDifferenceKind.CommittedWithoutMatchingEstimate);
        // Live facts with no match key always land here, whatever the differences say. Committed
        // facts without a key go to the lineage bucket instead.
        var estimatesWithoutCommitted = FactsForDifference(live, precedence.Differences, LabourCostDifferenceKind.EstimateWithoutCommittedPayroll, includeNullKey: true);
        var ambiguousEstimate = precedence.AmbiguousFacts.Where(a => a.Provenance.Stage == LabourCostSourceStage.LivePayableEstimate).ToArray();
        var ambiguousCommitted = precedence.AmbiguousFacts.Where(a => a.Provenance.Stage == LabourCostSourceStage.CommittedPayroll).ToArray();
        var structuredDifferences = precedence.Differences.Count(a => a.Kind == LabourCostDifferenceKind.AmbiguousMatch);
        var ambiguousKeys = precedence.Differences.Where(a => a.Kind == LabourCostDifferenceKind.AmbiguousMatch).Select(a => a.MatchKey).ToArray();
        var liveByKey = live.Select(a => (Fact: a, Key: LabourCostPrecedence.TryCreateMatchKey(a))).Where(a => a.Key != null).GroupBy(a => a.Key!).ToDictionary(a => a.Key, a => a.Select(b => b.Fact).ToArray());
        var committedByKey = committed.Select(a => (Fact: a, Key: LabourCostPrecedence.TryCreateMatchKey(a))).Where(a => a.Key != null).GroupBy(a => a.Key!).ToDictionary(a => a.Key, a => a.Select(b => b.Fact).ToArray());
        // Counts ambiguous keys where the live and committed sides carry the same summed cost,
        // hours and quantity, with null hours or quantity taken as zero. Example: live costs 40 +
        // 60 against one committed 100 at equal hours still counts. A key missing from either
        // lookup throws, so every ambiguous difference must have facts on both sides.
        var repeatedPhysicalCostFields = ambiguousKeys.Count(key => { var l = liveByKey[key!]; var c = committedByKey[key!]; return l.Sum(a => a.Cost) == c.Sum(a => a.Cost) && l.Sum(a => a.HoursWorked ?? 0) == c.Sum(a => a.HoursWorked ?? 0) && l.Sum(a => a.Quantity ?? 0) == c.Sum(a => a.Quantity ?? 0); });
        // The variance is committed minus estimate. Example: estimates 500, committed 520 gives
        // +20. Reconciles is true only when precedence reports no differences at all. The amounts
        // alone don't decide it.
        var outcome = new LabourCostReconciliationOutcome(supersededEstimates.Length,
            exactCostVarianceCount,
            supersededEstimates.Sum(a => a.Cost),
            exactCommitted.Sum(a => a.Cost),
            exactCommitted.Sum(a => a.Cost) - supersededEstimates.Sum(a => a.Cost),
            committedWithoutLineage.Length,
            committedWithoutLineage.Sum(a => a.Cost),
            committedWithoutEstimate.Length,
            committedWithoutEstimate.Sum(a => a.Cost),
            estimatesWithoutCommitted.Length,
            estimatesWithoutCommitted.Sum(a => a.Cost),
            ambiguousEstimate.Length,
            ambiguousEstimate.Sum(a => a.Cost),
            ambiguousCommitted.Length,
            ambiguousCommitted.Sum(a => a.Cost),
            structuredDifferences,
            repeatedPhysicalCostFields,
            structuredDifferences - repeatedPhysicalCostFields,
            precedence.Differences.Count == 0);
        var buckets = new List<LabourCostReconciliationBucket>();
        AddBuckets(buckets, LabourCostReconciliationBucketKind.ExactMatch, supersededEstimates, exactCommitted);
        AddBuckets(buckets, LabourCostReconciliationBucketKind.CommittedWithoutWorkLineage, [], committedWithoutLineage);
        AddBuckets(buckets, LabourCostReconciliationBucketKind.CommittedWithoutMatchingEstimate, [], committedWithoutEstimate);
        AddBuckets(buckets, LabourCostReconciliationBucketKind.EstimateWithoutCommittedPayroll, estimatesWithoutCommitted, []);
        AddBuckets(buckets, LabourCostReconciliationBucketKind.AmbiguousMatch, ambiguousEstimate, ambiguousCommitted);
        // Buckets are sorted by outcome enum order, then by cost type, so output order doesn't
        // depend on input order. The build time is the later of the two source times.
        return new LabourCostReconciliationDiagnostic(DiagnosticVersion, employerScope, liveSource.Period, liveSource, committedSource,
            outcome, buckets.OrderBy(a => a.Outcome).ThenBy(a => a.CostTypeId).ToArray(),
            liveSource.BuiltAt > committedSource.BuiltAt ? liveSource.BuiltAt : committedSource.BuiltAt);
    }

    private static LabourCostItemFact[] FactsForDifference(LabourCostItemFact[] facts, IReadOnlyList<LabourCostDifference> differences, LabourCostDifferenceKind kind, bool includeNullKey = false)
    {
        var keys = differences.Where(a => a.Kind == kind && a.MatchKey != null).Select(a => a.MatchKey).ToHashSet();
        // A fact whose key is null can't be looked up in the difference set, so the flag alone
        // decides whether it is kept.
        return facts.Where(a => { var key = LabourCostPrecedence.TryCreateMatchKey(a); return key == null ? includeNullKey : keys.Contains(key); }).ToArray();
    }

    private static void AddBuckets(ICollection<LabourCostReconciliationBucket> target, LabourCostReconciliationBucketKind outcome,
        IReadOnlyCollection<LabourCostItemFact> live, IReadOnlyCollection<LabourCostItemFact> committed)
    {
        // Grouping uses both id and name, so one id with two names gives two buckets.
        foreach (var group in live.Concat(committed).GroupBy(a => new { a.CostTypeId, a.CostTypeName }))
        {
            // Each fact is split by its provenance stage and not by which argument it came from.
            // The empty arrays passed by callers simply yield zero counts.
            var liveFacts = group.Where(a => a.Provenance.Stage == LabourCostSourceStage.LivePayableEstimate).ToArray();
            var committedFacts = group.Where(a => a.Provenance.Stage == LabourCostSourceStage.CommittedPayroll).ToArray();
            target.Add(new LabourCostReconciliationBucket(outcome, group.Key.CostTypeId, group.Key.CostTypeName,
                liveFacts.Length, liveFacts.Sum(a => a.Cost), committedFacts.Length, committedFacts.Sum(a => a.Cost)));
        }
    }
}
