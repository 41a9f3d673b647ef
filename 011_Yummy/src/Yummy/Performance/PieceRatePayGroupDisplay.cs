/*
 * Bindable pay group row whose price per unit can be recomputed.
 */
using Yummy.Types;

namespace Yummy.Performance;

public class PieceRatePayGroupDisplay : BindableBase
{
    public PieceRatePayGroupDisplay(int WorkerCount, string GroupName, decimal HourlyRate, decimal TargetAvgHourlyRate, decimal? PricePerUnit)
    {
        this.WorkerCount = WorkerCount;
        this.GroupName = GroupName;
        this.HourlyRate = HourlyRate;
        this.TargetAvgHourlyRate = TargetAvgHourlyRate;
        this.PricePerUnit = PricePerUnit;
    }

    public int WorkerCount { get; }

    public string GroupName { get; }

    public decimal HourlyRate { get; }

    public decimal TargetAvgHourlyRate { get; }

    public decimal? PricePerUnit { get; private set; }

    /// <summary>
    /// Multiplies pieceRate by HourlyRate, divides by referenceHourlyRate and rounds to 4 places. A
    /// null pieceRate gives null. A zero reference rate with a non-null pieceRate throws
    /// DivideByZeroException. Example: pieceRate 1, HourlyRate 20 and reference 30 give 0.6667.
    /// </summary>
    public void UpdateRate(decimal referenceHourlyRate, decimal? pieceRate)
    {
        var timeRate = pieceRate * HourlyRate;

        var rate = timeRate / referenceHourlyRate;

        PricePerUnit = rate is null ? rate : Math.Round(rate.Value, 4);

        // Needed because the auto-property setter of PricePerUnit raises no change notification
        // itself.
        RaisePropertyChanged(nameof(PricePerUnit));
    }
}
