using System.Collections.Generic;
using System.Linq;

using Yummy.Payroll;

namespace Yummy.Financial
{
	/// <summary>
	/// A person independent Cost instance.
	/// </summary>
	public class BasicCost : ICost
	{
		/// <summary>
		/// Label, or heading, of the cost. Plants Harvest, Plants Seeding, Rubbish...
		/// </summary>
		public string Label { get; private set; }

		/// <summary>
		/// Yummy cost discriminator. TimeScheduleId PxCharge, or TimeScheduleId AccountingType.
		/// </summary>
		public int CostTypeId { get; private set; }

		/// <summary>
		/// Location in Yummy database.
		/// </summary>
		public int LocationId { get; private set; }

		/// <summary>
		/// Yummy cost location. The CostLocation code, eg PGH-J, PGH-3A.
		/// </summary>
		public string DivisionCode { get; private set; }

		public decimal Cost { get; protected set; }

		public BasicCost(string label, int costTypeId, int locationId,  string divisionCode, decimal cost)
		{
			this.Label = label;
			this.CostTypeId = costTypeId;
			this.LocationId = locationId;
			this.DivisionCode = divisionCode;
			this.Cost = cost;
		}

		public void AddToCost(decimal amountToAdd)
		{
			this.Cost += amountToAdd;
		}

		public string ToString()
		{
			return $"{CostTypeId} {Label} at {LocationId}: ${Cost}";
		}

		/// <summary>
		/// Sums the Cost for each LabelFilter / CostTypePayTypeId / CostLocationId combination and return a separate Cost item for each one.
		/// This is to consolidate Cost items to plot as a bar graph.
		/// </summary>
		/// <param name="costs">Enumerator of ICost objects.</param>
		/// <returns>IEnumerable where each element corresponds to a LabelFilter / CostTypeFilter / CostLocationIdFilter tuple.</returns>
		public static IEnumerable<BasicCost> Combine(IEnumerable<BasicCost> costs)
		{
			// Deferred query: the input is enumerated each time the result is enumerated. New
			// instances are returned, so the inputs keep their Cost values. Results are ordered by
			// cost type, then label.
			return from c in costs group c by new { c.Label, c.CostTypeId, c.LocationId, c.DivisionCode } into g orderby g.Key.CostTypeId, g.Key.Label select new BasicCost(g.Key.Label, g.Key.CostTypeId, g.Key.LocationId, g.Key.DivisionCode, g.Sum(a => a.Cost));
		}

		/// <summary>
		/// Consolidate the costs into a single label heading combination, eg 'SUPER, PLANT HARV'.
		/// Used for all cost reports.
		/// </summary>
		public static IEnumerable<ExpenseCost> CollapseToExpenses(IEnumerable<BasicCost> costs)
		{
			// Groups by label only, so costs with the same label at different types or locations
			// are merged. The ToList makes the result a snapshot. Empty input gives an empty list.
			return (from c in costs group c by c.Label into g select new ExpenseCost(g.Key, g.Sum(a => a.Cost))).ToList();
		}
	}
}
