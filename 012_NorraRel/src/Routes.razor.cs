/*
 * Builds the app's Router: pages come from MainLayout's assembly plus the module catalog's route
 * assemblies, a matched route renders through RouteView with MainLayout as default layout, and
 * focus then moves to the first h1 element; unmatched routes show Pages.NotFound.
 */
using NorraRel.Dashboard.Services;
using NorraRel.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorraRel
{
    public class Routes : ComponentBase
    {
        // Module catalog that aggregates the route assemblies from all embedded
        // modules; Routes picks them up without any further edits here.
        [Inject] private NorraRelModuleCatalog ModuleCatalog { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddComponentParameter(1, "AppAssembly", typeof(MainLayout).Assembly);
            // The catalog's RouteAssemblies are read on each render and let Router find pages
            // outside the app assembly.
            builder.AddComponentParameter(2, "AdditionalAssemblies", ModuleCatalog.RouteAssemblies);
            builder.AddComponentParameter(3, "NotFoundPage", typeof(Pages.NotFound));
            // Given the matched RouteData, this returns a fragment that renders the page and then
            // the focus helper.
            builder.AddAttribute(4, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
            {
                // Sequence numbers stay fixed literals so Blazor's diff can match frames across
                // renders.
                foundBuilder.OpenComponent<RouteView>(5);
                foundBuilder.AddComponentParameter(6, "RouteData", routeData);
                foundBuilder.AddComponentParameter(7, "DefaultLayout", typeof(MainLayout));
                foundBuilder.CloseComponent();
                foundBuilder.AddMarkupContent(8, "\n        ");
                foundBuilder.OpenComponent<FocusOnNavigate>(9);
                foundBuilder.AddComponentParameter(10, "RouteData", routeData);
                foundBuilder.AddComponentParameter(11, "Selector", "h1");
                foundBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
