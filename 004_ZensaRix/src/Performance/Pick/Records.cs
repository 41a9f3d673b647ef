/*
 * Rows for per-cultivar and per-block picking figures with derived rates, plus text rows for
 * showing a reconciliation and cost bars.
 */
using System.Windows.Media;

namespace ZensaRix.Performance.Pick;

public record VarietyPerfRow(
    string CultivarName,
    int BlockCount,
    int WorkerCount,
    decimal HoursWorked,
    decimal GoodKgs,
    decimal RubbishKgs,
    decimal Cost,
    Brush? Brush = null)
{
    public decimal KgsPicked => GoodKgs + RubbishKgs;

    /// <summary>
    /// Zero hours gives 0 instead of a division error; 120 good kg over 8 hours gives 15.
    /// </summary>
    public decimal GoodKgsPerHour => HoursWorked == 0 ? 0 : GoodKgs / HoursWorked;
    /// <summary>
    /// Null when good kgs are not positive or cost is zero; 300 cost over 120 kg gives 2.5.
    /// </summary>
    public decimal? CostPerGoodKg => GoodKgs > 0 && Cost != 0 ? Cost / GoodKgs : (decimal?)null;
}

public record BlockPerfRow(
    string BlockName,
    string CultivarName,
    int WorkerCount,
    decimal HoursWorked,
    decimal GoodKgs,
    decimal RubbishKgs,
    decimal Cost,
    Brush? Brush = null)
{
    public decimal GoodKgsPerHour => HoursWorked == 0 ? 0 : GoodKgs / HoursWorked;
    public decimal? CostPerGoodKg => GoodKgs > 0 && Cost != 0 ? Cost / GoodKgs : (decimal?)null;
}

public record ReconciliationRow(
    string Measure,
    string SessionTotal,
    string BlockTotal,
    string Difference,
    bool IsSignificant);

public record CostBarRow(string CultivarName, Brush Brush, double BarWidth, string CostText);
