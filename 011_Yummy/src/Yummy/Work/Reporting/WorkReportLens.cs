/*
 * Decides whether a report lens can be built from measures whose capabilities were resolved
 * earlier, and returns that verdict with the backing capabilities and the reasons behind it.
 * Assess validates both inputs, returns early when the lens is not enabled, then looks up each
 * distinct requested measure in the envelope. It folds the results into one availability, where
 * unavailable outranks partial and partial outranks available.
 */
namespace Yummy.Work.Reporting;

/// <summary>
/// Explains whether a lens can be produced from a projected capability envelope.
/// </summary>
/// <param name="Lens">The requested lens.</param>
/// <param name="Availability">The strictest availability of every measure used by the lens.</param>
/// <param name="Measures">The per-measure capabilities that back the lens.</param>
/// <param name="Reasons">Deterministic factual reasons for unavailable or partial capabilities.</param>
public sealed record WorkReportLensAssessment(
    WorkReportLens Lens,
    WorkReportMeasureAvailability Availability,
    IReadOnlyList<WorkReportMeasureCapability> Measures,
    IReadOnlyList<WorkReportCapabilityReason> Reasons);

/// <summary>
/// Evaluates explicit, measure-to-lens fit from an already-resolved capability envelope.
/// </summary>
public static class WorkReportCapabilityEvaluator
{
    public static WorkReportLensAssessment Assess(
        WorkReportIntent intent,
        WorkReportCapabilityEnvelope envelope,
        WorkReportLens lens,
        IEnumerable<WorkReportMeasure> requiredMeasures)
    {
        // Both validations run before the lens check, so invalid inputs throw even when the lens
        // is disabled.
        intent.Validate();
        envelope.Validate();

        // A disabled lens returns before the measures are read, so a null or empty measure list is
        // not an error in this case.
        if (!intent.EnabledLenses.Contains(lens))
        {
            return Unavailable(lens, [], WorkReportCapabilityReasonCode.LensDisabled,
                $"The {lens} lens was not selected by this execution policy.");
        }

        // Null is treated as empty and duplicates are removed, so a measure listed twice is looked
        // up and reported once; an empty result throws.
        WorkReportMeasure[] measures = (requiredMeasures ?? []).Distinct().ToArray();
        if (measures.Length == 0)
            throw new InvalidOperationException("A lens assessment requires at least one measure.");

        var capabilities = new List<WorkReportMeasureCapability>();
        var reasons = new List<WorkReportCapabilityReason>();
        foreach (WorkReportMeasure measure in measures)
        {
            WorkReportMeasureCapability? capability = envelope.Find(measure);
            // A missing measure adds a reason but no capability, which leaves the capability count
            // short and forces Unavailable below.
            if (capability is null)
            {
                reasons.Add(new WorkReportCapabilityReason(
                    WorkReportCapabilityReasonCode.MeasureNotProjected,
                    $"Measure {measure} was not projected."));
                continue;
            }

            capabilities.Add(capability);
            // The capability's own reasons are carried over whether or not it supports the lens.
            reasons.AddRange(capability.Reasons);
            if (!capability.Supports(lens))
            {
                reasons.Add(new WorkReportCapabilityReason(
                    WorkReportCapabilityReasonCode.MeasureNotFitForPurpose,
                    $"Measure {measure} is not available for the {lens} lens."));
            }
        }

        // Example: three measures with one missing give Unavailable. If all are found and support
        // the lens and one is Partial, the result is Partial. If all are found, all support the
        // lens and none is Partial, the result is Available.
        WorkReportMeasureAvailability availability = capabilities.Count != measures.Length
            || capabilities.Any(capability => !capability.Supports(lens))
                ? WorkReportMeasureAvailability.Unavailable
                : capabilities.Any(capability => capability.Availability == WorkReportMeasureAvailability.Partial)
                    ? WorkReportMeasureAvailability.Partial
                    : WorkReportMeasureAvailability.Available;

        return new WorkReportLensAssessment(
            lens,
            availability,
            capabilities,
            reasons.Distinct().ToArray());
    }

    /// <summary>
    /// Builds a result carrying exactly one reason; Assess passes an empty measure list for a
    /// disabled lens.
    /// </summary>
    private static WorkReportLensAssessment Unavailable(
        WorkReportLens lens,
        IReadOnlyList<WorkReportMeasureCapability> measures,
        WorkReportCapabilityReasonCode code,
        string message)
        => new(lens, WorkReportMeasureAvailability.Unavailable, measures,
            [new WorkReportCapabilityReason(code, message)]);
}
