namespace Yummy.Payroll.LabourCosts;

#if SECOND_COPY // second copies; LabourCostSourceStage and LabourCostFactWarningCode are built from
// LabourCostMeasureReconciliation.cs, LabourCostDateBasis from LabourCostFact.cs
/// <summary>
/// Describes the processing phase whose facts are being exposed.
/// </summary>
public enum LabourCostSourceStage
{
    /// <summary>
    /// Facts from this stage have not yet been reconciled, so their totals may still change.
    /// </summary>
    Unreconciled,
}

/// <summary>
/// Identifies which date is authoritative for a cost fact.
/// </summary>
public enum LabourCostDateBasis
{
    /// <summary>
    /// The worked or reference date supplied by the existing pay item.
    /// </summary>
    PayItemDate,
}

/// <summary>
/// A non-fatal condition observed while mapping source data to a fact.
/// </summary>
public enum LabourCostFactWarningCode
{
    MissingOrgCode,
    MissingCategory,
    MissingGlCode,
    MissingCostType,
    /// <summary>
    /// Raised when the pay item's own date is unavailable and a reference date is used instead,
    /// which matters under the PayItemDate basis.
    /// </summary>
    ReferenceDateFallbackUsed,
}
#endif

/// <summary>
/// A non-fatal condition observed while mapping source data to a fact.
/// </summary>
public sealed record LabourCostFactWarning(
    LabourCostFactWarningCode Code,
    string Message);

/// <summary>
/// Provenance and evaluation context for projected cost facts.
/// </summary>
public sealed record LabourCostFactContext(
    LabourCostSourceStage Stage,
    string SourceName,
    string CalculationVersion,
    DateTimeOffset ObservedAt,
    string SourceWatermark,
    LabourCostDateBasis DateBasis)
{
    /// <summary>
    /// Only the source name and calculation version are required; whitespace-only values are
    /// rejected as if empty. Watermark and other fields are not checked here.
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(SourceName))
        {
            throw new System.InvalidOperationException(
                "A labour-cost source name is required.");
        }

        if (string.IsNullOrWhiteSpace(CalculationVersion))
        {
            throw new System.InvalidOperationException(
                "A labour-cost calculation version is required.");
        }
    }
}
