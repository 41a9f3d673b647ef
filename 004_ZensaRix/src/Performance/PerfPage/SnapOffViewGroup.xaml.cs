using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for SnapOffViewGroup.xaml
    /// </summary>
    public partial class SnapOffViewGroup : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public SnapOffViewGroup()
        {
            InitializeComponent();
        }
    }
}
