namespace Yummy.Payroll;

/// <summary>
/// The sum of all accrued leave (positive), all leave taken (negative), and the final leave balance of a payee for a financial year, for specific leave type. Used to display running totals at the time of employment leave history.
/// </summary>
public record PayeeEntitlementDisplay(int EmployeeId, int ContractorId, int EntitlementTypeId, string Description,
	decimal Balance, decimal Accrued, decimal Taken)
{
	/// <summary>
	/// One row per total; accruals that match no total's payee and entitlement type are dropped.
	/// </summary>
	public static IEnumerable<PayeeEntitlementDisplay> From(IEnumerable<PayeeAccrual> accruals,
		IEnumerable<PayeeAccrual> totals)
	{
		List<PayeeEntitlementDisplay> display = [];

		foreach (PayeeAccrual total in totals)
		{
			// Null when no entitlement type has this id.
			string? description = EntitlementType
				.GetEntitlements()
				.FirstOrDefault(a => a.Id == total.EntitlementTypeId)?.Description;

			// Zero quantities count in neither sum: quantities 8, -3 and 0 give Accrued 8 and
			// Taken -3.
			decimal accrued = accruals
				.Where(a => a.EntitlementTypeId == total.EntitlementTypeId
				            && a.EmployeeId == total.EmployeeId
				            && a.ContractorId == total.ContractorId
				            && a.Quantity > 0)
				.Sum(a => a.Quantity);

			decimal taken = accruals
				.Where(a => a.EntitlementTypeId == total.EntitlementTypeId
				            && a.EmployeeId == total.EmployeeId
				            && a.ContractorId == total.ContractorId
				            && a.Quantity < 0)
				.Sum(a => a.Quantity);

			// Balance is the total's own quantity, not Accrued plus Taken.
			PayeeEntitlementDisplay row = new(total.EmployeeId,
				total.ContractorId,
				total.EntitlementTypeId,
				description!,
				total.Quantity,
				accrued,
				taken);

			display.Add(row);
		}

		return display
			.OrderBy(a => a.Description);
	}
}
