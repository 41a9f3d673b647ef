/*
 * Builds a validated set of recorded-work facts for one organisation from per-unit evidence.
 * Project indexes participant evidence by session, source, employee and contractor, and joins each
 * unit to its participant row. It picks the most specific matching rate and rates it for internal
 * estimate, payroll and contractor invoicing under the rate-use policy. Each fact gets review
 * codes for anything missing or doubtful. The finished set goes through Validate, so duplicate
 * identities or a unit without participant evidence make the whole projection throw.
 */
using Yummy.Performance;

namespace Yummy.Work.Reporting;

public sealed record RecordedWorkFactSet(
    RecordedWorkFactContext Context,
    IReadOnlyList<RecordedWorkFact> Facts)
{
    /// <summary>
    /// Checks the context first, then the fact list. It groups facts by Identity equality, and only
    /// the first duplicated group found is named in the error.
    /// </summary>
    public void Validate()
    {
        Context.Validate();
        if (Facts is null)
            throw new InvalidOperationException("Recorded-work facts are required.");
        var duplicate = Facts
            .GroupBy(fact => fact.Identity)
            .FirstOrDefault(group => group.Count() > 1);
        if (duplicate is not null)
            throw new InvalidOperationException(
                $"Recorded-work fact identity is duplicated: {duplicate.Key}.");
        // Project always stamps the context's OrgCode, so this check only bites for sets built by
        // hand.
        if (Facts.Any(fact => fact.Identity.OrgCode != Context.OrgCode))
            throw new InvalidOperationException(
                "Every recorded-work fact must belong to the context organisation.");
    }
}

public static class RecordedWorkFactProjector
{
    /// <summary>
    /// This value is written into every projected fact's hours-grain field, because hours come from
    /// one participant row per worker and session.
    /// </summary>
    public const string HoursGrainWorkerSession = "worker/session";

