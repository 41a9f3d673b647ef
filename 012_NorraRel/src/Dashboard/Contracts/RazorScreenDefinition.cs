/*
 * Describes a routed screen with its navigation label, section, order and the component it
 * renders, with optional parameters for that component.
 */
using Microsoft.AspNetCore.Components;

namespace NorraRel.Dashboard.Contracts;

public sealed record RazorScreenDefinition(
    string Id,
    string Route,
    string Title,
    string NavLabel,
    string Section,
    int Order,
    Type ComponentType,
    bool ShowInNavigation = true,
    Func<NorraRelContext, bool>? CanShow = null,
    IDictionary<string, object?>? ComponentParameters = null)
{
    /// <summary>
    /// With no CanShow predicate set, the screen is visible for every context.
    /// </summary>
    public bool IsVisible(NorraRelContext context)
        => CanShow?.Invoke(context) ?? true;
}
