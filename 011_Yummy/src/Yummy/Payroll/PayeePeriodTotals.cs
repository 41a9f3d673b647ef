namespace Yummy.Payroll;

/// <summary>
/// The pay item totals of one payee with one employer over a period (a pay run or the year to
/// date), read through IPayCosts.
/// </summary>
public record PayeePeriodTotals(int EmployeeId, int ContractorId, IEnumerable<PayeeItemTotal> Items) : IPayCosts
{
	/// <summary>
	/// A missing item list counts as no items.
	/// </summary>
	public IEnumerable<ICost> GetCosts() => (Items ?? []).Cast<ICost>();
}
