/*
 * Code-behind for the batch editor view. Its focus handler selects a text box's whole content so
 * typing replaces it.
 */
using System.Windows.Controls;
using System.Windows;
using Yummy.Employees;

namespace ZensaRix.Work
{
	public partial class CustomPieceworkBatchEditView : UserControl
    {

        public CustomPieceworkBatchEditView()
        {
            InitializeComponent();
		}

		private void textBox_GotFocus(object sender, RoutedEventArgs e)
		{
			TextBox text = sender as TextBox;
			text?.SelectAll();
		}
	}
}
