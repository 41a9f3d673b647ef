/*
 * Builds ordered tray-packer performance records and expands partial expense lists to a full named
 * set, looking items up through F# option-returning searches and falling back to defaults when
 * nothing matches.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Yummy.Financial;
using Yummy.List;
using Yummy.Performance;

namespace Yummy.Alg;

public static partial class Performance
{
	public static PunnetType LookupPunnet(PunnetType[] punnets, int punnetTypeId)
	{
		// F# None is null at runtime, so a missing id yields a placeholder punnet with id -1.
		return SeqModule.TryFind(FuncConvert.FromFunc((PunnetType x) => x.PunnetTypeId == punnetTypeId), punnets)?.Value ?? new PunnetType(-1, "Unknown Tray", "", 0, 0, isSeconds: false, 0, 0m, "", "", false, string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// Heaviest handlers come first: packed kilograms plus waste, with null waste counted as 0.
	/// </summary>
	public static PerfTrayPacker[]? AssembleTrayPackerPerformance(PunnetType[] punnets, IEnumerable<EmptyTrayPacker> packers, IEnumerable<TrayPackerDetail> details) => packers.Select((EmptyTrayPacker x) => new PerfTrayPacker(x.WorkDate, x.EmployeeId, x.HoursPacking, x.WarningsReceived, x.WarningsIssued, x.Experience, x.ContractorName, x.EmployeeName, FindPackerPunnet(punnets, details, x.EmployeeId), x.WasteKgs)).OrderByDescending((PerfTrayPacker x) => x.PackedKgs + (x.WasteKgs ?? 0.0)).ToArray();
}

public static class Finance
{
	public static ExpenseCost[]? ExpandToStandardSet(ExpenseCost[] shortCosts, string[] allExpenses)
	{
		// The output follows allExpenses' order and length.
		return allExpenses.Select((string expense) => new ExpenseCost(expense, GetCost(shortCosts, expense))).ToArray();
	}

	internal static decimal GetCost(ExpenseCost[] shortCosts, string expenseName)
	{
		// Names must match exactly and case-sensitively; the first match wins, and an absent name
		// costs 0.
		return ArrayModule.TryFind(FuncConvert.FromFunc((ExpenseCost x) => string.Equals(x.Expense, expenseName)), shortCosts)?.Value.Cost ?? 0.0m;
	}
}
