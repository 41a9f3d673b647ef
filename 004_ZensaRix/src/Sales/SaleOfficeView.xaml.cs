using System.Windows.Controls;

namespace ZensaRix.Sales;

/// <summary>
/// Interaction logic for SaleOfficeView.xaml
/// </summary>
public partial class SaleOfficeView
{
    public SaleOfficeView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Selecting all text on focus lets typing replace the whole value.
    /// </summary>
    void textBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
    {
        // If the sender is a TextBox, select its text
        if (sender is TextBox textBox)
        {
            textBox.SelectAll();
        }
    }
}
