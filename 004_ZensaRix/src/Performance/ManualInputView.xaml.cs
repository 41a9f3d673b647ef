using System.Windows.Controls;

namespace ZensaRix.Performance
{
    /// <summary>
    /// Interaction logic for ManualInputView.xaml
    /// </summary>
    public partial class ManualInputView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public ManualInputView()
        {
            InitializeComponent();
        }
    }
}
