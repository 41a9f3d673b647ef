/*
 * Code-behind for a WPF user control whose layout is defined in XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Shed;

public partial class PalletFixView : UserControl
{
    public PalletFixView()
    {
        // Without this call the XAML-declared content is never built.
        InitializeComponent();
    }
}
