/*
 * Holds one employee's line in a payday super run: whether it is included or blocked and why, fund
 * and tax file number details, contribution amounts, the source payslips and pay period, and the
 * matching SAFF contribution line.
 */
namespace Talredex.Super;

/// <summary>
/// As a positional record it gets value equality, but SourcePayslipIds is compared by list
/// reference rather than by contents. No totals are computed here; all amounts are stored exactly
/// as passed in.
/// </summary>
public record PaydaySuperRunLinePlan(
    int EmployeeId,
    string EmployeePayrollId,
    string EmployeeDisplayName,
    PaydaySuperLineStatus Status,
    PaydaySuperInclusionDecision InclusionDecision,
    PaydaySuperBlockSource? BlockSource,
    PaydaySuperBlockReason? BlockReason,
    string? BlockMessage,
    bool TfnProvided,
    string? TfnHash,
    string? SuperFundName,
    string? SuperFundUsi,
    string? SuperFundMemberNumber,
    decimal SuperGuaranteeAmount,
    decimal SalarySacrificeAmount,
    decimal EmployerAdditionalAmount,
    decimal OtherContributionAmount,
    decimal TotalLiabilityAmount,
    decimal PreviouslySubmittedAmount,
    decimal TotalContributionAmount,
    IReadOnlyList<int> SourcePayslipIds,
    DateOnly? SourcePayPeriodStart,
    DateOnly? SourcePayPeriodEnd,
    Talredex.Super.Saff.SaffContributionLine SaffLine);
