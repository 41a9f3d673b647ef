using System.Windows;
using System.Windows.Controls;
using Yummy.Types;

namespace ZensaRix.Performance;

/// <summary>
/// Interaction logic for PerfPageView.xaml
/// </summary>
public partial class PerfPageView : UserControl
{
    public PerfPageView()
    {
        InitializeComponent();
    }

    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Selects the first mini action tab when nothing is selected yet, so the ranking zone opens
    /// with one shown.
    /// </summary>
    private void miniActionZone_Loaded(object sender, RoutedEventArgs e)
    {
        // An existing selection is kept, for example after the tab control is unloaded and loaded
        // again.
        if (miniActionZone.SelectedItem is not null)
            return;

        try
        {
            miniActionZone.SelectedIndex = 0;
        }
        catch
        {
            // Keep the unselected state when no tab can be selected.
        }
    }
}
