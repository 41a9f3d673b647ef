/*
 * Renders a WorkspaceStartupGate whose child content is the Routes component, so the app's routing
 * output appears only where and when the gate renders its child content.
 */
using NorraRel.Startup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace NorraRel
{
    public class NorraRelAppHost : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WorkspaceStartupGate>(0);
            // The cast to RenderFragment is needed because a bare lambda cannot be passed as an
            // attribute value.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<Routes>(2);
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
