#nullable disable
using System.Windows.Controls;

namespace ZensaRix.Central;

/// <summary>
/// Interaction logic for UserAccountView.xaml
/// </summary>
public partial class UserAccountView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; bindings resolve against the view model.
    /// </summary>
    public UserAccountView()
    {
        InitializeComponent();
    }
}
