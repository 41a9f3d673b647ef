using System.Windows.Controls;
using Prism.Commands;
using Yummy.Client.UI;

namespace ZensaRix.Performance;

/// <summary>
/// Interaction logic for FarmStatsView.xaml
/// </summary>
public partial class FarmStatsView : UserControl
{
    public FarmStatsView()
    {
        InitializeComponent();
    }
}
