/*
 * Code-behind for the pay-area status control; construction only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Payroll.Payrun
{
    /// <summary>
    /// Interaction logic for PayAreaStatusView.xaml
    /// </summary>
    public partial class PayAreaStatusView : UserControl
    {
        public PayAreaStatusView()
        {
            InitializeComponent();
        }
    }
}
