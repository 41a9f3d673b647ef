
/*
 * Holds one payroll earning amount, with its hours and quantity, split by pay item type, activity,
 * division and location, and exposes it as an ICost.
 */
namespace Yummy.Payroll.Reporting;

public sealed record PayrollEarningBreakdown(
    int EmployerId,
    int PayItemTypeId,
    string PayItemTypeName,
    int? ActivityId,
    string? ActivityName,
    string? DivisionCode,
    string? DivisionName,
    int? LocationId,
    string? LocationName,
    string? Region,
    string? State,
    decimal Amount,
    decimal? Hours,
    decimal? Quantity) : ICost
{
    /// <summary>
    /// Explicit implementation: CostTypeId and Cost are reachable only through an ICost reference,
    /// not on the record itself.
    /// </summary>
    int ICost.CostTypeId => PayItemTypeId;
    decimal ICost.Cost => Amount;
}
