/*
 * Serves a page at /host-activity that reads nine optional query-string values and hands them
 * together to WorkSessionNavigation.ResolveTarget. The page passes the resolved target to
 * HostActivityContent as that component's only parameter and adds no markup of its own. Because
 * TargetSession is computed, a changed query string is resolved again on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorraRel.Work;
using NorraRel.Work.Navigation;

namespace NorraRel.Work.Pages
{
    [Microsoft.AspNetCore.Components.RouteAttribute("/host-activity")]
    public class HostActivity : ComponentBase
    {
        /// <summary>
        /// An absent query key leaves its property null, and all nine values reach ResolveTarget
        /// without checks here.
        /// </summary>
        [SupplyParameterFromQuery(Name = "organisation")]
        [Parameter]
        public string? OrganisationCode { get; set; }

        [SupplyParameterFromQuery(Name = "source-system")]
        [Parameter]
        public string? SourceSystem { get; set; }

        [SupplyParameterFromQuery(Name = "source-kind")]
        [Parameter]
        public string? SourceKind { get; set; }

        [SupplyParameterFromQuery(Name = "source-session")]
        [Parameter]
        public string? SourceSessionId { get; set; }

        [SupplyParameterFromQuery(Name = "work-date")]
        [Parameter]
        public string? WorkDate { get; set; }

        [SupplyParameterFromQuery(Name = "title")]
        [Parameter]
        public string? SessionTitle { get; set; }

        [SupplyParameterFromQuery(Name = "division")]
        [Parameter]
        public string? DivisionCode { get; set; }

        [SupplyParameterFromQuery(Name = "location")]
        [Parameter]
        public string? LocationId { get; set; }

        [SupplyParameterFromQuery(Name = "activity")]
        [Parameter]
        public string? ActivityId { get; set; }

        /// <summary>
        /// The target is recomputed on every read rather than cached, so it always uses the current
        /// parameter values.
        /// </summary>
        private WorkSessionNavigationTarget TargetSession =>
            WorkSessionNavigation.ResolveTarget(
                OrganisationCode,
                SourceSystem,
                SourceKind,
                SourceSessionId,
                WorkDate,
                SessionTitle,
                DivisionCode,
                LocationId,
                ActivityId);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0 and 1 are fixed constants so the renderer can match frames
            // between renders.
            builder.OpenComponent<HostActivityContent>(0);
            builder.AddComponentParameter(1, "TargetSession", TargetSession);
            builder.CloseComponent();
        }
    }
}
