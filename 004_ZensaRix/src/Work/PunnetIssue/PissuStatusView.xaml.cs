/*
 * Code-behind for a status view that only initialises its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Work.PunnetIssue;

public partial class PissuStatusView : UserControl
{
	public PissuStatusView()
	{
		InitializeComponent();
	}
}
