using System.Windows.Controls;

namespace ZensaRix.Performance.Track;

/// <summary>
/// The performance screen's cage tracking page; its view model is TrackViewModel.
/// </summary>
public partial class TrackView : UserControl
{
    public TrackView()
    {
        InitializeComponent();
    }
}
