using System.Windows.Controls;

namespace ZensaRix.Shed
{
    /// <summary>
    /// Interaction logic for SaleOpenView.xaml
    /// </summary>
    public partial class SaleOpenView : UserControl
    {
        /// <summary>
        /// Code-behind holds only initialisation, so the view has no logic of its own.
        /// </summary>
        public SaleOpenView()
        {
            InitializeComponent();
        }
    }
}
