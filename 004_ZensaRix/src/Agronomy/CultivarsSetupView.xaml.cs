using System.Windows.Controls;

namespace ZensaRix.Agronomy;

/// <summary>
/// Interaction logic for CultivarsSetupView.xaml
/// </summary>
public partial class CultivarsSetupView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; the view holds no logic of its own.
    /// </summary>
    public CultivarsSetupView()
    {
        InitializeComponent();
    }
}
