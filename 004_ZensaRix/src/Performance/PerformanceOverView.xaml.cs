/*
 * Code-behind for the performance overview screen; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// PerformanceOverView.xaml の相互作用ロジック
/// </summary>
public partial class PerformanceOverView : UserControl
{
    public PerformanceOverView()
    {
        InitializeComponent();
    }
}
