using System.Windows.Controls;

namespace ZensaRix.Work
{
    /// <summary>
    /// Interaction logic for WorkView.xaml
    /// </summary>
    public partial class WorkView : UserControl
    {
        /// <summary>
        /// Code-behind only; all behaviour lives in the view model.
        /// </summary>
        public WorkView()
        {
            InitializeComponent();
        }
    }
}
