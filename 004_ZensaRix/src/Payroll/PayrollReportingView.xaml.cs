using System.Windows.Controls;

namespace ZensaRix.Payroll
{
    /// <summary>
    /// Interaction logic for PayrollReportingView.xaml
    /// </summary>
    public partial class PayrollReportingView : UserControl
    {
        /// <summary>
        /// Screen for payroll reporting; it holds no logic of its own beyond loading its XAML.
        /// </summary>
        public PayrollReportingView()
        {
            InitializeComponent();
        }
    }
}
