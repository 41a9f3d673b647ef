/*
 * Code-behind for the punnet QR module view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ZensaRix.CommonViews;

namespace ZensaRix.Barcodes;

public partial class PunnetQRModule : UserControl
{
	public PunnetQRModule()
	{
		InitializeComponent();
	}
}
