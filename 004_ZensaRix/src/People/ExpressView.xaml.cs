using System.Windows.Controls;

namespace ZensaRix.People
{
	/// <summary>
	/// The express page: its view model sends the new employee.
	/// </summary>
	public partial class ExpressView : UserControl
	{
		public ExpressView()
		{
			InitializeComponent();
		}
	}
}
