/*
 * Code-behind for a user control whose constructor only builds its XAML-defined content; no other
 * behaviour is defined here.
 */
using System.Windows;
using System.Windows.Controls;

using Talredex;
using Punfai;
using Talredex.Super;

using Yummy.Types;
using Yummy.Employees;
using Yummy.Payroll;


namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Interaction logic for EmployeeEmploymentHistoryView.xaml
    /// </summary>
    public partial class EmployeeEmploymentHistoryView : System.Windows.Controls.UserControl
    {
        public EmployeeEmploymentHistoryView()
        {
            InitializeComponent();
        }
    }
}
