/*
 * Code-behind for the activities setup control: besides loading its markup, it selects a text
 * box's whole text when that box raises the focus handler, so typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Work
{
    /// <summary>
    /// Interaction logic for ActivitiesSetupView.xaml
    /// </summary>
    public partial class ActivitiesSetupView : UserControl
    {
        public ActivitiesSetupView()
        {
            InitializeComponent();
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox t) t.SelectAll();
        }
    }
}
