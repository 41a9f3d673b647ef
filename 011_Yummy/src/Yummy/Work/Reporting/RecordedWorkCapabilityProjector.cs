/*
 * Turns per-worker/session recorded-work evidence and rate evidence into an envelope of capability
 * cells. Each cell says how many eligible records supply a measure, with which provenances and
 * lenses, and why coverage is incomplete. Project deduplicates participants and matches each one
 * to rate rows by session, source and employee, falling back to a session-wide rate set. It judges
 * rate fitness per purpose through the rate policy. Observed turns counts into a cell, and
 * PayableHours builds the payable-hours cell with its overlap and completeness reasons.
 */
namespace Yummy.Work.Reporting;

/// <summary>
/// Projects raw recorded-work quantities, attendance times, operational hours,
/// lunch values and unit rates into review-aware capability cells.
/// </summary>
public static class RecordedWorkCapabilityProjector
{
    public static WorkReportCapabilityEnvelope Project(WorkReportCapabilityContext context,
        IEnumerable<RecordedWorkParticipantEvidence> participantEvidence,
        IEnumerable<RecordedWorkRateEvidence> rateEvidence,
        RecordedWorkRateUsePolicy ratePolicy)
    {
        ArgumentNullException.ThrowIfNull(context);
        ArgumentNullException.ThrowIfNull(ratePolicy);

        // Null evidence is treated as empty, and participants sharing session, source, employee
        // and contractor keep only their first row.
        var participants = (participantEvidence ?? [])
            .DistinctBy(row => (row.SessionId, row.Source, row.EmployeeId, row.ContractorId))
            .ToArray();
        var rates = (rateEvidence ?? []).ToArray();
        // With no participants, every value of the measure enum is reported as not applicable, and
        // the envelope is returned without Validate.
        if (participants.Length == 0)
            return new(context, Enum.GetValues<WorkReportMeasure>()
                .Select(measure => WorkReportMeasureCapability.NotApplicable(measure)).ToArray());

        // A group whose key has a null employee acts as the session-wide rate set for that session
        // and source.
        var rateGroups = rates
            .GroupBy(row => (row.SessionId, row.Source, row.EmployeeId))
            .ToDictionary(group => group.Key, group => group.ToArray());
        // The employee-specific group is preferred, then the session-wide group. For example,
        // employee 7 in session S with only an (S, source, null) group gets those rates, and no
        // matching group yields an empty array.
        RecordedWorkRateEvidence[] RatesFor(RecordedWorkParticipantEvidence participant) =>
            rateGroups.TryGetValue((participant.SessionId,
                participant.Source, participant.EmployeeId),
                    out var exact)
            || rateGroups.TryGetValue((participant.SessionId,
                participant.Source, null), out exact)
                ? exact : [];
        // At least one rate must match and every matching rate must be positive, whatever its
        // provenance.
        bool EffectiveIsFit(RecordedWorkParticipantEvidence participant) =>
            RatesFor(participant) is { Length: > 0 } matches
            && matches.All(rate => rate.HasPositiveRate);
        // Adds a provenance test to the same rule, so a single matching rate of an unaccepted
        // provenance disqualifies the participant.
        bool Fit(RecordedWorkParticipantEvidence participant, Func<WorkReportValueProvenance, bool> isFit) =>
            RatesFor(participant) is { Length: > 0 } matches
            && matches.All(rate => rate.HasPositiveRate && isFit(rate.Provenance));
        // A zero, negative, or absent rate raw value is only a source fact.
        // It is never payable direct cost.
        var effectiveFit = participants.Where(EffectiveIsFit).ToArray();
        // A payable estimate needs positive, overlap-free payable hours and rates from an
        // agreement or a session approval, or presets when the policy allows them for internal
        // estimates.
        bool PayableRateFit(RecordedWorkParticipantEvidence participant) =>
            HasPayableHours(participant)
            && Fit(participant, provenance => provenance is
                WorkReportValueProvenance.EmploymentAgreement
                or WorkReportValueProvenance.SessionApproved
                || (IsPreset(provenance) && ratePolicy.PresetsSupportInternalEstimate));
        // Payroll compatibility never accepts presets, and it accepts session-approved rates only
        // when the policy allows it.
        bool ContractorInvoiceRateFit(RecordedWorkParticipantEvidence participant) =>
            HasPayableHours(participant)
            && Fit(participant, provenance => provenance is
                WorkReportValueProvenance.EmploymentAgreement
                || (provenance is WorkReportValueProvenance.SessionApproved
                    && ratePolicy.SessionApprovedRatesSupportPayrollCompatibility));

        // Collects the provenances of all positive rates, including rates that match no
        // participant.
        var provenance = rates
            .Where(rate => rate.HasPositiveRate)
            .Select(rate => rate.Provenance)
            .Distinct()
            .ToArray();
        // These lenses go only on the effective-rate cell, each added when at least one
        // participant qualifies for it.
        var payableLenses = new List<WorkReportLens>();
        if (participants.Any(PayableRateFit)) payableLenses.Add(WorkReportLens.PayableEstimate);
        if (participants.Any(ContractorInvoiceRateFit)) payableLenses.Add(WorkReportLens.PayrollCompatibility);
        var total = participants.Length;
        // Completed worked hours need both a finished time and positive operational hours. Rate
        // cells count only participants with a unit as eligible; for example, 4 with a unit, 3 of
        // them fit, gives 3 of 4 with MissingEffectiveRate. Contractor invoice rate and direct
        // cost always report zero available, so any participant with a unit makes them incomplete.
        var cells = new[]
        {
            Observed(WorkReportMeasure.UnitQuantity, total,
                participants.Count(row => row.HasQuantity),
                [WorkReportValueProvenance.RawRecorded],
                [WorkReportLens.ProductionDetail,
                    WorkReportLens.Performance,
                    WorkReportLens.PayableEstimate,
                    WorkReportLens.ContractorInvoice,
                    WorkReportLens.PayrollCompatibility],
                WorkReportCapabilityReasonCode.IncompleteQuantity),
            Observed(WorkReportMeasure.PresenceTime, total,
                participants.Count(row => row.HasAnyTime),
                [WorkReportValueProvenance.RawRecorded],
                [WorkReportLens.Performance], WorkReportCapabilityReasonCode.MissingTime),
            Observed(WorkReportMeasure.OperationalHours, total,
                participants.Count(row => row.HasPositiveOperationalHours),
                [WorkReportValueProvenance.DerivedFromWorkEvents],
                [WorkReportLens.Performance],
                WorkReportCapabilityReasonCode.DerivedTimeOnly),
            Observed(WorkReportMeasure.CompletedWorkedHours, total,
                participants.Count(row => row.HasFinishedTime && row.HasPositiveOperationalHours),
                [WorkReportValueProvenance.CompletedTimesheet],
                [WorkReportLens.PayableEstimate, WorkReportLens.PayrollCompatibility],
                WorkReportCapabilityReasonCode.MissingFinishedTime),
            Observed(WorkReportMeasure.Lunch, total,
                participants.Count(row => row.HasLunchValue),
                [WorkReportValueProvenance.RawRecorded],
                [WorkReportLens.Performance,
                    WorkReportLens.PayableEstimate, WorkReportLens.PayrollCompatibility],
                WorkReportCapabilityReasonCode.MissingTime),
            Observed(WorkReportMeasure.EffectivePayableRate,
                participants.Count(row => row.HasUnit),
                effectiveFit.Count(row => row.HasUnit),
                provenance, payableLenses,
                WorkReportCapabilityReasonCode.MissingEffectiveRate),
            Observed(WorkReportMeasure.ContractorInvoiceRate,
                participants.Count(row => row.HasUnit), 0, [], [],
                WorkReportCapabilityReasonCode.RateNotApprovedForPurpose),
            Observed(WorkReportMeasure.DirectCost,
                participants.Count(row => row.HasUnit), 0, [], [],
                WorkReportCapabilityReasonCode.MissingCost),
            PayableHours(participants)
        };
        var envelope = new WorkReportCapabilityEnvelope(context, cells);
        // Validation runs only on envelopes built from at least one participant.
        envelope.Validate();
        return envelope;
    }

