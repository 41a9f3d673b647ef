using Yummy.Financial;

namespace Yummy.Payroll;

/// <summary>
/// Flat representation of payslip line items for Excel export.
/// Contains all denormalized data needed for analytics and reporting.
/// Shared between Timesheets and Consolidated payruns.
/// Includes both billing and cost data (union of BillItemFlat base properties).
/// </summary>
/// <param name="PayslipItemId">Unique identifier for the payslip line item (primary key).</param>
/// <param name="PayslipId">Foreign key to parent payslip.</param>
/// <param name="EmployeeId">Employee identifier from Identity system.</param>
/// <param name="EmployeeName">Employee display name.</param>
/// <param name="ContractorId">Employer ID.</param>
/// <param name="EmployerName">Employer display name.</param>
/// <param name="CostTypeId">Cost type ID (1=Ordinary, 2=Leave, 3=Super, 11=Reimbursements).</param>
/// <param name="CostTypeName">Cost type name.</param>
/// <param name="ActivityId">Activity ID (NULL for Superannuation and Reimbursement items).</param>
/// <param name="DivisionCode">Division code (denormalized for BI enrichment: AOH for support costs).</param>
/// <param name="DivisionName">Division name (denormalized for Excel display: "Finance &amp; Administration", etc.).</param>
/// <param name="DivisionCostCentreCode">Division cost centre code (denormalized for Excel display: "11012", etc.).</param>
/// <param name="ActivityName">Activity description (NULL for Superannuation and Reimbursement items).</param>
/// <param name="LocationId">Location ID (NULL for Superannuation and Reimbursement items).</param>
/// <param name="State">Location state code ("NSW", "VIC", etc., NULL for Superannuation and Reimbursement items).</param>
/// <param name="Region">Region ("East", "West", NULL for HO).</param>
/// <param name="LocationName">Location facility name (NULL for Superannuation and Reimbursement items).</param>
/// <param name="LocationCostCentreCode">CEC code for location (denormalized for BI enrichment, NULL for Superannuation and Reimbursement items).</param>
/// <param name="OrgCode">OSCAR code for location (denormalized for BI enrichment, NULL for Superannuation and Reimbursement items).</param>
/// <param name="Category">Activity category ("Admin", "Care", "Food", etc.).</param>
/// <param name="GlCode">GL code from activity (NULL for Superannuation and Reimbursement).</param>
/// <param name="Quantity">Quantity (Recipients × Distance for km, 1 for HOUR, NULL for Superannuation/Leave/Overtime/Reimbursement).</param>
/// <param name="Rate">Rate per unit (NULL for Superannuation/Leave/Overtime/Reimbursement).</param>
/// <param name="Cost">Total cost in dollars (always positive for all cost types including Reimbursements).</param>
/// <param name="UnitName">Unit name for display ("km", "hours", "% of ordinary earnings", "expense" - DENORMALIZED for Excel).</param>
/// <param name="UnitMeasure">Unit measure ("Hour", "Km", NULL for Superannuation/Leave/Overtime/Reimbursement - matches OBS).</param>
/// <param name="HoursWorked">Hours worked calculated from session times (NULL for Superannuation and Reimbursement items).</param>
/// <param name="WorkDate">Date of work (Created from payslip item, NULL for Superannuation and Reimbursement items).</param>
/// <param name="SessionId">Current timesheet session ID (NULL for Superannuation and Reimbursement items).</param>
/// <param name="EmployeeBasis">Employment basis code ("PM", "CASUAL", "TCE15", "TCE19", "P15", "P20") - DENORMALIZED from payslip.</param>
/// <param name="EmployeeLevel">Employee level ("1", "2", "3", "4", "5") - DENORMALIZED from payslip.</param>
/// <param name="SourceContractorId">Original contractor ID for reimbursement items.</param>
/// <param name="SourceDescription">Additional item-level context for reimbursements.</param>
public record PayItemFlat
(
	/// <summary>
	/// Unique identifier for the payslip line item (primary key).
	/// </summary>
	int PayslipItemId,

	/// <summary>
	/// Foreign key to parent payslip (indexed).
	/// </summary>
	int PayslipId,

	/// <summary>
	/// Employee identifier from Identity system.
	/// </summary>
	int EmployeeId,

	/// <summary>
	/// Employee display name.
	/// </summary>
	string EmployeeName,

	/// <summary>
	/// Employer ID.
	/// </summary>
	int ContractorId,

	/// <summary>
	/// Employer display name.
	/// </summary>
	string EmployerName,

	/// <summary>
	/// Cost type ID (1=Ordinary, 2=Leave, 3=Super, 11=Reimbursements).
	/// </summary>
	int CostTypeId,

	/// <summary>
	/// Cost type name.
	/// </summary>
	string CostTypeName,

	/// <summary>
	/// Activity ID (NULL for Superannuation and Reimbursement items).
	/// </summary>
	int? ActivityId,

	/// <summary>
	/// Division code (denormalized for BI enrichment: AOH for support costs).
	/// </summary>
	string DivisionCode,

	/// <summary>
	/// Division name (denormalized for Excel display: "Finance &amp; Administration", etc.).
	/// </summary>
	string DivisionName,

	/// <summary>
	/// Division cost centre code (denormalized for Excel display: "11012", etc.).
	/// </summary>
	string DivisionCostCentreCode,

	/// <summary>
	/// Activity description (NULL for Superannuation and Reimbursement items).
	/// </summary>
	string ActivityName,

	/// <summary>
	/// Location ID (NULL for Superannuation and Reimbursement items).
	/// </summary>
	int? LocationId,

	/// <summary>
	/// Location state code ("NSW", "VIC", etc., NULL for Superannuation and Reimbursement items).
	/// </summary>
	string State,

	/// <summary>
	/// Region ("East", "West", NULL for HO).
	/// </summary>
	string Region,

	/// <summary>
	/// Location facility name (NULL for Superannuation and Reimbursement items).
	/// </summary>
	string LocationName,

	/// <summary>
	/// CEC code for location (denormalized for BI enrichment, NULL for Superannuation and Reimbursement items).
	/// </summary>
	string LocationCostCentreCode,

	/// <summary>
	/// OSCAR code for location (denormalized for BI enrichment, NULL for Superannuation and Reimbursement items).
	/// </summary>
	string OrgCode,

	/// <summary>
	/// Activity category ("Admin", "Care", "Food", etc.).
	/// </summary>
	string Category,

	/// <summary>
	/// GL code from activity (NULL for Superannuation and Reimbursement).
	/// </summary>
	string GlCode,

	/// <summary>
	/// Quantity (Recipients × Distance for km, 1 for HOUR, NULL for Superannuation/Leave/Overtime/Reimbursement).
	/// </summary>
	decimal? Quantity,

	/// <summary>
	/// Rate per unit (NULL for Superannuation/Leave/Overtime/Reimbursement).
	/// </summary>
	decimal? Rate,

	/// <summary>
	/// Total cost in dollars (always positive for all cost types including Reimbursements).
	/// </summary>
	decimal Cost,

	/// <summary>
	/// Unit name for display ("km", "hours", "% of ordinary earnings", "expense" - DENORMALIZED for Excel).
	/// </summary>
	string UnitName,

	/// <summary>
	/// Unit type ("Hour", "Km", NULL for Superannuation/Leave/Overtime/Reimbursement - matches OBS).
	/// </summary>
	string UnitMeasure,

	/// <summary>
	/// Hours worked calculated from session times (NULL for Superannuation and Reimbursement items).
	/// </summary>
	decimal? HoursWorked,

	/// <summary>
	/// Date of work (Created from payslip item, NULL for Superannuation and Reimbursement items).
	/// </summary>
	DateTime? WorkDate,

	/// <summary>
	/// Current timesheet session ID (NULL for Superannuation and Reimbursement items).
	/// </summary>
	int? SessionId,

	/// <summary>
	/// Employment basis code ("PM", "CASUAL", "TCE15", "TCE19", "P15", "P20") - DENORMALIZED from payslip.
	/// </summary>
	string EmployeeBasis,

	/// <summary>
	/// Employee level ("1", "2", "3", "4", "5") - DENORMALIZED from payslip.
	/// </summary>
	string EmployeeLevel,

	/// <summary>
	/// Original contractor ID for reimbursement items.
	/// </summary>
	int? SourceContractorId = null,

	/// <summary>
	/// Additional item-level context for reimbursements.
	/// </summary>
	string SourceDescription = null
	)
	: IPayCost
{
	/// <summary>
	/// Gets unit description for display.
	/// </summary>
	public string GetUnitDescription()
	{
		// The match is case-sensitive: "km" with "Km" is not treated as equal and gives "km (Km)".
		// A null UnitName with a blank measure returns null.
		if (string.IsNullOrWhiteSpace(UnitMeasure) || UnitMeasure == UnitName)
			return UnitName;

		// Example: UnitName "hours" and UnitMeasure "Hour" give "hours (Hour)".
		return $"{UnitName} ({UnitMeasure})";
	}

	/// <summary>
	/// Creates a flat cost record from a payslip item with its parent payslip context.
	/// </summary>
	public static PayItemFlat FromPayslipItem(PayslipItemDisplayViewModel item, PayslipDisplayViewModel payslip)
	{
		// Activity, division and location may each be null; the fields taken from them then become
		// null.
		var activity = item.Activity;
		// ItemType is dereferenced without a null check, so every item must have one or the
		// constructor call throws NullReferenceException.
		var itemType = item.ItemType;
		var division = item.Division;
		var location = item.Location;

		// DivisionCode comes from the activity, not the division, so it is null whenever the
		// activity is missing, even if a division is present. Category falls back to the division
		// name in that case. UnitName and UnitMeasure are always null here, so GetUnitDescription
		// returns null for these rows. SourceContractorId is set to the payslip's ContractorId for
		// every item type, not only reimbursements. Cost is Amount copied as is.
		return new PayItemFlat
		(
			PayslipItemId: item.PayslipItemId,
			PayslipId: item.PayslipId,
			EmployeeId: payslip.EmployeeId,
			EmployeeName: payslip.EmployeeName,
			ContractorId: payslip.ContractorId,
			EmployerName: payslip.EmployerName,
			CostTypeId: itemType.Id,
			CostTypeName: itemType.Description,
			ActivityId: activity?.Id,
			DivisionCode: activity?.DivisionCode,
			DivisionName: division?.Name,
			DivisionCostCentreCode: division?.CostCentreCode,
			ActivityName: activity?.Description,
			LocationId: location?.Id,
			State: location?.State,
			Region: location?.Region,
			LocationName: location?.LocationName,
			LocationCostCentreCode: location?.CostCentreCode,
			OrgCode: location?.OrgCode,
			Category: activity?.Category ?? division?.Name,
			GlCode: activity?.GLCode,
			Quantity: item.Quantity,
			Rate: item.Rate,
			Cost: item.Amount,
			UnitName: null,
			UnitMeasure: null,
			HoursWorked: item.HoursWorked,
			WorkDate: item.WorkDate,
			SessionId: item.SessionId,
			EmployeeBasis: payslip.EmploymentBasisCode,
			EmployeeLevel: payslip.ClassificationLevel,
			SourceContractorId: payslip.ContractorId, // For reimbursements - capture actual payslip contractor
			SourceDescription: item.Description // For reimbursements - capture item description
		);
	}

	/// <summary>
	/// Converts collection of payslips to flat cost records for Excel export.
	/// </summary>
	public static IEnumerable<PayItemFlat> FromPayslips(IEnumerable<PayslipDisplayViewModel> payslips)
	{
		// Evaluation is deferred, and rows come out in payslip order, then item order. A payslip
		// with no items adds no rows. A null PayslipItems throws only when enumeration reaches
		// that payslip.
		return payslips.SelectMany(p => p.PayslipItems.Select(i => FromPayslipItem(i, p)));
	}

	/// <summary>
	/// Converts PayItemFlat collection to BasicCost records.
	/// Aggregates by Activity+CostType+Location+Division to create simple cost entries.
	/// </summary>
	/// <param name="pitems">Payroll items to convert</param>
	/// <returns>Cost records grouped by activity/cost type/location/division</returns>
	public static IEnumerable<BasicCost> ToBasicCosts(IEnumerable<PayItemFlat> pitems)
	{
		// Rows merge only when name, activity, cost type, location and division code all match, so
		// one activity ID with two different names yields two entries. Employee, employer and date
		// are not in the key, so costs from different payslips combine. Example: two rows with
		// activity 5, cost type 1, location 7 and division "X", costing 10.50 and 4.25, give one
		// BasicCost of 14.75. A null LocationId is passed on as 0, so it reaches BasicCost the
		// same way as a real location 0. The decimal sum throws OverflowException rather than
		// wrapping.
		var result = pitems
			.GroupBy(pi => new { pi.ActivityName, pi.ActivityId, pi.CostTypeId, pi.LocationId, pi.DivisionCode })
			.Select(g => new
			{
				g.Key.ActivityName,
				g.Key.ActivityId,
				g.Key.CostTypeId,
				g.Key.LocationId,
				g.Key.DivisionCode,
				Cost = g.Sum(a => a.Cost)
			})
			.Select(pi => new BasicCost(pi.ActivityName, pi.CostTypeId, pi.LocationId.GetValueOrDefault(), pi.DivisionCode, pi.Cost));

		// The query is deferred, so the source is read and regrouped each time the result is
		// enumerated.
		return result;
	}

}
