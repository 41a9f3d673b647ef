using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{
	/// <summary>
	/// Interaction logic for BoxLabelModule.xaml
	/// </summary>
	public partial class BoxLabelModule : UserControl
	{
		/// <summary>
		/// Presents the box label module; its data context is expected to be BoxLabelVM.
		/// </summary>
		public BoxLabelModule()
		{
			InitializeComponent();
		}
	}
}
