using System.Windows.Controls;

namespace ZensaRix.Work.WorkReports
{
    /// <summary>
    /// Interaction logic for WorkReportsView.xaml
    /// </summary>
    public partial class WorkReportsView : UserControl
    {

        /// <summary>
        /// Code-behind only; the markup binds the view model, where all behaviour lives.
        /// </summary>
        public WorkReportsView()
        {
            InitializeComponent();
        }
    }
}
