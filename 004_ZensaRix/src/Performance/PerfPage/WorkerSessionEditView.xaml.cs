/*
 * Code-behind for the session edit form: the start text box takes focus when it loads, and any
 * text box that receives focus selects its whole content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for WorkerSessionEditView.xaml
    /// </summary>
    public partial class WorkerSessionEditView : UserControl
    {
        public WorkerSessionEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives the start field keyboard focus as soon as the form appears.
        /// </summary>
        private void startTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.Focus();
            }
        }

        /// <summary>
        /// Selecting all the text lets typing replace the old value instead of appending to it.
        /// </summary>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.SelectAll();
            }
        }
    }
}
