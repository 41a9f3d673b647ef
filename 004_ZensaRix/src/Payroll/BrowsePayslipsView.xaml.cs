using System.Windows.Controls;

namespace ZensaRix.Payroll;

/// <summary>
/// The payroll screen's payslips page (BrowsePayslipsViewModel): the period's payslips, the
/// current one open in PayslipEditView.
/// </summary>
public partial class BrowsePayslipsView : UserControl
{
    public BrowsePayslipsView()
    {
        InitializeComponent();
    }
}
