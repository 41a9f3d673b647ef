/*
 * Code-behind for the employee edit view; it loads its XAML and selects all of a text box's text
 * when the box gets focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People {
	public partial class EmployeeEditView:UserControl{
		public EmployeeEditView(){InitializeComponent();}

		private void textBox_GotFocus(object sender,RoutedEventArgs e) { 
			if(sender is TextBox tb) 
				tb.SelectAll(); }
        }

    }
