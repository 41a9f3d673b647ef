using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Packing
{
    /// <summary>
    /// Cost of the packaging on a given tray type once known
    /// </summary>
    public class PackagingCost
    {
        /// <summary>
        /// Effective date and punnet type together place this cost in the date lookup below.
        /// </summary>
        public PackagingCost(DateTime effectiveDate, int punnetTypeId, decimal outerCost, decimal innerCost)
        {
            EffectiveDate = effectiveDate;
            PunnetTypeId = punnetTypeId;
            OuterCost = outerCost;
            InnerCost = innerCost;
        }

        public DateTime EffectiveDate { get; private set; }
        public int PunnetTypeId { get; private set; }
        public decimal OuterCost { get; private set; }
        public decimal InnerCost { get; private set; }

        /// <summary>
        /// Get the cost of the outer packaging of the tray
        /// </summary>
        public static decimal? GetOuterCost(int trayTypeId, DateTime asOfDate, IEnumerable<PackagingCost> allCosts)
        {
            // The ordered query is re-enumerated by each Count, First and Last call below, so
            // allCosts must be safe to enumerate more than once.
            var applicableCosts = allCosts
                .Where(a => a.PunnetTypeId == trayTypeId)
                .OrderBy(a => a.EffectiveDate);

            // No cost recorded for this tray type gives null, not zero.
            if(applicableCosts.Count() == 0)
                return null;

            // A date on or before the earliest entry takes that earliest cost rather than nothing,
            // so packing before any recorded change is still costed.
            if(asOfDate <= applicableCosts.First().EffectiveDate)
                return applicableCosts.First().OuterCost;

            // Only reached when asOfDate is after the earliest entry, so at least one entry has an
            // earlier date and Last() cannot throw. A cost dated exactly on asOfDate applies
            // here, e.g. entries 1 Jan and 1 Mar with asOfDate 1 Mar give the 1 Mar cost.
            return applicableCosts
                .Where(a => a.EffectiveDate <= asOfDate)
                .Last()
                .OuterCost;
        }

        /// <summary>
        /// Get the cost of the inner packaging of the tray
        /// </summary>
        public static decimal? GetInnerCost(int trayTypeId, DateTime asOfDate, IEnumerable<PackagingCost> allCosts)
        {
            // Entries for other tray types are ignored; order is by effective date only, so two
            // entries on the same date keep their input order.
            var applicableCosts = allCosts
                .Where(a => a.PunnetTypeId == trayTypeId)
                .OrderBy(a => a.EffectiveDate);

            if (applicableCosts.Count() == 0)
                return null;

            // A date on or before the earliest entry falls back to that earliest inner cost.
            if (asOfDate <= applicableCosts.First().EffectiveDate)
                return applicableCosts.First().InnerCost;

            // Same lookup as the outer cost: only entries on or before asOfDate count, and at
            // least one exists here.
            return applicableCosts
                .Where(a => a.EffectiveDate <= asOfDate)
                .Last()
                .InnerCost;
        }
    }
}
