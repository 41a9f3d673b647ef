/*
 * Describes a page linked to a screen by ScreenId and sorted by Order, with the component to
 * render; a missing CanShow predicate leaves the page visible.
 */
using Microsoft.AspNetCore.Components;

namespace NorraRel.Dashboard.Contracts;

public sealed record RazorPageDefinition(
    string Id,
    string ScreenId,
    string Title,
    string NavLabel,
    int Order,
    Type ComponentType,
    string? Route = null,
    Func<NorraRelContext, bool>? CanShow = null,
    IDictionary<string, object?>? ComponentParameters = null)
{
    public bool IsVisible(NorraRelContext context)
        => CanShow?.Invoke(context) ?? true;
}
