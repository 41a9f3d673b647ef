/*
 * Code-behind for the QR code card view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Barcodes;

public partial class QRCodeCard : UserControl
{
	public QRCodeCard()
	{
		InitializeComponent();
	}
}
