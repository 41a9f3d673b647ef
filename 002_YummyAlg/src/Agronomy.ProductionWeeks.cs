using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Alg;

/// <summary>
/// The field production weeks and their matrices that the production weeks assembler takes.
/// </summary>
public static partial class Agronomy
{
	/// <summary>
	/// Fields with no plant count take the rounded average count of the fields that have one, so
	/// their grams per plant can be worked out. With no counts at all the fields are left as they are.
	/// </summary>
	public static Field[] FillMissingPlantsWithAverage(Field[] fields)
	{
		var counted = fields.Where(f => f.NumPlants.HasValue).Select(f => f.NumPlants!.Value).ToArray();
		if (counted.Length == 0)
			return fields;
		var average = (int)Math.Round(counted.Average());
		return ArrayModule.Map(
			FuncConvert.FromFunc((Field f) => f.NumPlants.HasValue ? f
				: new Field(f.FieldYear, f.FieldNumber, f.CultivarId, f.PlantedAt, average, f.GrowerId, f.Location, f.Name)),
			fields);
	}

	/// <summary>
	/// The production days of each field added up by the week their season day falls in.
	/// </summary>
	public static IEnumerable<FieldProductionWeek> FieldProductionDaysToWeeks(IEnumerable<FieldProductionDay> days, YummySeason season) =>
		days.GroupBy(d => (Week: YummyWeek.FromDate(season.GetDateFromDayNumber(d.Day)), d.FieldNumber))
			.OrderBy(g => g.Key.Week.Date).ThenBy(g => g.Key.FieldNumber)
			.Select(g => new FieldProductionWeek(g.Key.Week, g.Key.FieldNumber, g.Sum(a => a.Weight), g.Sum(a => a.RubbishWeight)));

	/// <summary>
	/// One matrix a week over the fields given, in their order: packable and rubbish kgs of each
	/// field that week, zero for a field not picked. Weeks of fields not given are left out.
	/// </summary>
	public static IEnumerable<FieldProductionWeekMatrix> FieldProductionWeeksToMatrix(IEnumerable<FieldProductionWeek> weeks, Field[] fields) =>
		weeks.GroupBy(w => w.Week)
			.OrderBy(g => g.Key.Date)
			.Select(g => new FieldProductionWeekMatrix(g.Key, fields,
				[.. fields.Select(f => g.Where(a => a.FieldNumber == f.FieldNumber).Sum(a => a.PackableWeight))],
				[.. fields.Select(f => g.Where(a => a.FieldNumber == f.FieldNumber).Sum(a => a.RubbishWeight))]));
}
