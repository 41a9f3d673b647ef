using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Alg;

/// <summary>
/// Punnet sales grouped into weeks and laid out by punnet type.
/// </summary>
public static partial class SalesReporting
{
	/// <summary>
	/// The sale days of each punnet type added up by week, weeks in date order. Days outside the
	/// season are left out.
	/// </summary>
	public static IEnumerable<PunnetSaleWeek> PunnetSaleDaysToWeeks(IEnumerable<PunnetSaleDay> days, YummySeason season) =>
		days.Where(d => d.SaleDate.Date >= season.StartDate.Date && d.SaleDate.Date <= season.EndDate.Date)
			.GroupBy(d => (Week: YummyWeek.FromDate(d.SaleDate), d.PunnetTypeId))
			.OrderBy(g => g.Key.Week.Date).ThenBy(g => g.Key.PunnetTypeId)
			.Select(g => new PunnetSaleWeek(g.Key.Week, g.Key.PunnetTypeId, g.Sum(a => a.TrayCount), g.Sum(a => a.Sales)));

	/// <summary>
	/// One matrix a week over the punnet types given, in their order; a type not sold that week
	/// holds zero.
	/// </summary>
	public static IEnumerable<PunnetSaleWeekMatrix> PunnetSaleWeeksToMatrix(IEnumerable<PunnetSaleWeek> weeks, PunnetType[] punnetTypes) =>
		SeqModule.Map(
			FuncConvert.FromFunc((Tuple<YummyWeek, IEnumerable<PunnetSaleWeek>> w) =>
				new PunnetSaleWeekMatrix(w.Item1, punnetTypes,
					[.. punnetTypes.Select(p => w.Item2.Where(a => a.PunnetTypeId == p.PunnetTypeId).Sum(a => a.TrayCount))],
					[.. punnetTypes.Select(p => w.Item2.Where(a => a.PunnetTypeId == p.PunnetTypeId).Sum(a => a.Sales))])),
			SeqModule.SortBy(
				FuncConvert.FromFunc((Tuple<YummyWeek, IEnumerable<PunnetSaleWeek>> a) => a.Item1.Date),
				SeqModule.GroupBy(FuncConvert.FromFunc((PunnetSaleWeek x) => x.Week), weeks)));

	/// <summary>
	/// The week's fruit sold, as standard trays: the grams of every tray (its punnets times the
	/// punnet weight) over the grams of a standard tray of standardPunnetCount punnets of
	/// standardPunnetGrams. Unrounded: 40.5 standard trays stay 40.5.
	/// </summary>
	public static decimal CalculateStandardTrays(PunnetSaleWeekMatrix week, int standardPunnetCount, int standardPunnetGrams) =>
		CalculateKgs(week) * 1000m / (standardPunnetCount * standardPunnetGrams);
	/// <summary>
	/// The punnet types given that appear in the sales, in their given order.
	/// </summary>
	public static PunnetType[] UsedPunnetTypes(IEnumerable<PunnetSaleDay> sales, PunnetType[] punnetTypes)
	{
		var used = sales.Select(a => a.PunnetTypeId).ToHashSet();
		return ArrayModule.Filter(FuncConvert.FromFunc((PunnetType p) => used.Contains(p.PunnetTypeId)), punnetTypes);
	}

	/// <summary>
	/// The kgs of fruit the week's trays hold: trays times punnets a tray times punnet grams.
	/// </summary>
	public static decimal CalculateKgs(PunnetSaleWeekMatrix week) =>
		week.PunnetTypes.Zip(week.TrayCounts, (p, trays) => (decimal)trays * p.DefaultTrayCount * p.Weight).Sum() / 1000m;
}
