/*
 * Expense cost and cultivar income reads: costs over a date range and income for a season.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Financial;

/// <summary>
/// An expense name paired with its decimal cost.
/// </summary>
public interface IExpenseCost
{
	string Expense { get; }
	decimal Cost { get; }
}

public interface IExpenseCostQuery
{
	/// <summary>
	/// Returns the concrete ExpenseCost type, not the IExpenseCost interface.
	/// </summary>
	Task<IEnumerable<ExpenseCost>> GetCostAsync(DateTime startDate, DateTime endDate);
}

public interface IFinancialQuery
{
	Task<IEnumerable<CultivarIncome>> GetCultivarIncomeAsync(YummySeason season);
}
