/*
 * Code-behind that loads the XAML layout and, when the clear button is clicked, deselects every
 * cell of dailyWorkPerfGrid.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// PackRankView.xaml の相互作用ロジック
/// </summary>
public partial class PackRankView: UserControl
{
    public PackRankView()
    {
        InitializeComponent();
    }

    private void clearBtn_Click(object sender, RoutedEventArgs e)
    {
        dailyWorkPerfGrid.UnselectAllCells();
    }
}
