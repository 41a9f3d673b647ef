using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for SnapOffView.xaml
    /// </summary>
    public partial class SnapOffView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public SnapOffView()
        {
            InitializeComponent();
        }
    }
}
