/*
 * Holds a list of sessions and sums their net kilos, outers, inners and cost. Tonnes and average
 * pay per kilo or per outer are derived from those totals.
 */
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Picking;

public class PickSessionPeriod : List<PickSession>
{
    public PickSessionPeriod() { }

    public PickSessionPeriod(IEnumerable<PickSession> dailyPickings)
        : base(dailyPickings) { }

    public decimal TotalKilos => this.Sum(a => a.KgsPicked);
    public decimal TotalOuters => this.Sum(a => a.OuterCount);
    public decimal TotalInners => this.Sum(a => a.InnerCount);
    public decimal TotalTonnes => this.TotalKilos / 1000;
    public decimal? TotalCost => this.Sum(a => a.Cost);

    public decimal? AveragePayPerKg
    {
        get
        {
            decimal totalKilos = this.TotalKilos;
            // Net kilos exclude rubbish, so rubbish weight raises the pay per kilo, and with no
            // kilos the result is null.
            return totalKilos == 0 ? null : this.TotalCost / totalKilos;
        }
    }

    public int? AveragePayPerOuter
    {
        get
        {
            decimal totalOuters = this.TotalOuters;
            // The int cast truncates toward zero, so cost 250 over 100 outers gives 2, and with no
            // outers the result is null.
            return totalOuters == 0 ? null : (int?)(this.TotalCost / totalOuters);
        }
    }
}
