using System.Windows.Controls;


namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for ShedPalletsView.xaml
/// </summary>
public partial class ShedPalletsView : UserControl
{
    /// <summary>
    /// The view holds only an empty named panel; its content comes from outside the markup.
    /// </summary>
    public ShedPalletsView()
    {
        InitializeComponent();
    }
}
