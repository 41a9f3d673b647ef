using System.Windows.Controls;

namespace ZensaRix.Performance;

/// <summary>
/// Interaction logic for PickSessionsView.xaml
/// </summary>
public partial class PickSessionsView : UserControl
{
    public PickSessionsView()
    {
        InitializeComponent();
    }
}