    /// <summary>
    /// Zero eligible records make a measure not applicable. Otherwise a reason is attached only
    /// when coverage is partial; for example, 3 of 5 gives "3 of 5 eligible worker/session records
    /// supply Lunch."
    /// </summary>
    private static WorkReportMeasureCapability Observed(WorkReportMeasure measure,
        int eligible, int available,
        IEnumerable<WorkReportValueProvenance> provenance,
        IEnumerable<WorkReportLens> lenses,
        WorkReportCapabilityReasonCode incompleteReason) => eligible == 0
            ? WorkReportMeasureCapability.NotApplicable(measure)
            : WorkReportMeasureCapability.Observed(measure, eligible, available,
                provenance, lenses,
                available == eligible ? [] :
                [new(incompleteReason,
                    $"{available} of {eligible} eligible worker/session records supply {measure}.")]);

    private static bool IsPreset(WorkReportValueProvenance provenance)
        => provenance is WorkReportValueProvenance.LimitedPrimaryPreset
            or WorkReportValueProvenance.LimitedSubsidyPreset
            or WorkReportValueProvenance.LimitedPreset;

    /// <summary>
    /// Payable hours must be above zero, and any overlapping time rows disqualify the record even
    /// when its hours are positive.
    /// </summary>
    static bool HasPayableHours(RecordedWorkParticipantEvidence participant) =>
        participant.PayableHours is > 0m && !participant.HasOverlappingTimeRows;

    /// <summary>
    /// Always observed over all participants, never not applicable. Overlaps add their own reason
    /// and also count as missing. For example, 5 records with one overlapping and one with zero
    /// hours give both reasons and 3 of 5 available.
    /// </summary>
    private static WorkReportMeasureCapability PayableHours(
        IReadOnlyCollection<RecordedWorkParticipantEvidence> participants)
    {
        var payable = participants
            .Where(HasPayableHours).ToArray();
        var reasons = new List<WorkReportCapabilityReason>();
        var overlapping = participants.Count(row => row.HasOverlappingTimeRows);
        if (overlapping > 0) reasons.Add(new(WorkReportCapabilityReasonCode.OverlappingTimeRows,
            $"{overlapping} worker/session records contain overlapping time rows and require review."));
        if (payable.Length != participants.Count)
            reasons.Add(new(WorkReportCapabilityReasonCode.MissingFinishedTime,
                $"{payable.Length} of {participants.Count} worker/session records supply review-free payable hours."));
        return WorkReportMeasureCapability.Observed(WorkReportMeasure.PayableHours, participants.Count,
            payable.Length, [WorkReportValueProvenance.PayrollCalculated],
            [WorkReportLens.PayableEstimate, WorkReportLens.PayrollCompatibility], reasons);
    }
}
