/*
 * Turns raw payroll cost lines into weekly per-contractor totals and defines the expense labels
 * that decide which lines count toward gross pay. PayrollContractorWeeklyCost.From builds a weekly
 * record from a PayrollCosts source, and each Get method then sums Costs by matching the Expense
 * label against the strings in PayrollCostConstants. Matching is exact, ordinal and
 * case-sensitive, so a label must equal a constant character for character to be counted or
 * excluded. PayrollCost and BasicCostGroup are simpler holders that total their own cost arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class PayrollContractorWeeklyCost
    {
        public PayrollContractorWeeklyCost()
        {
        }

        /// <summary>
        /// Costs is kept as passed, so when From supplies a deferred Select query, every Get method
        /// runs that projection again over the source costs.
        /// </summary>
        public PayrollContractorWeeklyCost(int contractorId, YummyWeek week, decimal gstRate, IEnumerable<LocationCost> costs)
        {
            Id = GenerateId(week, contractorId);
            ContractorId = contractorId;
            Week = week;
            GSTRate = gstRate;
            Costs = costs;
        }

        public string Id { get; set; }
        public int ContractorId { get; set; }
        public YummyWeek Week { get; set; }
        public decimal GSTRate { get; set; }
        public IEnumerable<LocationCost> Costs { get; set; }

        /// <summary>
        /// Sums every cost whose label is not in NonGrossCosts; for example Picking 500, Tax 80 and
        /// Rent 50 give 500, and an empty Costs gives 0.
        /// </summary>
        public decimal GetGross()
        {
            return Costs.Where(a => ! PayrollCostConstants.NonGrossCosts.Contains(a.Expense))
                .Sum(a => a.Cost);
        }
        
        /// <summary>
        /// Each of these single-label sums returns 0 when no cost carries that label; the literals
        /// equal the matching PayrollCostConstants values.
        /// </summary>
        public decimal GetOwnerGross()
        {
            return Costs.Where(a => a.Expense == "Owner Wage").Sum(a => a.Cost);
        }
        
        public decimal GetSuper()
        {
            return Costs.Where(a => a.Expense == "Super").Sum(a => a.Cost);
        }

        public decimal GetOwnerSuper()
        {
            return Costs.Where(a => a.Expense == "Owner Super").Sum(a => a.Cost);
        }

        public decimal GetRent()
        {
            return Costs.Where(a => a.Expense == "Rent").Sum(a => a.Cost);
        }
        
        public decimal GetChildSupport()
        {
            return Costs.Where(a => a.Expense == "Child Support").Sum(a => a.Cost);
        }
        
        public decimal GetMisc()
        {
            return Costs.Where(a => a.Expense == "Misc").Sum(a => a.Cost);
        }
        
        /// <summary>
        /// Joins year, week and contractor id with hyphens and no zero padding, so week 5 for
        /// contractor 17 ends in "-5-17".
        /// </summary>
        public static string GenerateId(YummyWeek week, int contractorId)
        {
            return $"{week.Year}-{week.Week}-{contractorId}";
        }

        public static PayrollContractorWeeklyCost From(PayrollCosts payrollCosts)
        {
            // Any non-zero GST on the source selects a 10 percent rate, so GST 12.50 gives 0.10
            // and zero GST gives 0; the GST amount itself is not carried over.
            var gstRate = ((IPayCosts)payrollCosts).GST == decimal.Zero ? decimal.Zero : 0.10M;
            
            // The source EntityId becomes ContractorId, and the week comes from the date of
            // FirstDay; each source cost's label, location and amount become one LocationCost.
            return new PayrollContractorWeeklyCost(payrollCosts.EntityId, YummyWeek.FromDate(payrollCosts.FirstDay), gstRate,
                payrollCosts.Costs.Select(a => new LocationCost(a.Label, a.LocationId, a.Cost)));
        }
    }

    public class PayrollCost
    {
        public PayrollCost(string expense, LocationCost[] locationCosts)
        {
            this.Expense = expense;
            this.LocationCosts = locationCosts;
        }

        public string Expense { get; private set; }
        public LocationCost[] LocationCosts { get; private set; }

        /// <summary>
        /// Sums the cost across all locations for this one expense; an empty array gives 0.
        /// </summary>
        public decimal Total => LocationCosts.Sum(a => a.Cost);
    }

    /// <summary>
    /// The constructor and Deconstruct are written by hand, so a group can be built positionally
    /// and split with var (label, costs) = group.
    /// </summary>
    public record BasicCostGroup
    {
        public string Label { get; init; }
        public BasicCost[] Costs { get; init; }

        /// <summary>
        /// Recomputed on each read from Costs, so a null Costs array throws here.
        /// </summary>
        public decimal Total => Costs.Sum(a => a.Cost);

        public BasicCostGroup(string Label, BasicCost[] Costs)
        {
            this.Label = Label;
            this.Costs = Costs;
        }
        public void Deconstruct(out string Label, out BasicCost[] Costs)
        {
            Label = this.Label;
            Costs = this.Costs;
        }
    }

    public class PayrollCostConstants
    {
        public const string Picking = nameof(Picking);
        public const string Packing = nameof(Packing);
        /// <summary>
        /// Composed labels read "Tray Packing", "Punnet Packing", "Piecemeal Other", "Hourly
        /// Other", "Owner Super", "Non Harvest" and "Non Packing".
        /// </summary>
        public const string TrayPacking = "Tray " + nameof(Packing);
        public const string PunnetPacking = "Punnet " + nameof(Packing);
        public const string Trimming = nameof(Trimming);
        public const string Hulling = nameof(Hulling);
        public const string Planting = nameof(Planting);
        public const string Hourly = nameof(Hourly);
        public const string PiecemealOther = "Piecemeal " + nameof(Other);
        public const string HourlyOther = "Hourly " + nameof(Other);
        public const string Other = nameof(Other);
        public const string Tax = nameof(Tax);
        public const string Super = nameof(Super);
        public const string ChildSupport = "Child Support";
        public const string Rent = nameof(Rent);
        public const string Misc = nameof(Misc);
        public const string OwnerWage = "Owner Wage";
        public const string OwnerSuper = "Owner " + Super;
        public const string ShedHand = "Shed Hand";
        public const string Harvest = nameof(Harvest);
        public const string NonHarvest = "Non " + nameof(Harvest);
        public const string NonPacking = "Non " + nameof(Packing);
        public const string NonPack = "Non Pack";

        public static string[] WageAreas = new[] {
            Picking, TrayPacking, PunnetPacking, Planting, Trimming, Hulling, Hourly };
        
        public static string[] WageAreasPacking = new[] {
            TrayPacking, PunnetPacking, Packing, Hulling };

        public static string[] PickingActivities = new[] {
            Picking, Harvest };
        
        public static string[] NonPickingActivities = new[] {
            NonHarvest };
        
        public static string[] NonPackingActivities = new[] {
            NonPacking, NonPack };

        /// <summary>
        /// These labels are left out by GetGross, so gross covers only wage-type lines.
        /// </summary>
        public static string[] NonGrossCosts = new[] {
            Tax, Super, ChildSupport, Rent, Misc, OwnerWage, OwnerSuper
        };

        /// <summary>
        /// Static fields initialize in declaration order, so this must stay below NonGrossCosts or
        /// Concat would receive null.
        /// </summary>
        public static string[] NonPiecemealCosts = NonGrossCosts
            .Concat(new[] { Hourly, Other })
            .ToArray();
    }
}
