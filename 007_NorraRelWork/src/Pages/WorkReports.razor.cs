/*
 * Serves a page at /work-reports that renders WorkReportsContent with no parameters and adds no
 * markup of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Work.Pages
{
    [Microsoft.AspNetCore.Components.RouteAttribute("/work-reports")]
    public class WorkReports : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WorkReportsContent>(0);
            builder.CloseComponent();
        }
    }
}
