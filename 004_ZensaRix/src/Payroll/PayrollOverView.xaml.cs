/*
 * Code-behind for the payroll overview; its button click clears every selected row in eppGrid.
 */
using Yummy.Client;
using Yummy.Client.UI;
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Payroll
{
    /// <summary>
    /// Interaction logic for PayrollOverView.xaml
    /// </summary>
    public partial class PayrollOverView : UserControl
    {        
        public PayrollOverView()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            eppGrid.SelectedItems.Clear();
        }
    }
}
