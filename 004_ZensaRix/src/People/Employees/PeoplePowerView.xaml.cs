using System.Windows.Controls;

namespace ZensaRix.People.Employees;
/// <summary>
/// Interaction logic for PeoplePowerView.xaml
/// </summary>
public partial class PeoplePowerView : UserControl
{
    /// <summary>
    /// Code-behind only; the layout is built in XAML.
    /// </summary>
    public PeoplePowerView()
    {
        InitializeComponent();
    }
}
