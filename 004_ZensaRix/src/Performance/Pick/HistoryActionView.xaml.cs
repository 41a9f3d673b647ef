/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
namespace ZensaRix.Performance.Pick;

public partial class HistoryActionView : System.Windows.Controls.UserControl
{
    public HistoryActionView()
    {
        InitializeComponent();
    }
}
