/*
 * Contract for a dashboard module: its route assembly, its pages and its tiles, plus screens,
 * which default to an empty list.
 */
using System.Reflection;

namespace NorraRel.Dashboard.Contracts;

public interface INorraRelModule
{
    Assembly RouteAssembly { get; }
    IEnumerable<RazorPageDefinition> GetPages();
    IEnumerable<RazorTileDefinition> GetTiles();

    IEnumerable<RazorScreenDefinition> GetScreens()
    {
        return Array.Empty<RazorScreenDefinition>();
    }
}
