/*
 * Turns one recorded-work fact into a flat presentation record plus an immutable amount assessment
 * that the record carries. Project picks which quantity is rated from RatePayBy and multiplies it
 * by EffectiveWorkerRate. It reads the rate's approval from its provenance, then derives the
 * amount basis and outstanding rules from whether an amount exists and from the source table.
 * Finally it builds and validates the assessment. The record's derived properties read through
 * AmountAssessment, which Project always sets through the init accessor.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// Compatibility presentation record. Amount semantics remain in
/// <see cref="RecordedWorkAmountAssessment"/>; hourly and unit-rate calculations
/// both use estimated <c>EffectiveWorkerRate</c>. Calculations are not
/// payroll-ready.
/// </summary>
public sealed record RecordedWorkRatedValue(
    string QuantityBasis,
    decimal? Quantity,
    decimal? Rate,
    decimal? CalculatedAmount,
    string RateStatus,
    bool RateApproved)
{
    /// <summary>
    /// Immutable amount explanation. The tuple fields above are a
    /// compatibility presentation view of this assessment.
    /// </summary>
    public RecordedWorkAmountAssessment AmountAssessment { get; init; } = null!;

    public RecordedWorkAmountBasis AmountBasis => AmountAssessment.Basis;
    public IReadOnlyList<RecordedWorkOutstandingRule> OutstandingRules => AmountAssessment.OutstandingRules;
    /// <summary>
    /// Like AmountBasis and OutstandingRules, this dereferences AmountAssessment, so a record built
    /// without setting it in an initializer fails here instead of returning a value.
    /// </summary>
    public string CalculationStatus => AmountAssessment.Amount.HasValue ? "Estimate" : "Unavailable";
}

/// <summary>
/// Pure projection from normalized recorded work to a presentation tuple.
/// No automatic default or corrected rate is manufactured; a hard-record rate
/// wins without overwriting.
/// </summary>
public static class RecordedWorkRatedValueProjector
{
    /// <summary>
    /// Uses DateTimeOffset.MinValue as the observation time in the assessment.
    /// </summary>
    public static RecordedWorkRatedValue Project(RecordedWorkFact fact)
        => Project(fact, DateTimeOffset.MinValue);

    public static RecordedWorkRatedValue Project(RecordedWorkFact fact, DateTimeOffset observedAt)
    {
        ArgumentNullException.ThrowIfNull(fact);
        // Each numbered arm applies only when its own value is non-null. For example, RatePayBy 1
        // with OuterCount null falls to the default arm and rates RecordedQuantity under
        // UnitMeasure, or under "recorded unit" when that is blank.
        var (quantityBasis, quantity) = fact.RatePayBy switch
        {
            0 when fact.Kilograms is not null => ("kg", fact.Kilograms),
            1 when fact.OuterCount is not null
                => (ContainerName(fact.OuterContainerName, "outer"), fact.OuterCount),
            2 when fact.InnerCount is not null
                => (ContainerName(fact.InnerContainerName, "inner"), fact.InnerCount),
            _ => (string.IsNullOrWhiteSpace(fact.UnitMeasure) ? "recorded unit" : fact.UnitMeasure, fact.RecordedQuantity)
        };
        // The amount exists only when both inputs do: 12.5 kg at a rate of 4 gives 50, and a
        // missing quantity or rate gives null.
        var calculated = quantity is null || fact.EffectiveWorkerRate is null
            ? (decimal?)null
            : quantity.Value * fact.EffectiveWorkerRate.Value;
        // Rate presence is tested before provenance, so an approved provenance with no rate still
        // reads "Not set".
        var status = fact.EffectiveWorkerRate is null
            ? "Not set"
            : IsApprovedSource(fact.RateProvenance)
                ? "Approved"
                : "Not approved";
        // With an amount, facts from the Hour source table are treated as hourly and every other
        // source as unit-rate.
        var basis = calculated is null ? RecordedWorkAmountBasis.Unavailable
            : fact.Identity.Source == Yummy.Performance.WorkSourceTable.Hour
                ? RecordedWorkAmountBasis.DirectHourlyRateEstimate
                : RecordedWorkAmountBasis.DirectUnitRateEstimate;
        // The hourly basis carries PayIneligible only, the unit-rate basis also carries
        // ApprovalStateUnknown, and Unavailable carries none.
        var outstanding = basis switch
        {
            RecordedWorkAmountBasis.DirectHourlyRateEstimate => new[] { RecordedWorkOutstandingRule.PayIneligible },
            RecordedWorkAmountBasis.DirectUnitRateEstimate => new[] { RecordedWorkOutstandingRule.ApprovalStateUnknown, RecordedWorkOutstandingRule.PayIneligible },
            _ => Array.Empty<RecordedWorkOutstandingRule>()
        };
        // The null-forgiving operators below hold because a non-null calculated value implies that
        // both quantity and EffectiveWorkerRate were non-null.
        var amountComponents = calculated is null
            ? Array.Empty<RecordedWorkAmountComponent>()
            : new[] { new RecordedWorkAmountComponent(
                "RecordedWork",
                basis == RecordedWorkAmountBasis.DirectHourlyRateEstimate ? "Hourly" : "UnitRate",
                "Best available recorded-work rate estimate",
                fact.UnitName,
                quantityBasis,
                quantity!.Value,
                fact.EffectiveWorkerRate!.Value,
                fact.PayableHours,
                calculated.Value,
                calculated.Value,
                0m,
                "rated quantity x effective worker rate") };
        // WorkDate.Date drops the time of day, so facts from different times on one day share the
        // date part of the identity.
        var assessment = new RecordedWorkAmountAssessment(
            new RecordedWorkAmountIdentity(
                fact.Identity.OrgCode,
                fact.Identity.ContractorId,
                fact.Identity.EmployeeId,
                fact.Identity.SessionId,
                fact.WorkDate.Date,
                fact.Identity.SourceUnitKey),
            basis,
            "RecordedUnit",
            calculated,
            "recorded-work-direct-v1",
            observedAt,
            null,
            outstanding,
            amountComponents);
        // Validation runs before the record is built, so whatever it rejects surfaces from Project
        // itself.
        assessment.Validate();
        // RateApproved repeats the status test and is true exactly when status is "Approved".
        return new(
            quantityBasis,
            quantity,
            fact.EffectiveWorkerRate,
            calculated,
            status,
            fact.EffectiveWorkerRate is not null && IsApprovedSource(fact.RateProvenance))
        { AmountAssessment = assessment };
    }

    /// <summary>
    /// Five provenance values count as approved; any other value, or null, does not.
    /// </summary>
    private static bool IsApprovedSource(WorkReportValueProvenance? provenance) => provenance switch
    {
        WorkReportValueProvenance.ApprovedRate or WorkReportValueProvenance.UtilityAgreementFloor
        or WorkReportValueProvenance.TodgoAgreedRate or WorkReportValueProvenance.ApprovedReconciliationOrigin
        or WorkReportValueProvenance.HostComputedAmount => true,
        _ => false
    };
    /// <summary>
    /// Returns the trimmed name, or the fallback when the name is null, empty or whitespace.
    /// </summary>
    private static string ContainerName(string? name, string fallback) => string.IsNullOrWhiteSpace(name) ? fallback : name.Trim();
}
