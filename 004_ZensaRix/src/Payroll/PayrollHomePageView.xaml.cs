/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Payroll;

public partial class PayrollHomePageView : UserControl
{
    public PayrollHomePageView()
    {
        InitializeComponent();
    }
}
