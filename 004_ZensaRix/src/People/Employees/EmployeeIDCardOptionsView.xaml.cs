/*
 * Only loads the user control's layout defined in XAML; no further logic is defined here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Interaction logic for EmployeeIDCardOptionsView.xaml
    /// </summary>
    public partial class EmployeeIDCardOptionsView : UserControl
    {
        public EmployeeIDCardOptionsView()
        {
            InitializeComponent();
        }
    }
}
