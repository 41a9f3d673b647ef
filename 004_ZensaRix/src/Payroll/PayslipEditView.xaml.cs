/*
 * Code-behind for a payroll edit view that loads its XAML layout and selects all text in a focused
 * text box.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Payroll;
/// <summary>
/// Logika interakcji dla klasy PayslipEditView.xaml
/// </summary>
public partial class PayslipEditView : UserControl
{
    public PayslipEditView()
    {
        InitializeComponent();
    }

    private void textBox_GotFocus(object sender, RoutedEventArgs e)
    {
        TextBox tb = sender as TextBox;
        // Selecting everything lets typing replace the old value; senders that are not a TextBox
        // are ignored.
        if (tb != null) tb.SelectAll();
    }
}
