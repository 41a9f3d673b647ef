/*
 * Builds a summary of one pick session by joining each worker's performance record with the
 * session's per-unit pay settings. Create fills parallel per-worker arrays, all projected from the
 * same sequence so that one index refers to one worker, and groups events into unit cost rows. The
 * properties marked JsonIgnore are recomputed from those arrays on each read and are left out of
 * serialized output.
 */
using System.Text.Json.Serialization;
using Yummy.Contractors;
using Yummy.Performance;

namespace Yummy.Picking.Crunch;

/// <summary>
/// Aggregated performance statistics for a single pick session, combining crew information
/// from a perf session, per-unit pay breakdowns from a stat session, and session metadata.
/// </summary>
public record PickSessionPerfStats(
	string OrgCode,
	int? SessionId,
	string SessionTitle,
	DateTime WorkDate,
	string DivisionCode,
	string DivisionName,
	string LocationName,
	string ActivityName,

	PickUnitCost[] Units,
	DateTimeOffset GeneratedAt,

	int[] EmployeeIds,
	string[] EmployeeNames,
	decimal[] HoursWorked,
	decimal[] KgsPicked,
	decimal[] RubbishKgs,
	decimal[] PickerScores,
	decimal?[] Pay)
{
	[JsonIgnore]
	public int WorkerCount => EmployeeIds.Length;
	[JsonIgnore]
	public decimal AvgKgsPerHour => HoursWorked.Sum() == 0 ? 0 : KgsPicked.Sum() / HoursWorked.Sum();
	[JsonIgnore]
	public decimal TotalGoodKgs => KgsPicked.Sum() - RubbishKgs.Sum();
	[JsonIgnore]
	public decimal TotalRubbish => RubbishKgs.Sum();
	[JsonIgnore]
	public decimal RubbishRatio => KgsPicked.Sum() == 0 ? 0 : RubbishKgs.Sum() / KgsPicked.Sum();
	[JsonIgnore]
	public decimal? Cost => Pay.Sum();

	public static PickSessionPerfStats Create(
		string orgCode,
		PickSession session,
		IEnumerable<PerfWorkerPay> perfPickerPays,
		IEnumerable<Contractor> contractors,
		DateTimeOffset readTime)
	{
		PickSessionStatsUnit[] sessionunits = session.UnitStats;

		// Tries an exact name and detail match first, then any unit with the same name; returns
		// null if neither exists.
		Func<string, string, PickSessionStatsUnit?> getUnit =
			(unitname, unitdetail) =>
				sessionunits.FirstOrDefault(a => a.UnitName == unitname && a.UnitDetail == unitdetail) ??
				sessionunits.FirstOrDefault(a => a.UnitName == unitname);

		var perfpickers = perfPickerPays.Select(a => a.Perf as PerfPicker);
		
		// Events are grouped by unit name and detail. PayBy picks the payable quantity (kgs, outer
		// or inner count), with kgs used when PayBy is unknown or no unit matched. Because events
		// are ordered by RecordedAt, IsRubbish comes from each group's earliest event.
		var units = perfpickers.SelectMany(p => p.Events).OrderBy(a => a.RecordedAt).ToList()
			.GroupBy(pe => new { pe.UnitName, pe.UnitDetail })
			.Select(g => new PickUnitCost(
				g.Key.UnitName,
				g.Key.UnitDetail,
				getUnit(g.Key.UnitName, g.Key.UnitDetail)?.PayableVariantName ?? "kg",
				g.Sum(a => getUnit(a.UnitName, g.Key.UnitDetail)?.PayBy switch
				{
					(int)PayByIndex.KgsPicked => a.KgsPicked,
					(int)PayByIndex.FullContainers => a.OuterCount,
					(int)PayByIndex.Items => a.InnerCount,
					_ => a.KgsPicked,
				}),
				g.Sum(a => a.KgsPicked),
				g.Sum(a => a.OuterCount),
				getUnit(g.Key.UnitName, g.Key.UnitDetail)?.OuterContainerName,
				g.Sum(a => a.InnerCount),
				getUnit(g.Key.UnitName, g.Key.UnitDetail)?.InnerContainerName,
				g.First().IsRubbish))
			.ToArray();

		var hourworkes = perfpickers.Sum(p => (decimal)p.GetHoursWorkedDesperate());
		var kgspicked = perfpickers.Sum(p => p.Kgs);
		// Crew average speed, or 0 when total hours are zero.
		var avgKgsPerHour = hourworkes > 0 ? kgspicked / hourworkes : 0;

		var crews = perfpickers.Select(p => p.EmployeeId).ToArray();
		var names = perfpickers.Select(p => p.EmployeeName).ToArray();
		var hours = perfpickers.Select(p => (decimal)p.GetHoursWorkedDesperate()).ToArray();
		var kgsList = perfpickers.Select(p => p.Kgs).ToArray();
		var rubbish = perfpickers.Select(p => p.RubbishKgs ?? 0).ToArray();
		// Score compares a worker's speed to the crew average: 30 kg/h against an average of 20
		// gives 1.5.
		var scores = perfpickers.Select(p => avgKgsPerHour == 0 ? 0 : p.KgsPerHour / avgKgsPerHour).ToArray();
		// A zero pay becomes null.
		var pays = perfPickerPays.Select(p => p.Pay != 0 ? p.Pay : (decimal?)null).ToArray();

		return new PickSessionPerfStats(
			orgCode,
			session.SessionId,
			session.SessionTitle,
			session.WorkDate,
			session.DivisionCode,
			session.DivisionName,
			session.LocationName,
			session.ActivityName,
			units,
			readTime,

			crews,
			names,
			hours,
			kgsList,
			rubbish,
			scores,
			pays);
	}
}
