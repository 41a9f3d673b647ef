using System.Windows.Controls;

namespace ZensaRix.People
{
	/// <summary>
	/// The donga occupancy tab: pick an employee to see and change their donga assignment.
	/// </summary>
	public partial class DongasOccupancyView : UserControl
	{
		public DongasOccupancyView()
		{
			InitializeComponent();
		}
	}
}
