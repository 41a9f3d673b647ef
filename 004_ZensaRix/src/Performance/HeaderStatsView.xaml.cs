/*
 * Code-behind that only builds the XAML-defined header statistics view.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance;

public partial class HeaderStatsView : UserControl
{
    public HeaderStatsView()
    {
        InitializeComponent();
    }
}
