namespace Yummy.Work.Reporting;

/// <summary>
/// Aggregate proof for one source's complete recorded session extent.
/// </summary>
public sealed record RecordedWorkSessionMeasureSummary(
    int ParticipantCount,
    int UnitBucketCount,
    decimal OperationalHours,
    int MissingOperationalHoursCount,
    decimal LunchHours,
    int MissingLunchHoursCount,
    decimal RecordedQuantity,
    int MissingRecordedQuantityCount,
    decimal Kilograms,
    int MissingKilogramsCount,
    decimal OuterCount,
    int MissingOuterCountCount,
    decimal InnerCount,
    int MissingInnerCountCount);

/// <summary>
/// Difference between a query-scope sum and a source-scope aggregate of the same measure.
/// </summary>
public sealed record RecordedWorkConservationDifference(
    RecordedWorkConservationMeasure Measure,
    string SessionQueryValue,
    string FactSetValue);

/// <summary>
/// Resource, coverage, and complete semantic measures for one source's session.
/// </summary>
public sealed record RecordedWorkCertificationSourceMetrics(
    string SourceName,
    string EvidenceFingerprint,
    TimeSpan Elapsed,
    RecordedWorkSessionMeasureSummary Measures);

/// <summary>
/// Complete logical agreement and compatibility result for one recorded session.
/// </summary>
public sealed record RecordedWorkSessionCertification(
    string ContractVersion,
    RecordedWorkSessionReference Session,
    RecordedWorkCertificationSourceMetrics SessionQuery,
    RecordedWorkCertificationSourceMetrics FactSet,
    RecordedWorkSessionComparison DetailComparison,
    IReadOnlyList<RecordedWorkCertificationDifference> ClassifiedDifferences,
    IReadOnlyList<RecordedWorkConservationDifference> ConservationDifferences)
{
    /// <summary>
    /// Strict equivalence needs both the detail comparison and the conservation check to pass.
    /// Classified differences are not consulted, so any tolerated difference that made
    /// DetailComparison fail still blocks this.
    /// </summary>
    public bool IsStrictlyEquivalent =>
        DetailComparison.IsEquivalent && ConservationDifferences.Count == 0;

    /// <summary>
    /// Compatibility ignores DetailComparison and accepts classified differences of any disposition
    /// except Contradiction. With no classified differences, All returns true, so only conservation
    /// decides. Any conservation difference fails both properties, so a strictly equivalent session
    /// is also compatible only when no difference is a Contradiction.
    /// </summary>
    public bool IsCompatible =>
        ConservationDifferences.Count == 0 &&
        ClassifiedDifferences.All(row => row.Disposition is not
            RecordedWorkCertificationDifferenceDisposition.Contradiction);
}
