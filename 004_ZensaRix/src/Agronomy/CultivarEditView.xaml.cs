using System.Windows.Controls;

namespace ZensaRix.Agronomy;

/// <summary>
/// Interaction logic for CultivarEditView.xaml
/// </summary>
public partial class CultivarEditView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; the view holds no logic of its own.
    /// </summary>
    public CultivarEditView()
    {
        InitializeComponent();
    }
}
