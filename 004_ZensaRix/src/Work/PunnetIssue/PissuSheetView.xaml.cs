using System.Windows.Controls;

namespace ZensaRix.Work.PunnetIssue;

using System.Windows;
using Yummy.Client.UI;

/// <summary> Interaction logic for PIssuSheetView.xaml </summary>
public partial class PissuSheetView : UserControl
{
	public PissuSheetView()
	{
		this.InitializeComponent();
	}

	// This event handler will move the contents of headerPanel
	// by an amount that offsets the way its item container
	// scrolls. By applying a negative thickness to the left
	// side of its margin hides one just of its own content,
	// effectively moving its effective X offset to the same
	// degree that dataChart scrolls. This allows the headerPanel
	// to behave as though it were synched with the relative
	// position of the item container.
	private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		// Shifting the header left by the list's horizontal offset keeps the header columns lined
		// up with the scrolled rows; vertical scrolling leaves the header fixed.
		this.headerPanel.Margin =
			new(-e.HorizontalOffset, 0, 0, 0);
	}
}    
