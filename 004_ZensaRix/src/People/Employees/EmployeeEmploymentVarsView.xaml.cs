/*
 * Code-behind for the employment pay-variables view; its constructor only builds the XAML-defined
 * layout through InitializeComponent.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;
using Yummy.Employees;

namespace ZensaRix.People.Employees
{
    public partial class EmployeeEmploymentVarsView : UserControl
    {
        public EmployeeEmploymentVarsView()
        {
            InitializeComponent();
        }
    }
}
