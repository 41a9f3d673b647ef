/*
 * Blazor components that build dashboard markup directly in render trees: state cards, summary
 * bars and stats, tab chips and their bar, a theme toolbar, and tile grids and zones. Most of them
 * only read their parameters, add CSS classes by condition, and leave out optional elements when a
 * string is null, empty or whitespace. ThemeToolbar draws its buttons from an injected theme
 * service and forwards clicks to it. It subscribes to the service's Changed event in OnInitialized
 * and unsubscribes in Dispose, re-rendering through InvokeAsync. TileZone asks the module catalog
 * for the tiles visible on its page and zone under the current context. It wraps them in a
 * TileGrid and renders each one through DynamicComponent, keyed by tile id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Theming;

namespace NorraRel.Dashboard.Components;

public class StateCard : ComponentBase
{
    [Parameter] public string? Copy { get; set; }
    [Parameter] public string? ActionHref { get; set; }
    [Parameter] public string? ActionLabel { get; set; }
    [Parameter] public bool Contrast { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string Title { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // A null operand concatenates as empty, so without Contrast the class is "state-card "
        // with a trailing space.
        __builder.AddAttribute(1, "class", "state-card " + (Contrast ? "state-card-contrast" : null));
        __builder.AddAttribute(2, "b-44lfw8cehx");
        __builder.OpenElement(3, "h2");
        __builder.AddAttribute(4, "b-44lfw8cehx");
        __builder.AddContent(5, Title);
        __builder.CloseElement();
        // The paragraph is skipped when Copy is null, empty or whitespace only.
        if (!string.IsNullOrWhiteSpace(Copy))
        {
            __builder.OpenElement(6, "p");
            __builder.AddAttribute(7, "b-44lfw8cehx");
            __builder.AddContent(8, Copy);
            __builder.CloseElement();
        }
        if (ChildContent != null)
        {
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "state-card-body");
            __builder.AddAttribute(11, "b-44lfw8cehx");
            __builder.AddContent(12, ChildContent);
            __builder.CloseElement();
        }
        // The link needs both a non-blank href and a non-blank label; if only one is set, no link
        // is rendered at all.
        if (!string.IsNullOrWhiteSpace(ActionHref) && !string.IsNullOrWhiteSpace(ActionLabel))
        {
            // NavLink renders an anchor and adds its active class when the href matches the
            // current location.
            __builder.OpenComponent<NavLink>(13);
            __builder.AddComponentParameter(14, "class", "state-card-link");
            __builder.AddComponentParameter(15, "href", ActionHref);
            // The label reaches NavLink as its ChildContent fragment, not as an attribute.
            __builder.AddAttribute(16, "ChildContent", (RenderFragment)delegate(RenderTreeBuilder __builder2)
            {
                __builder2.AddContent(17, ActionLabel);
            });
            __builder.CloseComponent();
        }
        __builder.CloseElement();
    }
}
public class SummaryBar : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? Class { get; set; }
    /// <summary>
    /// This default is used when the caller gives no label for screen readers.
    /// </summary>
    [Parameter] public string AriaLabel { get; set; } = "Summary";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Class is appended without a whitespace check, so a null Class leaves "summary-bar " with
        // a trailing space.
        __builder.AddAttribute(1, "class", "summary-bar " + Class);
        __builder.AddAttribute(2, "aria-label", AriaLabel);
        __builder.AddAttribute(3, "b-q7p88ngund");
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
public class SummaryBarItem : ComponentBase
{
    [Parameter] public string? Value { get; set; }
    [Parameter] public string? Detail { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public string Label { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "span");
        __builder.AddAttribute(1, "class", "summary-bar-item " + Class);
        __builder.AddAttribute(2, "b-5x2dcxzq7w");
        __builder.OpenElement(3, "strong");
        __builder.AddAttribute(4, "b-5x2dcxzq7w");
        __builder.AddContent(5, Label);
        __builder.CloseElement();
        // Value and Detail are each optional, but the strong Label is always rendered, even when
        // it is empty.
        if (!string.IsNullOrWhiteSpace(Value))
        {
            __builder.OpenElement(6, "span");
            __builder.AddAttribute(7, "b-5x2dcxzq7w");
            __builder.AddContent(8, Value);
            __builder.CloseElement();
        }
        if (!string.IsNullOrWhiteSpace(Detail))
        {
            __builder.OpenElement(9, "em");
            __builder.AddAttribute(10, "b-5x2dcxzq7w");
            __builder.AddContent(11, Detail);
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
public class SummaryStat : ComponentBase
{
    [Parameter] public string? Caption { get; set; }
    [Parameter] public string Label { get; set; } = string.Empty;
    /// <summary>
    /// Unlike Caption, Value is always rendered, so an empty value still produces an empty value
    /// div.
    /// </summary>
    [Parameter] public string Value { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "summary-stat");
        __builder.AddAttribute(2, "b-8up5oocttx");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "summary-stat-label");
        __builder.AddAttribute(5, "b-8up5oocttx");
        __builder.AddContent(6, Label);
        __builder.CloseElement();
        __builder.AddMarkupContent(7, "\n    ");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "summary-stat-value");
        __builder.AddAttribute(10, "b-8up5oocttx");
        __builder.AddContent(11, Value);
        __builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(Caption))
        {
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "summary-stat-caption");
            __builder.AddAttribute(14, "b-8up5oocttx");
            __builder.AddContent(15, Caption);
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
public class SummaryStrip : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "summary-strip");
        __builder.AddAttribute(2, "b-6gptfv8sdd");
        __builder.AddContent(3, ChildContent);
        __builder.CloseElement();
    }
}
public class TabChip : ComponentBase
{
    [Parameter] public string? Href { get; set; }
    [Parameter] public bool IsActive { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public NavLinkMatch Match { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public string Label { get; set; } = string.Empty;

    /// <summary>
    /// Each read returns a new delegate, and ChildContent wins over Label. The two branches use
    /// different sequence numbers so that the diff can tell them apart.
    /// </summary>
    private RenderFragment ChildContentOrLabel
    {
        get
        {
            return delegate(RenderTreeBuilder builder)
            {
                if (ChildContent != null)
                {
                    builder.AddContent(0, ChildContent);
                }
                else
                {
                    builder.AddContent(1, Label);
                }
            };
        }
    }

    /// <summary>
    /// Example: IsActive true, Disabled false and Class "wide" give "tab-chip tab-chip-active
    /// wide". A blank Class adds nothing, so no trailing space appears.
    /// </summary>
    private string CssClass
    {
        get
        {
            string activeClass = (IsActive ? " tab-chip-active" : string.Empty);
            string disabledClass = (Disabled ? " tab-chip-disabled" : string.Empty);
            string extraClass = (string.IsNullOrWhiteSpace(Class) ? string.Empty : (" " + Class));
            return "tab-chip" + activeClass + disabledClass + extraClass;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A non-blank Href renders a NavLink, and anything else renders a button. OnClick and the
        // real disabled attribute only take effect on the button. In the NavLink branch, Disabled
        // only adds its CSS class.
        if (!string.IsNullOrWhiteSpace(Href))
        {
            __builder.OpenComponent<NavLink>(0);
            __builder.AddComponentParameter(1, "class", CssClass);
            __builder.AddComponentParameter(2, "href", Href);
            // The Match parameter decides how NavLink compares its href with the current URL, for
            // example by prefix or by the whole path.
            __builder.AddComponentParameter(3, "Match", RuntimeHelpers.TypeCheck<NavLinkMatch>(Match));
            // When the chip is inactive the value is null, and Blazor then leaves the attribute
            // out.
            __builder.AddComponentParameter(4, "aria-current", ((!IsActive) ? null : "page"));
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)delegate(RenderTreeBuilder __builder2)
            {
                __builder2.AddContent(6, ChildContentOrLabel);
            });
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenElement(7, "button");
            __builder.AddAttribute(8, "type", "button");
            __builder.AddAttribute(9, "class", CssClass);
            // Blazor renders a boolean attribute only when it is true, so an enabled chip has no
            // disabled attribute.
            __builder.AddAttribute(10, "disabled", Disabled);
            // bool.ToString gives "True" or "False", so it is lowercased to the "true" or "false"
            // that ARIA expects.
            __builder.AddAttribute(11, "aria-selected", IsActive.ToString().ToLowerInvariant());
            // Passing this as the receiver makes the chip re-render after the handler runs. An
            // unset OnClick does nothing.
            __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            __builder.AddAttribute(13, "b-w0se8gsb0r");
            __builder.AddContent(14, ChildContentOrLabel);
            __builder.CloseElement();
        }
    }
}
public class TabChipBar : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? Class { get; set; }
    /// <summary>
    /// This default labels the nav landmark when the caller supplies no label.
    /// </summary>
    [Parameter] public string AriaLabel { get; set; } = "Pages";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "nav");
        __builder.AddAttribute(1, "class", "tab-chip-bar " + Class);
        __builder.AddAttribute(2, "aria-label", AriaLabel);
        __builder.AddAttribute(3, "b-ycuw3s9hvu");
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
public class ThemeToolbar : ComponentBase, IDisposable
{
    /// <summary>
    /// The null! only satisfies nullability. The property is set by injection before any render.
    /// </summary>
    [Inject] private WorkspaceThemeService ThemeService { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "theme-toolbar");
        __builder.AddAttribute(2, "aria-label", "Theme controls");
        __builder.AddAttribute(3, "b-kj4rfzm8ri");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "theme-toolbar-group theme-toolbar-themes");
        __builder.AddAttribute(6, "b-kj4rfzm8ri");
        // Each theme gets one button, in the order of ThemeService.Themes. A button gets the
        // active class only when its key equals the current theme's key.
        using (IEnumerator<WorkspaceThemeDefinition> enumerator = ThemeService.Themes.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                WorkspaceThemeDefinition theme = enumerator.Current;
                __builder.OpenElement(7, "button");
                __builder.AddAttribute(8, "class", "theme-option " + ((ThemeService.CurrentTheme.Key != theme.Key) ? null : "theme-option-active"));
                // The preview background and the icon value are passed as CSS custom properties,
                // which the stylesheet reads to draw the swatch.
                __builder.AddAttribute(9, "style", "--theme-option-preview:" + theme.PreviewBackground + "; --theme-option-icon:" + theme.AccentIconCssValue + ";");
                // The lambda captures the loop-local theme variable, so each button selects its
                // own key and not the last one.
                __builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectThemeAsync(theme.Key)));
                __builder.AddAttribute(11, "type", "button");
                __builder.AddAttribute(12, "b-kj4rfzm8ri");
                __builder.AddMarkupContent(13, "<span class=\"theme-option-preview\" b-kj4rfzm8ri></span>\n                ");
                __builder.OpenElement(14, "span");
                __builder.AddAttribute(15, "class", "theme-option-label");
                __builder.AddAttribute(16, "b-kj4rfzm8ri");
                __builder.AddContent(17, theme.Label);
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(18, "\n\n    ");
        __builder.OpenElement(19, "button");
        __builder.AddAttribute(20, "class", "theme-mode-button");
        // A bool value makes Blazor render aria-pressed only in dark mode and leave it out
        // otherwise.
        __builder.AddAttribute(21, "aria-pressed", ThemeService.CurrentMode == ThemeMode.Dark);
        // The title names the mode that a click will switch to, which is the opposite of the
        // current one.
        __builder.AddAttribute(22, "title", "Switch to " + ((ThemeService.CurrentMode == ThemeMode.Dark) ? "light" : "dark") + " mode");
        __builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleModeAsync));
        __builder.AddAttribute(24, "type", "button");
        __builder.AddAttribute(25, "b-kj4rfzm8ri");
        __builder.AddMarkupContent(26, "<span class=\"theme-mode-icon\" b-kj4rfzm8ri></span>\n        ");
        __builder.OpenElement(27, "span");
        __builder.AddAttribute(28, "b-kj4rfzm8ri");
        __builder.AddContent(29, (ThemeService.CurrentMode == ThemeMode.Dark) ? "Dark" : "Light");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// This subscription pairs with the one in Dispose. If it is not removed, the service keeps a
    /// reference to the disposed component and keeps calling it.
    /// </summary>
    protected override void OnInitialized()
    {
        ThemeService.Changed += HandleChanged;
    }

    /// <summary>
    /// The service task is returned so that the EventCallback awaits it and re-renders after it
    /// finishes.
    /// </summary>
    private Task SelectThemeAsync(string themeKey)
    {
        return ThemeService.SetThemeAsync(themeKey);
    }

    private Task ToggleModeAsync()
    {
        return ThemeService.ToggleModeAsync();
    }

    private void HandleChanged()
    {
        // The Changed event may be raised outside the component's dispatcher, so the re-render is
        // marshalled through InvokeAsync and not called directly.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        ThemeService.Changed -= HandleChanged;
    }
}
public class TileGrid : ComponentBase
{
    [Parameter] public bool Compact { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // With Compact false the class is "tile-grid " with a trailing space.
        __builder.AddAttribute(1, "class", "tile-grid " + (Compact ? "tile-grid-compact" : null));
        __builder.AddAttribute(2, "b-1w1mqn17vi");
        __builder.AddContent(3, ChildContent);
        __builder.CloseElement();
    }
}
public class TileZone : ComponentBase
{
    [Parameter] public string PageId { get; set; } = string.Empty;

    [Parameter] public string Zone { get; set; } = string.Empty;

    [Parameter] public bool Compact { get; set; }

    [Inject] private NorraRel.Dashboard.Services.NorraRelModuleCatalog ModuleCatalog { get; set; } = null!;

    [Inject] private NorraRel.Dashboard.Services.NorraRelContextAccessor ContextAccessor { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The visible tiles are queried on every render, so they follow the current sign-in and
        // organisation context at that moment.
        IReadOnlyList<NorraRel.Dashboard.Contracts.RazorTileDefinition> tiles = ModuleCatalog.GetVisibleTiles(PageId, Zone, ContextAccessor.GetCurrent());

        // An empty zone renders nothing, not even an empty TileGrid.
        if (tiles.Count > 0)
        {
            __builder.OpenComponent<TileGrid>(0);
            __builder.AddComponentParameter(1, "Compact", RuntimeHelpers.TypeCheck(Compact));
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
            {
                foreach (var tile in tiles)
                {
                    __builder2.OpenElement(3, "div");
                    __builder2.AddAttribute(4, "class", "tile-zone-item " + GetSizeClass(tile.Size));
                    __builder2.AddAttribute(5, "b-ze98hnucxf");
                    // Keying by tile Id keeps each tile's component instance across re-renders
                    // when tiles are added, removed or reordered. Ids must be unique within the
                    // zone, because Blazor rejects duplicate keys among siblings.
                    __builder2.SetKey(tile.Id);

                    // DynamicComponent creates the tile's component type without passing it any
                    // parameters.
                    __builder2.OpenComponent<DynamicComponent>(6);
                    __builder2.AddComponentParameter(7, "Type", RuntimeHelpers.TypeCheck(tile.ComponentType));
                    __builder2.CloseComponent();

                    __builder2.CloseElement();
                }
            }));
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wide and Full have their own classes. Any other size value falls back to the standard class.
    /// </summary>
    private static string GetSizeClass(NorraRel.Dashboard.Contracts.RazorTileSize size)
    {
        return size switch
        {
            NorraRel.Dashboard.Contracts.RazorTileSize.Wide => "tile-zone-wide",
            NorraRel.Dashboard.Contracts.RazorTileSize.Full => "tile-zone-full",
            _ => "tile-zone-standard"
        };
    }
}
