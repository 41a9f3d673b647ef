/*
 * WPF user control whose constructor just builds the interface declared in its XAML.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;
using Yummy.Client;

namespace ZensaRix.People
{
    public partial class EmployeesView : UserControl
    {
        public EmployeesView()
        {
            InitializeComponent();
        }
    }
}
