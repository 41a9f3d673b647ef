namespace NorraRel.Farm.Charts.PickingPerformance;

/// <summary>
/// Describes the visible mode of the picker performance chart.
/// </summary>
public enum PickerChartMode
{
    /// <summary>Show all pickers as comparable lines.</summary>
    AllLines,

    /// <summary>Show all pickers with the selected picker emphasized.</summary>
    HighlightSelected,

    /// <summary>Show all picker events as unconnected points.</summary>
    PointCloud,

    /// <summary>Show all picker events grouped into density bubbles.</summary>
    DensityBubbles,

    /// <summary>Show all pickers smoothed with a moving average.</summary>
    MovingAverage,

    /// <summary>Show only the selected picker as a line.</summary>
    SelectedLine,
}
