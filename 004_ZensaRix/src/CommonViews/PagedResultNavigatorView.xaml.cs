using System.Windows.Controls;

namespace ZensaRix.CommonViews;

/// <summary>
/// Interaction logic for PagedResultNavigatorView.xaml
/// </summary>
public partial class PagedResultNavigatorView : UserControl {
    /// <summary>
    /// Loads the XAML-defined layout; any named elements are only usable after this call.
    /// </summary>
    public PagedResultNavigatorView() {
        InitializeComponent();
    }
}
