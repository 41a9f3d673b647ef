using System.Linq;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Payroll.Sessions;
using Yummy.Work;

namespace Yummy.Payroll;

/// <summary>
/// A payslip laid out for display and reports: its lines carry their item type, activity,
/// division and location, and the employer and recruiter are named. Totals come through IPayCosts.
/// </summary>
public class PayslipDisplayViewModel : IPayrollCostSource
{
	public int PayslipId { get; init; }
	public DateTime CreatedAt { get; init; }
	public int EmployeeId { get; init; }
	public string? EmployeeName { get; init; }
	public int ContractorId { get; init; }
	public string? ContractorName { get; init; }
	public string? ContractorABN { get; init; }
	public int? RecruiterId { get; init; }
	public string? RecruiterName { get; init; }
	public bool Finalised { get; init; }
	public DateTime PayPeriodStart { get; init; }
	public DateTime PayPeriodEnd { get; init; }
	public DateTime PaymentDate { get; init; }
	public string? Notes { get; init; }
	public string? SuperFund { get; init; }
	public string? SuperMemberNumber { get; init; }
	public string? TaxType { get; init; }
	public string? EmploymentBasisCode { get; init; }
	public string? EmploymentBasisDescription { get; init; }
	public string? ClassificationLevel { get; init; }
	public List<PayslipItemDisplayViewModel> PayslipItems { get; init; } = [];
	public IEnumerable<PayeeItemTotal> ItemsYtd { get; init; } = [];
	public IEnumerable<PayeeEntitlementDisplay> Entitlements { get; init; } = [];
	public IEnumerable<SessionPieceworkRecord> PieceworkRecords { get; init; } = [];
	public IEnumerable<EmployeeAccountBalance> AccountBalances { get; init; } = [];

	/// <summary>
	/// Working holiday makers are taxed under the "whm" tax types.
	/// </summary>
	public bool IsWorkingHolidayMaker => PayeeIncomeStreamYtd.GetStpTaxTypeGroup(TaxType) == "whm";

	public string EmployerName => EmployeeSummary.GetEmployerName(ContractorName, RecruiterName);

	public decimal GrossPayAmount => ((IPayCosts)this).GrossPay;
	public decimal TaxAmount => ((IPayCosts)this).Tax;
	public decimal SuperPayableAmount => ((IPayCosts)this).SuperPayable;
	public decimal NetPayAmount => ((IPayCosts)this).NetPay;
	public decimal? HoursWorked => PayslipItems.Sum(a => a.HoursWorked);

	public IPayCosts GetYtd() => new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);

	/// <summary>
	/// Only lines with an item type count as costs.
	/// </summary>
	public IEnumerable<ICost> GetCosts() => PayslipItems.Where(a => a.ItemType != null);

	public IEnumerable<IPayCost> GetPayCosts() => PayslipItems.Where(a => a.ItemType != null);

	/// <summary>
	/// Looks up the names of what a payslip refers to by id. A line whose item type is not in the
	/// list keeps a null ItemType; an unknown activity, division or location is left null.
	/// </summary>
	public static PayslipDisplayViewModel FromPayslip(PayslipYtd p, IEnumerable<Contractor> contractors,
		IEnumerable<PayslipItemType> itemTypes, IEnumerable<TimesheetActivity> activities,
		IEnumerable<Location> locations, IEnumerable<Division> divisions)
	{
		var contractor = contractors.FirstOrDefault(a => a.Id == p.ContractorId);
		var recruiter = p.RecruiterId == null ? null : contractors.FirstOrDefault(a => a.Id == p.RecruiterId);
		return new PayslipDisplayViewModel
		{
			PayslipId = p.PayslipId,
			CreatedAt = p.CreatedAt,
			EmployeeId = p.EmployeeId,
			EmployeeName = p.EmployeeName,
			ContractorId = p.ContractorId,
			ContractorName = contractor?.ContractorName,
			ContractorABN = contractor?.ABN?.ToString(),
			RecruiterId = p.RecruiterId,
			RecruiterName = recruiter?.ContractorName,
			Finalised = p.Finalised,
			PayPeriodStart = p.PayPeriodStart,
			PayPeriodEnd = p.PayPeriodEnd,
			PaymentDate = p.PaymentDate,
			Notes = p.Notes,
			SuperFund = p.SuperFund,
			SuperMemberNumber = p.SuperMemberNumber,
			TaxType = p.TaxType,
			EmploymentBasisCode = p.EmploymentBasisCode,
			ClassificationLevel = p.ClassificationLevel.ToString(),
			PayslipItems = p.PayslipItems.Select(i => PayslipItemDisplayViewModel.From(i, itemTypes, activities, locations, divisions)).ToList(),
			ItemsYtd = p.ItemsYtd ?? [],
			Entitlements = PayeeEntitlementDisplay.From(p.PeriodAccruals ?? [], p.EntitlementTotals ?? []).ToArray(),
			PieceworkRecords = p.PieceworkRecords ?? [],
			AccountBalances = p.AccountBalances ?? [],
		};
	}
}

/// <summary>
/// A payslip line with what its ids refer to.
/// </summary>
public class PayslipItemDisplayViewModel : IPayCost
{
	public int PayslipItemId { get; init; }
	public int PayslipId { get; init; }
	public PayslipItemType? ItemType { get; init; }
	public TimesheetActivity? Activity { get; init; }
	public Division? Division { get; init; }
	public Location? Location { get; init; }
	public string? Description { get; init; }
	public decimal? Quantity { get; init; }
	public decimal? Rate { get; init; }
	public decimal Amount { get; init; }
	public decimal? HoursWorked { get; init; }
	public DateTime? WorkDate { get; init; }
	public int? SessionId { get; init; }

	int ICost.CostTypeId => ItemType?.Id ?? 0;
	decimal ICost.Cost => Amount;
	int? IPayCost.LocationId => Location?.Id;
	int? IPayCost.ActivityId => Activity?.Id;

	/// <summary>
	/// Back to the stored line, its item type, activity and location as ids; a line with no item
	/// type gets type 0.
	/// </summary>
	public PayslipItem ToPayslipItem() => new(PayslipItemId, PayslipId, ItemType?.Id ?? 0, Activity?.Id, Description,
		Quantity, Rate, Amount, Location?.Id, HoursWorked, WorkDate, SessionId);

	/// <summary>
	/// The division is the one of the line's activity.
	/// </summary>
	public static PayslipItemDisplayViewModel From(PayslipItem item, IEnumerable<PayslipItemType> itemTypes,
		IEnumerable<TimesheetActivity> activities, IEnumerable<Location> locations, IEnumerable<Division> divisions)
	{
		var activity = item.ActivityId == null ? null : activities.FirstOrDefault(a => a.Id == item.ActivityId);
		return new PayslipItemDisplayViewModel
		{
			PayslipItemId = item.PayslipItemId,
			PayslipId = item.PayslipId,
			ItemType = itemTypes.FirstOrDefault(a => a.Id == item.PayslipItemTypeId),
			Activity = activity,
			Division = activity == null ? null : divisions.FirstOrDefault(a => a.DivisionCode == activity.DivisionCode),
			Location = item.LocationId == null ? null : locations.FirstOrDefault(a => a.Id == item.LocationId),
			Description = item.Description,
			Quantity = item.Quantity,
			Rate = item.Rate,
			Amount = item.Amount,
			HoursWorked = item.HoursWorked,
			WorkDate = item.WorkDate,
			SessionId = item.SessionId,
		};
	}
}
