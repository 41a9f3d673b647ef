/*
 * Code-behind for the performance screen setup view; it only loads the XAML content.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup;

public partial class PerformanceScreenSetupView : UserControl
{
    public PerformanceScreenSetupView()
    {
        InitializeComponent();
    }
}
