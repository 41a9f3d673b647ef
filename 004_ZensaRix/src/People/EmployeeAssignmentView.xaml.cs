/*
 * Code-behind for the employee assignment view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.People{
	 public	partial class EmployeeAssignmentView:UserControl{
  		public EmployeeAssignmentView(){InitializeComponent();}
    }
}
