/*
 * Code-behind for the picking overview view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance.Pick;

public partial class PickOverview : UserControl
{
    public PickOverview()
    {
        InitializeComponent();
    }
}
