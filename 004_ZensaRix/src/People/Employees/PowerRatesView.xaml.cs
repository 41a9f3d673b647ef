using System.Windows.Controls;

namespace ZensaRix.People.Employees;

/// <summary>
/// Interaction logic for PowerRatesView.xaml
/// </summary>
public partial class PowerRatesView : UserControl
{
    /// <summary>
    /// The grid is defined in XAML; its selected rows are the batch that the level, basis and custom
    /// rate actions change.
    /// </summary>
    public PowerRatesView()
    {
        InitializeComponent();
        payVarsGrid.SelectionChanged += (_, _) => (DataContext as PowerRatesViewModel)?.EmployeesSelectedCommand.Execute(payVarsGrid.SelectedItems);
    }
}
