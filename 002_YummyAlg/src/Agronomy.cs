using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Alg;

/// <summary>
/// Field production laid out as a grid of days by fields, and grouped into weeks.
/// </summary>
public static partial class Agronomy
{
	/// <summary>
	/// One row per production day, dated by its day of the season, holding every field given: a
	/// field picked that day carries its kgs and rubbish, the others zero. Production of fields not
	/// given is left out.
	/// </summary>
	public static IEnumerable<PickedFieldsDay> FieldProductionDaysToGrid(IEnumerable<FieldProductionDay> prod, Field[] fields, YummySeason season) =>
		SeqModule.Map(
			FuncConvert.FromFunc((Tuple<int, IEnumerable<FieldProductionDay>> day) =>
				new PickedFieldsDay(season.GetDateFromDayNumber(day.Item1),
					[.. fields.Select(f =>
					{
						var picked = day.Item2.Where(a => a.FieldNumber == f.FieldNumber).ToArray();
						return new PickedField(f, picked.Sum(a => a.Weight), picked.Sum(a => a.RubbishWeight));
					})])),
			SeqModule.SortBy(
				FuncConvert.FromFunc((Tuple<int, IEnumerable<FieldProductionDay>> a) => a.Item1),
				SeqModule.GroupBy(FuncConvert.FromFunc((FieldProductionDay x) => x.Day), prod)));

	/// <summary>
	/// The days of each week added up field by field, dated by the week's first day.
	/// </summary>
	public static IEnumerable<PickedFieldsDay> GroupPickedFieldsIntoWeeks(IEnumerable<PickedFieldsDay> days) =>
		days.GroupBy(d => YummyWeek.FromDate(d.WorkDate).StartDate)
			.OrderBy(g => g.Key)
			.Select(g => new PickedFieldsDay(g.Key,
				[.. g.SelectMany(d => d.PickFields)
					.GroupBy(f => f.Field)
					.Select(f => new PickedField(f.Key, f.Sum(a => a.PickedKgs), f.Sum(a => a.RubbishKgs)))]));
}
