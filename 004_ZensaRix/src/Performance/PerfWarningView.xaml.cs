using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// The performance screen's warnings page; its view model is ZensaRix.App.PerfWarningViewModel.
/// </summary>
public partial class PerfWarningView : UserControl
{
    public PerfWarningView()
    {
        InitializeComponent();
    }
}
