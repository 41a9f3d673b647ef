using System.Windows.Controls;

namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// Interaction logic for LabourReportsView.xaml.
    /// </summary>
    public partial class LabourReportsView : UserControl
    {
        /// <summary>
        /// Initialises the view.
        /// </summary>
        public LabourReportsView()
        {
            // Loads the markup defined in LabourReportsView.xaml.
            InitializeComponent();
        }
    }
}
