/*
 * Code-behind for a user control that loads its XAML content and deselects all grid cells when
 * clear is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// Interaction logic for PickabillyRankView.xaml
/// </summary>
public partial class PickabillyRankView : UserControl 
{
    public PickabillyRankView()
    {
        InitializeComponent();
    }

    private void clearBtn_Click(object sender, RoutedEventArgs e)
    {
        dailyWorkPerfGrid.UnselectAllCells();
    }
}
