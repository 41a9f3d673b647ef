#nullable disable
using System.Windows.Controls;

namespace ZensaRix.CommonViews;

/// <summary>
/// Interaction logic for SettingsHolderView.xaml
/// </summary>
public partial class SettingsHolderView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; the DataContext comes from the navigation host.
    /// </summary>
    public SettingsHolderView()
    {
        InitializeComponent();
    }
}
