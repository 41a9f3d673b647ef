/*
 * Code-behind for the tray functions view that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance.Pack;

public partial class PackTrayFunctionsView : UserControl
{
    public PackTrayFunctionsView()
    {
        InitializeComponent();
    }
}
