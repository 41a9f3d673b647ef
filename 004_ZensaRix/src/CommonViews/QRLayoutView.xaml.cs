using System.Windows.Controls;

namespace ZensaRix.CommonViews
{
    /// <summary>
    /// Interaction logic for QRLayoutView.xaml
    /// </summary>
    public partial class QRLayoutView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; QR layout state lives in QRLayoutViewModel.
        /// </summary>
        public QRLayoutView()
        {
            InitializeComponent();
        }
    }
}
