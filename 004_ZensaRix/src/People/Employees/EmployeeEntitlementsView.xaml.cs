/*
 * Code-behind for the entitlements view; its constructor only builds the XAML-declared layout
 * through InitializeComponent.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;
using Yummy.Employees;

namespace ZensaRix.People.Employees
{
    public partial class EmployeeEntitlementsView : UserControl
    {
        public EmployeeEntitlementsView()
        {
            InitializeComponent();
        }
    }
}
