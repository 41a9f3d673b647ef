using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Yummy.List;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Alg;

/// <summary>
/// The sales' packout by grade and their charges, week by week, that the production weeks
/// assembler takes.
/// </summary>
public static partial class SalesReporting
{
	/// <summary>
	/// The sold trays of the punnet types given, by the week of their sale, split by grade. A
	/// grade is read as a number: 1 or below is premium, above 1 up to maxHardGrade is B grade,
	/// and anything higher, or not a number, is seconds. A tray holds its punnet type's punnets
	/// times the punnet weight; unpriced trays weigh in but fetch nothing. Trays of other punnet
	/// types are left out. Weeks in date order.
	/// </summary>
	public static IEnumerable<PackoutWeek> BreakPackoutWeekly(IEnumerable<Sale> sales, PunnetType[] punnetTypes, double maxHardGrade) =>
		SeqModule.Map(
			FuncConvert.FromFunc((Tuple<YummyWeek, IEnumerable<(YummyWeek Week, int Grade, double Kgs, decimal Sales)>> w) =>
				new PackoutWeek(w.Item1,
					w.Item2.Where(a => a.Grade == 0).Sum(a => a.Kgs),
					w.Item2.Where(a => a.Grade == 1).Sum(a => a.Kgs),
					w.Item2.Where(a => a.Grade == 2).Sum(a => a.Kgs),
					w.Item2.Where(a => a.Grade == 0).Sum(a => a.Sales),
					w.Item2.Where(a => a.Grade == 1).Sum(a => a.Sales),
					w.Item2.Where(a => a.Grade == 2).Sum(a => a.Sales))),
			SeqModule.SortBy(
				FuncConvert.FromFunc((Tuple<YummyWeek, IEnumerable<(YummyWeek Week, int Grade, double Kgs, decimal Sales)>> a) => a.Item1.Date),
				SeqModule.GroupBy(
					FuncConvert.FromFunc(((YummyWeek Week, int Grade, double Kgs, decimal Sales) x) => x.Week),
					sales.SelectMany(s => s.Trays
						.Select(t => (Tray: t, Punnet: punnetTypes.FirstOrDefault(p => p.PunnetTypeId == t.PunnetTypeId)))
						.Where(a => a.Punnet != null)
						.Select(a => (YummyWeek.FromDate(s.SaleDate), GradeBand(a.Tray.Grade, maxHardGrade),
							a.Tray.TrayCount * a.Punnet!.DefaultTrayCount * a.Punnet.Weight / 1000.0,
							a.Tray.GetLinePrice() ?? 0m))))));

	/// <summary>
	/// 0 premium, 1 B grade, 2 seconds, as BreakPackoutWeekly bands them.
	/// </summary>
	internal static int GradeBand(string grade, double maxHardGrade) =>
		!double.TryParse(grade, NumberStyles.Float, CultureInfo.InvariantCulture, out var g) ? 2
			: g <= 1 ? 0
			: g <= maxHardGrade ? 1
			: 2;

	/// <summary>
	/// The sales' charges added up by the week of their sale date and by kind: charge type 1 is
	/// freight, 2 royalties, and every other type (GST among them) counts as other, so the three
	/// add up to what the sales' charges take off them. Weeks in date order.
	/// </summary>
	public static IEnumerable<SaleChargesWeek> CalculateWeeklyCharges(IEnumerable<Sale> sales) =>
		sales.SelectMany(s => s.Charges.Select(c => (Week: YummyWeek.FromDate(s.SaleDate), Charge: c)))
			.GroupBy(a => a.Week)
			.OrderBy(g => g.Key.Date)
			.Select(g => new SaleChargesWeek(g.Key,
				g.Where(a => a.Charge.ChargeTypeId == 1).Sum(a => a.Charge.Amount),
				g.Where(a => a.Charge.ChargeTypeId == 2).Sum(a => a.Charge.Amount),
				g.Where(a => a.Charge.ChargeTypeId is not (1 or 2)).Sum(a => a.Charge.Amount)));
}
