namespace NorraRel.Layout
{
    public partial class NavMenu : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "top-row ps-3 navbar navbar-dark");
            __builder.AddAttribute(2, "b-9vynh47e1v");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container-fluid");
            __builder.AddAttribute(5, "b-9vynh47e1v");
            __builder.OpenElement(6, "a");
            __builder.AddAttribute(7, "class", "navbar-brand");
            __builder.AddAttribute(8, "href");
            __builder.AddAttribute(9, "b-9vynh47e1v");
            __builder.AddMarkupContent(10, "<span class=\"navbar-brand-icon\" aria-hidden=\"true\" b-9vynh47e1v></span>\n            ");
            __builder.OpenElement(11, "span");
            __builder.AddAttribute(12, "b-9vynh47e1v");
            __builder.AddContent(13, ShellOptions.BrandName);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\n\n<input type=\"checkbox\" title=\"Navigation menu\" class=\"navbar-toggler\" b-9vynh47e1v>\n\n");
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "nav-scrollable");
            __builder.AddAttribute(17, "onclick", "document.querySelector('.navbar-toggler').click()");
            __builder.AddAttribute(18, "b-9vynh47e1v");
            __builder.OpenElement(19, "nav");
            __builder.AddAttribute(20, "class", "nav flex-column");
            __builder.AddAttribute(21, "b-9vynh47e1v");
            foreach (var section in GetSections())
            {
                __builder.OpenElement(22, "div");
                __builder.AddAttribute(23, "class", "nav-section");
                __builder.AddAttribute(24, "b-9vynh47e1v");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "nav-section-label px-3");
                __builder.AddAttribute(27, "b-9vynh47e1v");
                __builder.AddContent(28, section.Key);
                __builder.CloseElement();
                foreach (var screenDefinition in section)
                {
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "nav-item px-3");
                    __builder.AddAttribute(31, "b-9vynh47e1v");
                    __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.NavLink>(32);
                    __builder.AddComponentParameter(33, "class", "nav-link");
                    __builder.AddComponentParameter(34, "href", TrimLeadingSlash(screenDefinition.Route));
                    __builder.AddComponentParameter(35, "Match", screenDefinition.Route == "/"
                        ? global::Microsoft.AspNetCore.Components.Routing.NavLinkMatch.All
                        : global::Microsoft.AspNetCore.Components.Routing.NavLinkMatch.Prefix);
                    __builder.AddAttribute(36, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(37, "span");
                        __builder3.AddAttribute(38, "class", "nav-badge");
                        __builder3.AddAttribute(39, "aria-hidden", "true");
                        __builder3.AddAttribute(40, "b-9vynh47e1v");
                        __builder3.AddContent(41, GetBadge(screenDefinition));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(42, "\n                            ");
                        __builder3.AddContent(43, screenDefinition.NavLabel);
                    }
                    ));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
