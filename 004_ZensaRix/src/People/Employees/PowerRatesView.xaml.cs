using System.Windows.Controls;

namespace ZensaRix.People.Employees;

/// <summary>
/// Interaction logic for PowerRatesView.xaml
/// </summary>
public partial class PowerRatesView : UserControl
{
    /// <summary>
    /// Code-behind only; the grid is defined in XAML.
    /// </summary>
    public PowerRatesView()
    {
        InitializeComponent();
    }
}
