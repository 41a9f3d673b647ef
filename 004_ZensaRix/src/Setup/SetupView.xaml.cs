/*
 * Code-behind for the setup view; it only loads the XAML content.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup;

public partial class SetupView : UserControl
{
    public SetupView()
    {
        InitializeComponent();
    }
}
