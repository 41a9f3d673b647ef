using System.Windows.Controls;
using Yummy.List;
using Yummy.Central;
using System.Windows;
using Yummy.Work;

namespace ZensaRix.Performance.Pack;
public partial class DailyPunnetFunctionsView : UserControl {
    public DailyPunnetFunctionsView() {
        InitializeComponent();
    }

    /// <summary>
    /// The header is not inside the ScrollViewer, so a negative left margin equal to the horizontal
    /// offset keeps its columns over the sheet list; a 120 pixel scroll gives a margin of -120.
    /// </summary>
    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
        // Shift header panel left by the exact horizontal offset of the ScrollViewer
        headerPanel.Margin = new Thickness(-e.HorizontalOffset, 0, 0, 0);
    }
}
