/*
 * Describes what each reporting measure can deliver for one organisation and period, and bundles
 * those descriptions into an envelope. Measure capabilities are built through two factories:
 * Observed derives availability from eligible and available counts, and NotApplicable records a
 * measure with zero counts and no lenses. The envelope's Validate checks the context and rejects
 * duplicate measures, so that Find can look a measure up afterwards. Lens checks go through
 * Supports, which needs both usable data and a listed lens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting;

public sealed record WorkReportMeasureCapability(
    WorkReportMeasure Measure,
    WorkReportMeasureAvailability Availability,
    int EligibleCount,
    int AvailableCount,
    IReadOnlyList<WorkReportValueProvenance> Provenance,
    IReadOnlyList<WorkReportLens> SupportedLenses,
    IReadOnlyList<WorkReportCapabilityReason> Reasons)
{
    /// <summary>
    /// Builds a capability for a measure that has data behind it, normalising the provenance and
    /// lens lists and copying any reasons into an array.
    /// </summary>
    public static WorkReportMeasureCapability Observed(
        WorkReportMeasure measure,
        int eligibleCount,
        int availableCount,
        IEnumerable<WorkReportValueProvenance> provenance,
        IEnumerable<WorkReportLens> supportedLenses,
        IEnumerable<WorkReportCapabilityReason>? reasons = null)
    {
        // An observed measure needs at least one eligible item; a zero count belongs in
        // NotApplicable instead.
        if (eligibleCount <= 0)
            throw new ArgumentOutOfRangeException(nameof(eligibleCount), "Eligible count must be positive for an observed measure.");
        if (availableCount < 0 || availableCount > eligibleCount)
            throw new ArgumentOutOfRangeException(nameof(availableCount), "Available count must be between zero and eligible count.");

        // Availability comes from the counts: with 4 eligible, 4 available gives Available, 1
        // gives Partial and 0 gives Unavailable.
        var availability = availableCount == 0
            ? WorkReportMeasureAvailability.Unavailable
            : availableCount == eligibleCount
                ? WorkReportMeasureAvailability.Available
                : WorkReportMeasureAvailability.Partial;

        return new WorkReportMeasureCapability(
            measure,
            availability,
            eligibleCount,
            availableCount,
            Distinct(provenance),
            Distinct(supportedLenses),
            (reasons ?? Array.Empty<WorkReportCapabilityReason>()).ToArray());
    }

    /// <summary>
    /// Both counts are zero and the lists are empty, so Supports returns false for every lens.
    /// </summary>
    public static WorkReportMeasureCapability NotApplicable(
        WorkReportMeasure measure,
        IEnumerable<WorkReportCapabilityReason>? reasons = null) => new(
        measure,
        WorkReportMeasureAvailability.NotApplicable,
        0,
        0,
        Array.Empty<WorkReportValueProvenance>(),
        Array.Empty<WorkReportLens>(),
        (reasons ?? Array.Empty<WorkReportCapabilityReason>()).ToArray());

    /// <summary>
    /// A lens listed on an Unavailable capability is still reported as unsupported.
    /// </summary>
    public bool Supports(WorkReportLens lens) =>
        Availability is WorkReportMeasureAvailability.Available or WorkReportMeasureAvailability.Partial
        && SupportedLenses.Contains(lens);

    /// <summary>
    /// Null becomes an empty array; duplicates are dropped and the rest sorted by the enum's
    /// underlying value, so equal inputs produce the same order.
    /// </summary>
    private static T[] Distinct<T>(IEnumerable<T>? values) where T : struct, Enum =>
        (values ?? Array.Empty<T>()).Distinct().OrderBy(value => value).ToArray();
}

public sealed record WorkReportCapabilityContext(
    string OrgCode,
    DateTime PeriodStart,
    DateTime PeriodEnd,
    string SourceName,
    string ProjectionVersion,
    DateTimeOffset ObservedAt)
{
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(OrgCode))
            throw new InvalidOperationException("An organisation code is required.");
        // Only calendar dates are compared, so an end earlier on the same day as the start passes.
        if (PeriodEnd.Date < PeriodStart.Date)
            throw new InvalidOperationException("Capability period end cannot precede its start.");
        if (string.IsNullOrWhiteSpace(SourceName))
            throw new InvalidOperationException("A capability source name is required.");
        if (string.IsNullOrWhiteSpace(ProjectionVersion))
            throw new InvalidOperationException("A capability projection version is required.");
    }
}

public sealed record WorkReportCapabilityEnvelope(
    WorkReportCapabilityContext Context,
    IReadOnlyList<WorkReportMeasureCapability> Measures)
{
    public void Validate()
    {
        if (Context is null)
            throw new InvalidOperationException("A capability context is required.");
        Context.Validate();
        if (Measures is null)
            throw new InvalidOperationException("Capability measures are required.");

        // Groups by measure and reports the first key that has more than one entry.
        var duplicate = Measures.GroupBy(measure => measure.Measure).FirstOrDefault(group => group.Count() > 1);
        if (duplicate is not null)
            throw new InvalidOperationException($"Measure {duplicate.Key} is declared more than once.");
    }

    /// <summary>
    /// SingleOrDefault throws if a measure appears twice, so Validate should run before lookups; a
    /// missing measure gives null.
    /// </summary>
    public WorkReportMeasureCapability? Find(WorkReportMeasure measure) =>
        Measures?.SingleOrDefault(candidate => candidate.Measure == measure);
}
