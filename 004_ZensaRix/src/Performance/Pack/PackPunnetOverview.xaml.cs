/*
 * Code-behind for the pack punnet overview control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance.Pack;

public partial class PackPunnetOverview : UserControl
{
    public PackPunnetOverview()
    {
        InitializeComponent();
    }
}
