/*
 * Defines the contractor edit control, with a focus handler that selects a text box's entire
 * contents.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People;

public partial class ContractorEditView : UserControl
{
    public ContractorEditView()
    {
        InitializeComponent();
    }

    private void textBox_GotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            // Selecting all lets the next keystroke replace the old value; senders that aren't a
            // TextBox are ignored.
            textBox.SelectAll();
        }
    }
}
