using System.Windows.Controls;

namespace ZensaRix.People
{
	/// <summary>
	/// The donga management tab: the farm's dongas, one of them in the editor, and who lives in it.
	/// </summary>
	public partial class DongasManagementView : UserControl
	{
		public DongasManagementView()
		{
			InitializeComponent();
		}
	}
}
