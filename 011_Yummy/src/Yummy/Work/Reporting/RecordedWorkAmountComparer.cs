/*
 * Compares a worker/session's recorded-unit estimates against one calculated candidate amount and
 * decides which amount to report. Compare validates every input, requires one amount basis and one
 * session identity across them, sums the direct amounts only when all are present, and classifies
 * the result from which sides have values and whether they differ. For a Different result,
 * DifferenceEvidence lists observable causes. The selected amount prefers the candidate, falls
 * back to the direct sum, and otherwise reports none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting;

/// <summary>Compares the summed recorded-unit amounts of one worker/session with a calculated candidate amount.</summary>
public static class RecordedWorkAmountComparer
{
    /// <summary>
    /// Ordinal comparison, so a scope differing only in letter case is rejected as a candidate
    /// scope.
    /// </summary>
    private static readonly HashSet<string> ComparableCandidateScopes = new(StringComparer.Ordinal) { "BaseSessionPay", "PayrollReadyEarnings" };

    public static RecordedWorkAmountComparison Compare(IReadOnlyList<RecordedWorkAmountAssessment> directAssessments, RecordedWorkAmountAssessment candidate)
    {
        ArgumentNullException.ThrowIfNull(directAssessments);
        ArgumentNullException.ThrowIfNull(candidate);
        // An empty list is rejected because the session identity is taken from the first direct
        // assessment.
        if (directAssessments.Count == 0) throw new InvalidOperationException("At least one direct assessment is required.");
        candidate.Validate();
        foreach (RecordedWorkAmountAssessment assessment in directAssessments)
        {
            assessment.Validate();
            // Each direct input must have the RecordedUnit scope and must not carry one of the
            // calculated bases reserved for the candidate.
            if (assessment.Scope != "RecordedUnit" || assessment.Basis is RecordedWorkAmountBasis.BaseSessionPay or RecordedWorkAmountBasis.PayrollReadyEarningsPreview or RecordedWorkAmountBasis.TrustedPayrollTotal)
                throw new InvalidOperationException("Direct comparison inputs must be recorded-unit estimates.");
        }
        // Basis uniformity is checked only among assessments that have an amount, so an entry
        // without an amount may carry a different basis.
        if (directAssessments.Where(assessment => assessment.Amount.HasValue).Select(assessment => assessment.Basis).Distinct().Count() > 1) throw new InvalidOperationException("Direct assessments must use one amount basis within a worker/session.");
        if (!ComparableCandidateScopes.Contains(candidate.Scope)) throw new InvalidOperationException("The candidate must use a wage-comparable worker/session scope.");
        if (candidate.Basis is not (RecordedWorkAmountBasis.BaseSessionPay or RecordedWorkAmountBasis.PayrollReadyEarningsPreview or RecordedWorkAmountBasis.TrustedPayrollTotal))
            throw new InvalidOperationException("The candidate must be a calculated worker/session outcome.");

        // The unit key is cleared and the date is truncated to midnight, so different units of the
        // same session map to one identity, which becomes the result's identity.
        RecordedWorkAmountIdentity sessionIdentity = SessionIdentity(directAssessments[0].Identity);
        if (sessionIdentity.SessionId is not { } sessionId) throw new InvalidOperationException("A SessionId is required for an unambiguous amount comparison.");
        // SameSession ignores letter case in OrgCode but needs exact matches for contractor,
        // employee, session and calendar date.
        if (directAssessments.Skip(1).Any(assessment => !SameSession(sessionIdentity, assessment.Identity)) || !SameSession(sessionIdentity, candidate.Identity))
            throw new InvalidOperationException("Amount assessments must identify the same worker and session.");
        // A single missing amount nulls the whole sum instead of giving a partial total: 10.50 and
        // 4.25 give 14.75, but 10.50 and null give null.
        decimal? directAmount = directAssessments.All(assessment => assessment.Amount.HasValue) ? directAssessments.Sum(assessment => assessment.Amount!.Value) : null;
        decimal? candidateAmount = candidate.Amount;
        // Candidate minus direct: a candidate of 15.00 against a direct sum of 14.75 gives 0.25,
        // which classifies as Different.
        decimal? difference = directAmount.HasValue && candidateAmount.HasValue ? candidateAmount.Value - directAmount.Value : null;
        // Arm order matters: Exact must be tested before the general Different arm, and the third
        // arm catches a missing candidate.
        RecordedWorkAmountComparisonStatus status = (directAmount, candidateAmount) switch
        {
            (not null, not null) when difference == 0m => RecordedWorkAmountComparisonStatus.Exact,
            (not null, not null) => RecordedWorkAmountComparisonStatus.Different,
            (not null, _) => RecordedWorkAmountComparisonStatus.CandidateUnavailable,
            (_, not null)  => RecordedWorkAmountComparisonStatus.DirectUnavailable,
            _ => RecordedWorkAmountComparisonStatus.BothUnavailable
        };
        IReadOnlyList<RecordedWorkAmountDifferenceEvidence> evidence = DifferenceEvidence(directAssessments, candidate, status);
        bool hasCandidate = candidateAmount.HasValue;
        // The candidate wins whenever it has a value, even when it differs from the direct sum.
        decimal? selectedAmount = hasCandidate ? candidateAmount : directAmount;
        RecordedWorkAmountBasis selectedBasis = hasCandidate
            ? candidate.Basis
            : directAmount.HasValue ? DirectBasis(directAssessments) : RecordedWorkAmountBasis.Unavailable;
        RecordedWorkAmountSelectionReason reason = hasCandidate
            ? RecordedWorkAmountSelectionReason.CalculatedAmount
            : directAmount.HasValue ? RecordedWorkAmountSelectionReason.DirectAmountFallback
                : RecordedWorkAmountSelectionReason.NoSelectableAmount;
        return new RecordedWorkAmountComparison(sessionIdentity, directAssessments.ToArray(), candidate,
            directAmount, candidateAmount, difference, status, evidence, selectedAmount, selectedBasis, reason);
    }

    private static IReadOnlyList<RecordedWorkAmountDifferenceEvidence> DifferenceEvidence(IReadOnlyList<RecordedWorkAmountAssessment> direct,
        RecordedWorkAmountAssessment candidate, RecordedWorkAmountComparisonStatus status)
    {
        // Evidence is produced only when both amounts exist and differ; every other status gets an
        // empty list.
        if (status != RecordedWorkAmountComparisonStatus.Different) return [];
        List<RecordedWorkAmountDifferenceEvidence> evidence = [];
        // Needs the candidate to be explicitly floored (a null IsFloored does not count) and some
        // direct assessment to still list the minimum floor as outstanding.
        if (candidate.IsFloored == true && direct.Any(a => a.OutstandingRules.Contains(RecordedWorkOutstandingRule.MinimumFloor))) evidence.Add(RecordedWorkAmountDifferenceEvidence.MinimumFloorApplied);
        if (candidate.Components.Any(item => item.Layer == "AwardAdjustment" && item.PayableAmount != 0m)) evidence.Add(RecordedWorkAmountDifferenceEvidence.AwardAdjustmentPresent);
        if (candidate.Components.Any(item => item.RoundingAdjustment != 0m)) evidence.Add(RecordedWorkAmountDifferenceEvidence.RoundingAdjustmentPresent);
        // Any exact mismatch in ObservedAt between the candidate and a direct assessment counts.
        if (direct.Any(a => a.ObservedAt != candidate.ObservedAt)) evidence.Add(RecordedWorkAmountDifferenceEvidence.EvidenceObservedAtDifferentTimes);
        // Guarantees that a Different result always carries at least one evidence entry.
        if (evidence.Count == 0) evidence.Add(RecordedWorkAmountDifferenceEvidence.UnexplainedCalculationDifference);
        return evidence;
    }
    /// <summary>
    /// The with-expression builds a new identity, so the caller's identity is left unchanged.
    /// </summary>
    private static RecordedWorkAmountIdentity SessionIdentity(RecordedWorkAmountIdentity identity) => identity with { SourceUnitKey = null, WorkDate = identity.WorkDate.Date };
    private static bool SameSession(RecordedWorkAmountIdentity expected, RecordedWorkAmountIdentity actual) => string.Equals(expected.OrgCode, actual.OrgCode, StringComparison.OrdinalIgnoreCase) && expected.ContractorId == actual.ContractorId && expected.EmployeeId == actual.EmployeeId && expected.SessionId == actual.SessionId && expected.WorkDate.Date == actual.WorkDate.Date;
    /// <summary>
    /// Returns the basis only when exactly one distinct basis appears among assessments with
    /// amounts; no amounts, or several bases, gives Unavailable.
    /// </summary>
    private static RecordedWorkAmountBasis DirectBasis(IReadOnlyList<RecordedWorkAmountAssessment> direct) => direct.Where(assessment => assessment.Amount.HasValue).Select(assessment => assessment.Basis).Distinct().ToArray() is [RecordedWorkAmountBasis basis] ? basis : RecordedWorkAmountBasis.Unavailable;
}

public sealed record RecordedWorkAmountComparison(RecordedWorkAmountIdentity Identity,
    IReadOnlyList<RecordedWorkAmountAssessment> DirectAssessments, RecordedWorkAmountAssessment Candidate,
    decimal? DirectAmount, decimal? CandidateAmount, decimal? Difference, RecordedWorkAmountComparisonStatus Status,
    IReadOnlyList<RecordedWorkAmountDifferenceEvidence> DifferenceEvidence, decimal? SelectedAmount,
    RecordedWorkAmountBasis SelectedBasis, RecordedWorkAmountSelectionReason SelectionReason);
