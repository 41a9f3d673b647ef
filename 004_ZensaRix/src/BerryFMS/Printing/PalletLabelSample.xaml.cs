/*
 * Code-behind for a user control whose layout is loaded from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BerryFMS.Printing;

public partial class PalletLabelSample : UserControl
{
	public PalletLabelSample()
	{
		this.InitializeComponent();
	}
}
