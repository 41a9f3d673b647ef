/*
 * Renders a fixed informational tile inside DashboardTile, with a short paragraph and three
 * labelled pills. It takes no parameters and injects no services, so its output never changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class SharedPatternsTile : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Design Direction");
        __builder.AddComponentParameter(2, "Title", "Tile System");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // Line breaks inside this markup reach the page as text, but HTML collapses them as
            // whitespace.
            __builder2.AddMarkupContent(4, "<p class=\"metric-copy\">\n        The shared shell now supports page metadata, zone-based tile composition, and module-owned pages without\n        forcing Farm UI back into the host app.\n    </p>\n    ");
            __builder2.AddMarkupContent(5, "<div class=\"pill-row\"><span class=\"metric-pill\">Shared pages</span>\n        <span class=\"metric-pill\">Module pages</span>\n        <span class=\"metric-pill\">Zone contributions</span></div>");
        }));
        __builder.CloseComponent();
    }
}
