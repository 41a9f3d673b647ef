/*
 * Renders a fixed heading and apology message as raw markup inside MainLayout at /not-found;
 * Routes names this type as the router's NotFoundPage.
 */
using NorraRel.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Pages
{
    [Layout(typeof(MainLayout))]
    [Route("/not-found")]
    public class NotFound : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Not Found</h3>\n");
            builder.AddMarkupContent(1, "<p>Sorry, the content you are looking for does not exist.</p>");
        }
    }
}
