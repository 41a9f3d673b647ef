using System.Windows.Controls;

namespace ZensaRix.People;

/// <summary>
/// Interaction logic for IdCardSquareFold.xaml
/// </summary>
public partial class IdCardSquareFold : UserControl
{
    /// <summary>
    /// Element names in the XAML must match the name constants in IdCardTool, because GetPage finds
    /// them by name and skips any that are missing.
    /// </summary>
    public IdCardSquareFold()
    {
        InitializeComponent();
    }
}
