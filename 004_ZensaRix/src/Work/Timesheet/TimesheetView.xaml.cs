/*
 * Code-behind for the timesheet view. The start text box takes focus once loaded, and text boxes
 * select all their text on focus so typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Work.Timesheet
{
    /// <summary>
    /// Interaction logic for TimesheetView.xaml
    /// </summary>
    public partial class TimesheetView : UserControl
    {
        public TimesheetView()
        {
            InitializeComponent();
        }

        private void startTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var box = sender as TextBox;
            if (box != null)
                box.Focus();
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var box = sender as TextBox;
            if (box != null)
                box.SelectAll();
        }
    }
}
