using System.Windows.Controls;

namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for PalletBuildView.xaml
/// </summary>
public partial class PalletBuildView : UserControl
{
    public PalletBuildView()
    {
        InitializeComponent();
    }
}
