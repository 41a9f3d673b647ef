/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in its
 * XAML.
 */
using System.Reactive.Linq;
using System.Windows.Controls;

namespace ZensaRix.Performance
{
    public partial class PerfSessionsView : UserControl
    {
        public PerfSessionsView()
        {
            InitializeComponent();
        }
    }
}
