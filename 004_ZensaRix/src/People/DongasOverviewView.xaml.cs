/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace ZensaRix.People
{
	public partial class DongasOverviewView : UserControl
	{
		public DongasOverviewView()
		{
			InitializeComponent();

		}
	}
}
