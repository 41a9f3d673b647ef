/*
 * Loads the recruiter editor's XAML; any text box wired to the focus handler selects its whole
 * text when it gains focus.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy.Client.UI;

namespace ZensaRix.People;

public partial class RecruiterEditView : UserControl
{
    public RecruiterEditView()
    {
        InitializeComponent();
    }
    private void textBox_GotFocus(object sender, RoutedEventArgs e)
    {
        TextBox textBox = sender as TextBox;

        if (textBox != null)
            textBox.SelectAll();
    }
}
