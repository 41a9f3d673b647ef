using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Setup;

/// <summary>
/// Interaction logic for TrayDefinitionEditView.xaml
/// </summary>
public partial class TrayDefinitionEditView : UserControl
{
	/// <summary>
	/// Code-behind only wires up the XAML.
	/// </summary>
	public TrayDefinitionEditView()
	{
		InitializeComponent();
	}
}
