/*
 * Renders a release-notes panel for the current FMS version, loaded once at initialisation through
 * the injected FmsReleaseNotesService. Until the lookup finishes, and whenever it yields null, the
 * component renders nothing. The panel shows a version heading, an optional cute name and summary,
 * and at most four sections, each a bold title with an optional body.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using ZensaRix.Blazor;

namespace ZensaRix.Blazor
{
    public class FmsReleaseNotesTile : ComponentBase
    {
        /// <summary>
        /// Null both before OnInitializedAsync completes and when the service has no notes;
        /// BuildRenderTree checks it before emitting anything.
        /// </summary>
        private FmsReleaseNotesViewModel? releaseNotes;

        [Inject]
        private FmsReleaseNotesService? ReleaseNotesService { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (releaseNotes is not null)
            {
                __builder.OpenElement(0, "section");
                __builder.AddAttribute(1, "class", "fms-release-notes-panel");
                __builder.AddAttribute(2, "aria-label", "FMS release notes");
                __builder.AddAttribute(3, "b-zrwedijhg2");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "fms-release-notes-heading");
                __builder.AddAttribute(6, "b-zrwedijhg2");
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "b-zrwedijhg2");
                // The kicker text never changes, so it is added as one fixed markup block instead
                // of element by element.
                __builder.AddMarkupContent(9, "<div class=\"fms-release-kicker\" b-zrwedijhg2>What\'s new</div>\n                ");
                __builder.OpenElement(10, "h2");
                __builder.AddAttribute(11, "b-zrwedijhg2");
                __builder.AddContent(12, "FMS v");
                // The version follows the literal "FMS v", so a Version of "2.3" renders as "FMS
                // v2.3" and an empty one as just "FMS v".
                __builder.AddContent(13, releaseNotes.Version);
                __builder.CloseElement();
                __builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(releaseNotes.CuteName))
                {
                    __builder.OpenElement(14, "span");
                    __builder.AddAttribute(15, "class", "fms-release-cute-name");
                    __builder.AddAttribute(16, "b-zrwedijhg2");
                    __builder.AddContent(17, releaseNotes.CuteName);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(releaseNotes.Summary))
                {
                    __builder.OpenElement(18, "p");
                    __builder.AddAttribute(19, "class", "fms-release-summary");
                    __builder.AddAttribute(20, "b-zrwedijhg2");
                    __builder.AddContent(21, releaseNotes.Summary);
                    __builder.CloseElement();
                }
                if (releaseNotes.Sections.Count > 0)
                {
                    __builder.OpenElement(22, "ul");
                    __builder.AddAttribute(23, "class", "fms-release-section-list");
                    __builder.AddAttribute(24, "b-zrwedijhg2");
                    // Only the first four sections are shown even if the service returns more;
                    // sequence numbers 25 to 32 are reused on each loop pass, which Blazor accepts
                    // for repeated content.
                    foreach (var section in releaseNotes.Sections.Take(4))
                    {
                        __builder.OpenElement(25, "li");
                        __builder.AddAttribute(26, "b-zrwedijhg2");
                        __builder.OpenElement(27, "strong");
                        __builder.AddAttribute(28, "b-zrwedijhg2");
                        __builder.AddContent(29, section.Title);
                        __builder.CloseElement();
                        // The title element is always emitted, even empty, because the service
                        // keeps sections that have only a body.
                        if (!string.IsNullOrWhiteSpace(section.Body))
                        {
                            __builder.OpenElement(30, "span");
                            __builder.AddAttribute(31, "b-zrwedijhg2");
                            __builder.AddContent(32, section.Body);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        }

        /// <summary>
        /// Blazor renders once before this await completes and again after it, so the panel appears
        /// only once the lookup has ended.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            releaseNotes = await ReleaseNotesService!.GetCurrentVersionNotesAsync();
        }
    }
}
