using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{
	/// <summary>
	/// Interaction logic for BarcodeView.xaml
	/// </summary>
	public partial class BarcodeView : UserControl
	{
		/// <summary>
		/// Presents the barcode screen; its data context is expected to be BarcodeViewModel.
		/// </summary>
		public BarcodeView()
		{
			InitializeComponent();
		}
	}
}
