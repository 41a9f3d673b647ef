using System.Windows.Controls;

namespace ZensaRix.Shed
{
    /// <summary>
    /// Interaction logic for SaleSearchBlade.xaml
    /// </summary>
    public partial class SaleSearchBlade : UserControl
    {
        /// <summary>
        /// Layout only: a finder docked on top and the search results list below.
        /// </summary>
        public SaleSearchBlade()
        {
            InitializeComponent();
        }
    }
}
