using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for PackHeaderView.xaml
    /// </summary>
    public partial class PackHeaderView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public PackHeaderView()
        {
            InitializeComponent();
        }
    }
}
