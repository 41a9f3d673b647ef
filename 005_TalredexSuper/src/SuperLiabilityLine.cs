namespace Talredex.Super;

/// <summary>Źródłowa pozycja zobowiązania.</summary>
public record SuperLiabilityLine(
    int EmployeeId,
    string PayrollId,
    DateOnly SourcePayPeriodStart,
    DateOnly SourcePayPeriodEnd,
    decimal SuperGuaranteeAmount,
    decimal SalarySacrificeAmount,
    decimal EmployerAdditionalAmount,
    decimal OtherContributionAmount,
    decimal TotalLiabilityAmount,
    decimal PreviouslySubmittedAmount,
    decimal NetContributionAmount,
    IReadOnlyList<int> SourcePayslipIds);
