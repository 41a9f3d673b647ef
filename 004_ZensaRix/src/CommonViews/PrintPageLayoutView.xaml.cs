using System.Windows.Controls;

namespace ZensaRix.CommonViews
{
    /// <summary>
    /// Interaction logic for PrintPageLayoutView.xaml
    /// </summary>
    public partial class PrintPageLayoutView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; layout state lives in PrintPageLayoutViewModel.
        /// </summary>
        public PrintPageLayoutView()
        {
            InitializeComponent();
        }
    }
}
