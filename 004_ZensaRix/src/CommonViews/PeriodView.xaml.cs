using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.CommonViews;

/// <summary>
/// Interaction logic for PeriodView.xaml
/// </summary>
public partial class PeriodView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; the period logic and commands live in PeriodViewModel.
    /// </summary>
    public PeriodView()
    {
        InitializeComponent();
    }
}
