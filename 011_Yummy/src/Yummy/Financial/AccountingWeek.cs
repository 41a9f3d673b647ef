/*
 * Holds one accounting week's figures: the week, its expense lines, harvest and packing weights,
 * counts and revenue. The constructor stores every argument as given, with no checks, so null
 * expenses or negative amounts pass through. The expenses array is kept by reference, so later
 * changes the caller makes to it show here.
 */
using Yummy.Types;

namespace Yummy.Financial
{
	public class AccountingWeek
	{
		public YummyWeek Week { get; private set; }
		public ExpenseCost[] Expenses { get; private set; }

		public double PickedPackableKgs { get; private set; }
		public double PickedRubbishKgs { get; private set; }

		public double TotalPlants { get; private set; }
		public double PackingWasteKgs { get; private set; }
		public int StandardTrays { get; private set; }
		public decimal Revenue { get; private set; }

		public AccountingWeek(
			YummyWeek week, 
			ExpenseCost[] expenses, 
			double pickedPackableKgs,
			double pickedRubbishKgs,
			double totalPlants,
			double packingWasteKgs,
			int standardTrays,
			decimal revenue
			)
		{
			this.Week = week;
			this.Expenses = expenses;

			this.PickedPackableKgs = pickedPackableKgs;
			this.PickedRubbishKgs = pickedRubbishKgs;

			this.TotalPlants = totalPlants;
			this.PackingWasteKgs = packingWasteKgs;
			this.StandardTrays = standardTrays;
			this.Revenue = revenue;
		}
	}
}
