/*
 * Code-behind for the employment view; its constructor only builds the layout declared in XAML
 * through InitializeComponent.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Yummy.Employees;

namespace ZensaRix.People.Employees
{
    public partial class EmployeeEmploymentView : UserControl
    {
        public EmployeeEmploymentView()
        {
            InitializeComponent();
        }
    }
}
