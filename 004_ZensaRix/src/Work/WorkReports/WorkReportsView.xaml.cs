using System.Windows.Controls;

namespace ZensaRix.Work.WorkReports
{
    /// <summary>
    /// Interaction logic for WorkReportsView.xaml
    /// </summary>
    public partial class WorkReportsView : UserControl
    {

        /// <summary>
        /// Controls are only named here; no binding is set in this view.
        /// </summary>
        public WorkReportsView()
        {
            InitializeComponent();
        }
    }
}
