using System.Windows.Controls;

namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for SaleWorkView.xaml
/// </summary>
public partial class SaleWorkView : UserControl
{
    public SaleWorkView()
    {
        InitializeComponent();
    }
}
