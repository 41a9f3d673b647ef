/*
 * Code-behind for a user control whose clear button deselects every cell in its daily work
 * performance grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// Interaction logic for PickRankView.xaml
/// </summary>
public partial class PickRankView : UserControl 
{
    public PickRankView()
    {
        InitializeComponent();
    }

    private void clearBtn_Click(object sender, RoutedEventArgs e)
    {
        dailyWorkPerfGrid.UnselectAllCells();
    }
}
