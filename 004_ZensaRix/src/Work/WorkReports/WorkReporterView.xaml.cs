/*
 * Code-behind for the work reporter view; it only loads the XAML through InitializeComponent.
 */
using System.Windows.Controls;
using Yummy.Work;
using ZensaRix.Setup;

namespace ZensaRix.Work.WorkReports
{

    /// <summary>
    /// Interaction logic for WorkReporterView.xaml
    /// </summary>
    public partial class WorkReporterView : UserControl
    {
        public WorkReporterView()
        {
            InitializeComponent();
        }
    }
}
