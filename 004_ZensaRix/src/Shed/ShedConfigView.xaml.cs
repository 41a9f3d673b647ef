using System.Windows.Controls;



namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for ShedConfigView.xaml
/// </summary>
public partial class ShedConfigView : UserControl
{



    /// <summary>
    /// The view holds only an empty named panel; its content comes from outside the markup.
    /// </summary>
    public ShedConfigView()
    {
        InitializeComponent();
    }


}
