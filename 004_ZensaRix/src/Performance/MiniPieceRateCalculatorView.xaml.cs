/*
 * Code-behind for the mini piece-rate calculator view, plus immutable records for a payable
 * measure and for one result row per pay condition.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy;
using Yummy.Performance;

namespace ZensaRix.Performance;

public partial class MiniPieceRateCalculatorView : UserControl
{
    public MiniPieceRateCalculatorView()
    {
        InitializeComponent();
    }
}

public sealed record MiniPieceRatePayableMeasure(int PayBy, string Name);

public sealed record MiniPieceRateResultRow(
    string PayCondition,
    int WorkerCount,
    decimal HourlyRate,
    decimal? TargetHourlyRate,
    decimal? UnitPieceRate);
