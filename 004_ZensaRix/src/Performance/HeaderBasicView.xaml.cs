/*
 * Code-behind for a view whose layout is defined entirely in its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// HeaderBasicView.xaml の相互作用ロジック
/// </summary>
public partial class HeaderBasicView : UserControl
{
    public HeaderBasicView()
    {
        InitializeComponent();
    }
}
