using System.Windows.Controls;

namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for ShedView.xaml
/// </summary>
public partial class ShedView : UserControl
{
    /// <summary>
    /// The view holds only named sheets and visual states, with no logic of its own.
    /// </summary>
    public ShedView()
    {
        InitializeComponent();
    }

}
