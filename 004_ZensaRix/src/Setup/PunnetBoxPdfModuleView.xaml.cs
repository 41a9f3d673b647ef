namespace ZensaRix.Setup;

/// <summary>
/// Interaction logic for PunnetBoxPdfModuleView.xaml
/// </summary>
public partial class PunnetBoxPdfModuleView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Code-behind holds no logic. Behaviour comes from the data context.
    /// </summary>
    public PunnetBoxPdfModuleView()
    {
        InitializeComponent();
    }
}
