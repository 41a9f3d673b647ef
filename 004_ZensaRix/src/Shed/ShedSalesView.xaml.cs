using System.Windows.Controls;

namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for ShedSalesView.xaml
/// </summary>
public partial class ShedSalesView : UserControl
{
    /// <summary>
    /// The view holds only an empty named panel; its content comes from outside the markup.
    /// </summary>
    public ShedSalesView()
    {
        InitializeComponent();
    }
}
