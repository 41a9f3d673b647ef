/*
 * Holds fixed example data for a layout page (tab labels, mode labels and three list rows) plus
 * the current tab and mode selections, and the selected tab picks a placeholder description.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace NorraRel.Pages;

public partial class LayoutExamples : ComponentBase
{
    /// <summary>
    /// Labels must match the switch cases in SelectedTabCopy exactly, or that tab shows the default
    /// text.
    /// </summary>
    private static readonly IReadOnlyList<string> ExampleTabs =
    [
        "Overview",
        "Picker Trends",
        "Improvement",
        "Season Compare",
        "Picker Index"
    ];

    private static readonly IReadOnlyList<string> ExampleModes =
    [
        "Raw kg/hr",
        "Indexed",
        "Vs Average",
        "Z-score"
    ];

    private static readonly IReadOnlyList<ExampleListRow> ListRows =
    [
        new("Morning picking", "North block - 42 workers", "Live"),
        new("Quality review", "Pack shed - 6 checks", "Queued"),
        new("Export workbook", "Current filtered rows", "Ready")
    ];

    /// <summary>
    /// Both start at the first entry of their lists, so the first render has a valid selection.
    /// </summary>
    private string selectedTab = "Overview";
    private string selectedMode = "Raw kg/hr";

    /// <summary>
    /// Any tab not listed here, "Overview" included, gets the default text.
    /// </summary>
    private string SelectedTabCopy => selectedTab switch
    {
        "Picker Trends" => "Selected picker charts and chart mode chips belong here.",
        "Improvement" => "Mover classifications and quadrant charts belong here.",
        "Season Compare" => "Cross-season comparisons appear here when enough data is synced.",
        "Picker Index" => "Dense picker tables and sparklines belong here.",
        _ => "Default high-signal charts and compact summary context belong here."
    };

    private sealed record ExampleListRow(string Title, string Meta, string Value);
}
