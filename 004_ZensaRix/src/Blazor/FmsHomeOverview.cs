/*
 * Renders the farm HomeOverview page as a child component, passing on this component's Embedded
 * flag and both callbacks and fixing the footer tile page id to one constant.
 */
using Microsoft.AspNetCore.Components;

namespace ZensaRix.Blazor
{
    public class FmsHomeOverview : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sequence numbers 0 to 4 must stay unique and unchanged, because Blazor matches
            // render-tree frames between renders by these numbers.
            __builder.OpenComponent<NorraRel.Farm.Pages.HomeOverview>(0);
            __builder.AddComponentParameter(1, "Embedded", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Embedded));
            // Each callback is rewrapped with this component as receiver, so when the inner page
            // invokes it, Blazor re-renders this wrapper afterwards as it does for any callback
            // created this way.
            __builder.AddComponentParameter(2, "OnOpenActivity", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnOpenActivity)));
            __builder.AddComponentParameter(3, "OnOpenAwol", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnOpenAwol)));
            // The footer page id is a literal, so callers of this wrapper cannot change it.
            __builder.AddComponentParameter(4, "FooterTilePageId", (object)"fms-dashboard-overview");
            __builder.CloseComponent();
        }

        [Parameter]
        public bool Embedded { get; set; }

        [Parameter]
        public EventCallback OnOpenActivity { get; set; }

        [Parameter]
        public EventCallback OnOpenAwol { get; set; }
    }
}
