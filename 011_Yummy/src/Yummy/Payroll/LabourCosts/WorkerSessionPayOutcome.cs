/*
 * Models the pay lines computed for one worker session and the outcome that groups them. Each line
 * exposes its location, activity, cost type and payable amount as a pay cost. The outcome totals
 * the line amounts, filters lines by lens, and checks their consistency. Construction checks
 * nothing, so consistency holds only after Validate is called and returns without throwing.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayLine(
    WorkerSessionPayIdentity Identity,
    WorkerSessionPayLayer Layer,
    WorkerSessionPayKind Kind,
    int PayItemTypeId,
    string PayItemTypeName,
    string? Description,
    string? UnitName,
    string? UnitMeasure,
    decimal? Quantity,
    decimal? Rate,
    decimal CalculatedAmount,
    decimal PayableAmount,
    decimal RoundingAdjustment,
    decimal? Hours,
    string? Rule) : IPayCost
{
    public int? LocationId => Identity.LocationId;
    public int? ActivityId => Identity.ActivityId;
    public int CostTypeId => PayItemTypeId;
    /// <summary>
    /// Cost reports the payable amount, which includes the rounding adjustment, not the raw
    /// calculated amount.
    /// </summary>
    public decimal Cost => PayableAmount;
}

public sealed record WorkerSessionPayOutcome(
    WorkerSessionPayIdentity Identity,
    WorkerSessionPayCalculationStage Stage,
    string CalculationVersion,
    DateTimeOffset ObservedAt,
    bool? IsFloored,
    IReadOnlyList<WorkerSessionPayLine> Lines,
    WorkerSessionHoursEvidence? HoursEvidence = null,
    WorkerSessionPayablePolicyEvaluation? PayablePolicyEvaluation = null)
{
    public decimal CalculatedTotal => Lines.Sum(a => a.CalculatedAmount);
    public decimal PayableTotal => Lines.Sum(a => a.PayableAmount);
    public decimal RoundingTotal => Lines.Sum(a => a.RoundingAdjustment);

    /// <summary>
    /// Each lens returns a new array. PayrollReadyEarnings keeps every layer except PayrollOnly,
    /// not just the base and award layers.
    /// </summary>
    public IReadOnlyList<WorkerSessionPayLine> Select(WorkerSessionPayLens lens) => lens switch
    {
        WorkerSessionPayLens.BaseSessionPay => Lines.Where(a => a.Layer == WorkerSessionPayLayer.BaseSessionPay).ToArray(),
        WorkerSessionPayLens.AwardAdjustments => Lines.Where(a => a.Layer == WorkerSessionPayLayer.AwardAdjustment).ToArray(),
        WorkerSessionPayLens.PayrollReadyEarnings => Lines.Where(a => a.Layer != WorkerSessionPayLayer.PayrollOnly).ToArray(),
        WorkerSessionPayLens.PayrollOnly => Lines.Where(a => a.Layer == WorkerSessionPayLayer.PayrollOnly).ToArray(),
        WorkerSessionPayLens.AllLines => Lines.ToArray(),
        _ => throw new ArgumentOutOfRangeException(nameof(lens), lens, null)
    };

    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(CalculationVersion)) throw new InvalidOperationException("A worker-session pay calculation version is required.");
        if (Lines.Any(a => a.Identity != Identity)) throw new InvalidOperationException("Every pay line must belong to the outcome identity.");
        // Payable must equal calculated plus rounding exactly. For example, calculated 10.004 and
        // payable 10.00 need a rounding adjustment of -0.004.
        if (Lines.Any(a => a.PayableAmount - a.CalculatedAmount != a.RoundingAdjustment))
        {
            throw new InvalidOperationException("Every pay line must explain its payable-minus-calculated amount.");
        }
    }
}

/// <summary>
/// Record equality makes two keys equal when the item type, unit name and unit measure all match.
/// </summary>
public sealed record WorkerSessionPayLineComparisonKey(int PayItemTypeId, string? UnitName, string? UnitMeasure);
