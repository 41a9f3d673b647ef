/*
 * Builds one picker's season totals by division: Create seeds it from a first session, and
 * AppendSession adds each later session to the division with the same code, or starts a new
 * division entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;


namespace Yummy.Picking.Crunch;
public record PickerStatsSeason(
	int Season,
	long? WorkerId,
	int EmployeeId,
	string EmployeeName,
	string OrgCode,
	string OrgName,
	int ContractorId,
	int? EmployerId,
	string EmployerName,
	DateTimeOffset GeneratedAt,
	List<PickerDivisionStats> Divisions)
{
	/// <summary>
	/// Totals are left out of JSON and summed over Divisions on every read.
	/// </summary>
	[JsonIgnore]
	public decimal HoursWorked => Divisions.Sum(a => a.HoursWorked);
	[JsonIgnore]
	public decimal Cost => Divisions.Sum(a => a.Cost);

	public void AppendSession(PickerSessionPerfStats stats)
	{
		// Division codes are compared exactly, so only the first match is updated.
		var div = Divisions.FirstOrDefault(b => b.DivisionCode == stats.DivisionCode);
		if (div == null)
		{
			Divisions.Add(PickerDivisionStats.Create(stats));
		}
		else
		{
			div.AppendSession(stats);
		}
	}

	public static PickerStatsSeason Create(Yummy.Types.YummySeason season, PickerSessionPerfStats picker, DateTimeOffset readTime)
	{
		// Season is the start date's calendar year, so a season starting in 2023 gives 2023.
		return new PickerStatsSeason(
			season.SeasonStartDate.Year,
			picker.WorkerId,
			picker.EmployeeId,
			picker.EmployeeName,
			picker.OrgCode,
			picker.OrgName,
			picker.ContractorId,
			picker.EmployerId,
			picker.EmployerName,
			readTime,
			new List<PickerDivisionStats> { PickerDivisionStats.Create(picker) });
	}
}
