using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Work.Hosts
{
	/// <summary>
	/// Interaction logic for FunctionWeekView.xaml
	/// </summary>
	public partial class FunctionWeekView : UserControl
	{
		/// <summary>
		/// Code-behind only loads the XAML; all field values and commands come from the bound view
		/// model.
		/// </summary>
		public FunctionWeekView()
		{
			InitializeComponent();
		}
	}
}
