using System.Windows.Controls;

namespace ZensaRix.Shell.Home
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Visual tree comes from HomeView.xaml.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
