using Dapplo.Microsoft.Extensions.Hosting.AppServices;
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;
using Yummy.Employees;
using YummyCore;
using YummyCore.Helpers;

namespace ZensaRix.People.Employees
{
    public partial class EmployeeEntitlementsView : UserControl
    {
        /// <summary>
        /// Person and leave fields bind through CurrentEmployee, and most commit only when focus
        /// leaves the field.
        /// </summary>
        public EmployeeEntitlementsView()
        {
            InitializeComponent();
        }
    }
}
