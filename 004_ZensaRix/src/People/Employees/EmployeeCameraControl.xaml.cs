using System.Windows.Controls;

namespace ZensaRix.People.Employees;

/// <summary>
/// Interaction logic for EmployeeCameraControl.xaml
/// </summary>
public partial class EmployeeCameraControl : UserControl
{
    /// <summary>
    /// Only loads the XAML layout with the preview, photo and camera buttons.
    /// </summary>
    public EmployeeCameraControl()
    {
        InitializeComponent();
    }
}
