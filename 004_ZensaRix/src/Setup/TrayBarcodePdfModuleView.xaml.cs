using System.Windows.Controls;

namespace ZensaRix.Setup;

/// <summary>
/// Interaction logic for TrayBarcodePdfModuleView.xaml
/// </summary>
public partial class TrayBarcodePdfModuleView : UserControl
{
	/// <summary>
	/// Code-behind only wires up the XAML; state lives in TrayBarcodePdfModuleViewModel.
	/// </summary>
	public TrayBarcodePdfModuleView()
	{
		InitializeComponent();
	}
}
