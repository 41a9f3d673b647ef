/*
 * Describes a tile placed in a zone of the page named by PageId, ordered by Order, with Standard
 * size by default.
 */
using Microsoft.AspNetCore.Components;

namespace NorraRel.Dashboard.Contracts;

public sealed record RazorTileDefinition(
    string Id,
    string PageId,
    string Zone,
    int Order,
    Type ComponentType,
    RazorTileSize Size = RazorTileSize.Standard,
    Func<NorraRelContext, bool>? CanShow = null)
{
    /// <summary>
    /// A null CanShow makes the tile visible.
    /// </summary>
    public bool IsVisible(NorraRelContext context)
        => CanShow?.Invoke(context) ?? true;
}
