using System.Diagnostics.Contracts;

namespace Yummy.Payroll;

/// <summary>
/// A racord to summarise a totals a pay run payment per payee and payslip entry type.
/// </summary>
/// <param name="PayslipItemTypeId">The payslip entry type for the corresponding order number.</param>
/// <param name="Quantity">The total hours or balance at the time of pay.</param>
/// <param name="Amount">The dollar amount of the payment.</param>
/// <param name="HoursWorked">The hours worked that this payment was for.</param>
public record PayeeItemTotal(int PayslipItemTypeId,
	decimal? Quantity,
	decimal Amount,
	decimal? HoursWorked) : ICost
{
	/// <inheritdoc cref="ICost.CostTypeId" />
	int ICost.CostTypeId => PayslipItemTypeId;

	/// <inheritdoc cref="ICost.Cost" />
	decimal ICost.Cost => Amount;
}
