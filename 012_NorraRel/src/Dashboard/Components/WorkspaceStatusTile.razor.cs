/*
 * Renders a dashboard tile that summarises the workspace session: the display name or "Signed
 * out", the session's status message, a pill naming the sign-in flow, and a "Working" pill while
 * the session is busy. Every value is read from IWorkspaceSession at render time, and the tile
 * subscribes to no change events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorraRel.Services;

namespace NorraRel.Dashboard.Components;

public class WorkspaceStatusTile : ComponentBase
{
    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Shared Tile");
        __builder.AddComponentParameter(2, "Title", "Session");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "metric-value");
            // DisplayName is used only when signed in. When signed out, the fixed text appears
            // whatever DisplayName holds.
            __builder2.AddContent(6, WorkspaceSession.IsSignedIn ? WorkspaceSession.DisplayName : "Signed out");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(7, "\n    ");
            __builder2.OpenElement(8, "p");
            __builder2.AddAttribute(9, "class", "metric-copy");
            // StatusMessage is shown in both the signed-in and the signed-out state.
            __builder2.AddContent(10, WorkspaceSession.StatusMessage);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(11, "\n    ");
            __builder2.OpenElement(12, "div");
            __builder2.AddAttribute(13, "class", "pill-row");
            __builder2.OpenElement(14, "span");
            __builder2.AddAttribute(15, "class", "metric-pill");
            // Exactly one flow pill appears: the credential label when SupportsCredentialSignIn is
            // true, and the browser label otherwise.
            __builder2.AddContent(16, WorkspaceSession.SupportsCredentialSignIn ? "Credential flow" : "Browser flow");
            __builder2.CloseElement();
            // The "Working" pill is added next to the flow pill only while IsBusy is true.
            if (WorkspaceSession.IsBusy)
            {
                __builder2.AddMarkupContent(17, "<span class=\"metric-pill\">Working</span>");
            }

            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
