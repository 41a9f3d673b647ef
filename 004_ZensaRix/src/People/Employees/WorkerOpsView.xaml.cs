/*
 * Code-behind whose constructor builds the control's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZensaRix.People.Employees
{
    public partial class WorkerOpsView : UserControl
    {
        public WorkerOpsView()
        {
            InitializeComponent();
        }
    }
}
