/*
 * Describes one employee's line in a payday super run for review, with readiness, line status,
 * inclusion decision, fund details and amounts.
 */
namespace Talredex.Super;

/// <summary>
/// Block source, reason and message and the three fund fields are nullable, so a line may carry
/// none of them.
/// </summary>
public record PaydaySuperRunLineReview(
    int EmployeeId,
    string EmployeePayrollId,
    string EmployeeDisplayName,
    EmployeeSuperReadinessStatus ReadinessStatus,
    PaydaySuperLineStatus Status,
    PaydaySuperInclusionDecision InclusionDecision,
    PaydaySuperBlockSource? BlockSource,
    PaydaySuperBlockReason? BlockReason,
    string? BlockMessage,
    string? SuperFundName,
    string? SuperFundUsi,
    string? SuperFundMemberNumber,
    decimal TotalLiabilityAmount,
    decimal PreviouslySubmittedAmount,
    decimal TotalContributionAmount);
