/*
 * Renders the top-of-page hero: a copy column with an optional kicker, a title heading and an
 * optional subtitle, followed by an optional aside column. The h1 is always written, even when
 * Title keeps its empty default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class PageHero : ComponentBase
{
    [Parameter]
    public string? Kicker { get; set; }

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string? Subtitle { get; set; }

    [Parameter]
    public RenderFragment? Aside { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "section");
        __builder.AddAttribute(1, "class", "page-hero");
        __builder.AddAttribute(2, "b-mdv7wjxkqv");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "page-hero-copy");
        __builder.AddAttribute(5, "b-mdv7wjxkqv");
        if (!string.IsNullOrWhiteSpace(Kicker))
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "page-hero-kicker");
            __builder.AddAttribute(8, "b-mdv7wjxkqv");
            __builder.AddContent(9, Kicker);
            __builder.CloseElement();
        }

        __builder.OpenElement(10, "h1");
        __builder.AddAttribute(11, "b-mdv7wjxkqv");
        __builder.AddContent(12, Title);
        __builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(Subtitle))
        {
            __builder.OpenElement(13, "p");
            __builder.AddAttribute(14, "b-mdv7wjxkqv");
            __builder.AddContent(15, Subtitle);
            __builder.CloseElement();
        }

        // Closes the copy column before the aside, so the aside is a sibling of the copy inside
        // the section rather than nested within it.
        __builder.CloseElement();
        // Aside is tested only for null, so the aside div and its class are left out entirely when
        // no fragment is given.
        if (Aside is not null)
        {
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "page-hero-aside");
            __builder.AddAttribute(18, "b-mdv7wjxkqv");
            __builder.AddContent(19, Aside);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
