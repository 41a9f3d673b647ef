/*
 * Renders a contrast tile that points the user at the next setup step. It picks the heading, copy,
 * link text and link target from two pieces of shared state: whether the workspace session is
 * signed in, and whether an organisation is selected. The four Resolve methods share one three-way
 * decision, so the parts agree: signed out leads to sign-in, signed in without an organisation
 * leads to choosing one, and otherwise the workspace is ready. The component subscribes to no
 * change events, so it shows new state only when it renders again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using NorraRel.Services;

namespace NorraRel.Dashboard.Components;

public class NextStepTile : ComponentBase
{
    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Shared Tile");
        __builder.AddComponentParameter(2, "Title", "Next Step");
        __builder.AddComponentParameter(3, "ToneClass", "dashboard-tile-contrast");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "metric-value");
            __builder2.AddContent(7, ResolveHeading());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(8, "\n    ");
            __builder2.OpenElement(9, "p");
            __builder2.AddAttribute(10, "class", "metric-copy");
            __builder2.AddContent(11, ResolveCopy());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(12, "\n    ");
            __builder2.OpenElement(13, "div");
            __builder2.AddAttribute(14, "class", "action-row");
            __builder2.OpenComponent<NavLink>(15);
            __builder2.AddComponentParameter(16, "class", "tile-link");
            __builder2.AddComponentParameter(17, "href", ResolveHref());
            __builder2.AddAttribute(18, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(19, ResolveAction());
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Sign-in is tested before the organisation, so an organisation still selected while signed
    /// out is ignored and the tile asks the user to sign in.
    /// </summary>
    private string ResolveHeading()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "Sign in";
        }

        return OrganisationSelection.Current is null
            ? "Choose an organisation"
            : "Open the workspace";
    }

    private string ResolveCopy()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "Start the host-specific sign-in flow before loading module pages and dashboard queries.";
        }

        return OrganisationSelection.Current is null
            ? "Load and choose an organisation so shared and Farm modules can light up."
            : "The shell is ready. Shared tiles and Farm tiles can now compose the page together.";
    }

    /// <summary>
    /// Link text for the NavLink. Its three cases match the routes in ResolveHref one for one.
    /// </summary>
    private string ResolveAction()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "Open Sign In";
        }

        return OrganisationSelection.Current is null
            ? "Open Organisations"
            : "Refresh Workspace";
    }

    /// <summary>
    /// Example: signed in with no current organisation returns "/organisations", matching the "Open
    /// Organisations" text from ResolveAction. Once an organisation is chosen, the link goes to
    /// "/".
    /// </summary>
    private string ResolveHref()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            return "/login";
        }

        return OrganisationSelection.Current is null
            ? "/organisations"
            : "/";
    }
}
