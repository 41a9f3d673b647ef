using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{
	/// <summary>
	/// Interaction logic for ContainerQuantityModule.xaml
	/// </summary>
	public partial class ContainerQuantityModule : UserControl
	{
		/// <summary>
		/// Presents the container quantity module; its data context is set from outside.
		/// </summary>
		public ContainerQuantityModule()
		{
			InitializeComponent();
		}
	}
}