    public static RecordedWorkFactSet Project(
        RecordedWorkFactContext context,
        IEnumerable<RecordedWorkParticipantEvidence>? participants,
        IEnumerable<RecordedWorkUnitEvidence>? units,
        IEnumerable<RecordedWorkRateEvidence>? rates,
        RecordedWorkRateUsePolicy ratePolicy)
    {
        if (context is null) throw new ArgumentNullException(nameof(context));
        if (ratePolicy is null) throw new ArgumentNullException(nameof(ratePolicy));
        context.Validate();

        // Null sequences count as empty. When several participant rows share a key, only the first
        // is kept and the others are ignored.
        var participantLookup = (participants ?? [])
            .GroupBy(row => (row.SessionId, row.Source, row.EmployeeId, row.ContractorId))
            .ToDictionary(group => group.Key, group => group.First());
        // The rates are materialised once because they are scanned again for every unit.
        var rateRows = (rates ?? []).ToArray();
        var facts = new List<RecordedWorkFact>();

        foreach (var unit in units ?? [])
        {
            if (!participantLookup.TryGetValue(
                    (unit.SessionId, unit.Source, unit.EmployeeId, unit.ContractorId),
                    out var participant))
            {
                // One unmatched unit aborts the whole projection, so no partial fact set is
                // returned.
                throw new InvalidOperationException(
                    $"Unit {unit.SourceUnitKey} has no worker/session participant evidence.");
            }

            // The most specific rate wins: rows must match session, source and unit name, may be
            // scoped to one unit key and one employee; employee-scoped rows sort ahead of general
            // ones, then unit-key-scoped rows ahead of unscoped ones. Among rows of equal
            // specificity the first in input order is taken.
            var rate = rateRows
                .Where(rate => rate.SessionId == unit.SessionId
                    && rate.Source == unit.Source
                    && rate.UnitName == unit.UnitName
                    && (string.IsNullOrWhiteSpace(rate.SourceUnitKey)
                        || rate.SourceUnitKey == unit.SourceUnitKey)
                    && (!rate.EmployeeId.HasValue || rate.EmployeeId == unit.EmployeeId))
                .OrderByDescending(rate => rate.EmployeeId.HasValue)
                .ThenByDescending(rate => !string.IsNullOrWhiteSpace(rate.SourceUnitKey))
                .FirstOrDefault();
            // A rate counts only if it is flagged positive and its value is above zero. No match,
            // or a Rate of 0, leaves all three fitness flags false.
            var hasRate = rate is { HasPositiveRate: true, Rate: > 0m };
            var internalRate = hasRate
                && IsInternalRate(rate!.Provenance, ratePolicy);
            var payrollRate = hasRate
                && IsPayrollRate(rate!.Provenance, ratePolicy);
            // Contractor fitness depends on provenance alone; the policy plays no part.
            var contractorRate = hasRate
                && rate!.Provenance == WorkReportValueProvenance.ExternalAgreement;

            var reviews = new List<RecordedWorkFactReview>();
            // Reviews pile up independently, so one unit can carry several codes at once.
            if (!HasQuantity(unit))
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.MissingQuantity,
                    "No positive recorded quantity is available."));
            if (!participant.HasAnyTime)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.MissingTime,
                    "No worker/session time evidence is available."));
            if (participant.HasOverlappingTimeRows)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.OverlappingTimeRows,
                    "Overlapping time rows require review."));
            // A null PayableHours fails this test just like zero or a negative value.
            if (participant.PayableHours is not > 0m)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.IncompletePayableTime,
                    "Review-free payable hours are unavailable."));
            // A missing rate takes precedence, so the not-fit review is raised only when a
            // positive rate exists.
            if (!hasRate)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.MissingRate,
                    "No positive source rate is available."));
            else if (!internalRate)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.RateNotFitForInternalEstimate,
                    "The source rate is not authorised for an internal estimate."));
            // Every fact without an external-agreement rate gets this code, including employee
            // units whose internal rate is fine.
            if (!contractorRate)
                reviews.Add(new RecordedWorkFactReview(
                    RecordedWorkFactReviewCode.ContractorInvoiceAgreementMissing,
                    "No contractor invoice agreement rate is attached."));

            facts.Add(new RecordedWorkFact(
                new RecordedWorkFactIdentity(
                    context.OrgCode,
                    unit.ContractorId,
                    unit.EmployeeId,
                    unit.SessionId,
                    unit.Source,
                    unit.SourceUnitKey),
                unit.WorkDate,
                unit.EmployeeName,
                unit.ContractorName,
                unit.UnitName,
                unit.UnitMeasure,
                unit.RecordedQuantity,
                unit.Kilograms,
                unit.OuterCount,
                unit.InnerCount,
                participant.OperationalHours,
                participant.HasOverlappingTimeRows ? null : participant.PayableHours,
                HoursGrainWorkerSession,
                participant.LunchHours,
                hasRate ? rate!.Rate : null,
                rate?.PayBy,
                rate?.Provenance,
                internalRate,
                payrollRate,
                contractorRate,
                unit.DivisionCode,
                unit.ActivityId,
                unit.ActivityName,
                unit.LocationId,
                unit.LocationName,
                reviews)
            {
                OuterContainerName = unit.OuterContainerName,
                InnerContainerName = unit.InnerContainerName,
                ReferenceRate = rate?.ReferenceRate,
                PieceRateMode = rate?.PieceRateMode,
                ReferenceHourlyRate = rate?.ReferenceHourlyRate,
                EmployeeHourlyRate = rate?.EmployeeHourlyRate,
                EmploymentBasis = rate?.EmploymentBasis,
            });
        }

        var result = new RecordedWorkFactSet(context, facts);
        // This catches units that project to the same identity, for example two evidence rows with
        // the same session, source, worker and unit key.
        result.Validate();
        return result;
    }

    /// <summary>
    /// Any one positive measure is enough. A unit whose four measures are all null or zero gets
    /// MissingQuantity.
    /// </summary>
    private static bool HasQuantity(RecordedWorkUnitEvidence unit)
    {
        return unit.RecordedQuantity is > 0m
            || unit.Kilograms is > 0m
            || unit.OuterCount is > 0m
            || unit.InnerCount is > 0m;
    }

    /// <summary>
    /// Session-approved and employment-agreement rates always qualify. The three preset provenances
    /// qualify only under the policy flag, so a RunningPreset rate with the flag off yields
    /// RateNotFitForInternalEstimate.
    /// </summary>
    private static bool IsInternalRate(
        WorkReportValueProvenance provenance,
        RecordedWorkRateUsePolicy policy)
    {
        var allowed = provenance is WorkReportValueProvenance.SessionApproved
            or WorkReportValueProvenance.EmploymentAgreement;
        allowed = allowed || (policy.PresetsSupportInternalEstimate && provenance
            is WorkReportValueProvenance.RunningPreset
            or WorkReportValueProvenance.SourcePreset
            or WorkReportValueProvenance.LimitedPreset);
        return allowed;
    }

    /// <summary>
    /// Employment-agreement rates always qualify and preset rates never do. Session-approved rates
    /// qualify only when the policy enables payroll compatibility.
    /// </summary>
    private static bool IsPayrollRate(
        WorkReportValueProvenance provenance,
        RecordedWorkRateUsePolicy policy)
    {
        return provenance == WorkReportValueProvenance.EmploymentAgreement
            || (provenance == WorkReportValueProvenance.SessionApproved
                && policy.SessionApprovedRatesSupportPayrollCompatibility);
    }
}
