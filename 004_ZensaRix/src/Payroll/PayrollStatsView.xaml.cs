using System.Windows.Controls;

namespace ZensaRix.Payroll;

/// <summary>
/// The payroll screen's stats page (PayrollStatsViewModel): each employee's pay for the period.
/// </summary>
public partial class PayrollStatsView : UserControl
{
    public PayrollStatsView()
    {
        InitializeComponent();
    }
}
