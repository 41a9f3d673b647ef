using System.Windows;
using System.Windows.Controls;

using Farm;
using Talredex;
using Punfai;
using Talredex.Super;

using Yummy.Security;
using Yummy.Types;
using Yummy.Employees;
using ZensaRix.Security;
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
