using System.Windows.Controls;

namespace ZensaRix.People;

/// <summary>
/// Interaction logic for IdCardLandscape2.xaml
/// </summary>
public partial class IdCardLandscape2 : UserControl
{
    /// <summary>
    /// Element names in the XAML must match the name constants in IdCardTool, because GetPage finds
    /// them by name and skips any that are missing.
    /// </summary>
    public IdCardLandscape2()
    {
        InitializeComponent();
    }
}
