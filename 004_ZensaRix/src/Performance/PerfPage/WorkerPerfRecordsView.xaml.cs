/*
 * Code-behind for the worker records view; the constructor only loads the control's markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for WorkerPerfRecordsView.xaml
    /// </summary>
    public partial class WorkerPerfRecordsView : UserControl
    {
        public WorkerPerfRecordsView()
        {
            InitializeComponent();
        }
    }
}
