/*
 * Gathers the screens, pages and tiles of every registered module once, at construction, and keeps
 * each list sorted by Order. Each query then filters those lists against a context's visibility,
 * and navigation screens must also pass the shell options check. Route resolution compares
 * normalized paths and prefers the longest visible screen route. If no screen matches, it takes
 * the longest matching page route and returns that page's screen.
 */
using NorraRel.Dashboard.Contracts;
using NorraRel.Layout;
using System.Reflection;

namespace NorraRel.Dashboard.Services;

public sealed class NorraRelModuleCatalog
{
    private readonly NorraRelShellOptions shellOptions;
    public NorraRelModuleCatalog(
        IEnumerable<INorraRelModule> modules,
        NorraRelShellOptions shellOptions)
    {
        this.shellOptions = shellOptions;
        // Materialising the modules once means the four projections below enumerate the same
        // instances rather than re-running the source.
        var moduleList = modules.ToList();
        // OrderBy is stable, so items with equal Order keep module registration order.
        Screens = moduleList.SelectMany(module => module.GetScreens()).OrderBy(screen => screen.Order).ToArray();
        Pages = moduleList.SelectMany(module => module.GetPages()).OrderBy(page => page.Order).ToArray();
        Tiles = moduleList.SelectMany(module => module.GetTiles()).OrderBy(tile => tile.Order).ToArray();
        // Distinct drops repeats when several modules share one assembly.
        RouteAssemblies = moduleList.Select(module => module.RouteAssembly).Distinct().ToArray();
    }
    public IReadOnlyList<RazorScreenDefinition> Screens { get; }
    public IReadOnlyList<RazorPageDefinition> Pages { get; }
    public IReadOnlyList<RazorTileDefinition> Tiles { get; }
    public IReadOnlyList<Assembly> RouteAssemblies { get; }

    public IReadOnlyList<RazorScreenDefinition> GetVisibleScreens(NorraRelContext context) =>
        Screens
            .Where(screen => screen.ShowInNavigation && shellOptions.AllowsNavigationScreen(screen.Id) && screen.IsVisible(context))
            .ToArray();

    public IReadOnlyList<RazorPageDefinition> GetVisiblePagesForScreen(string screenId, NorraRelContext context) =>
        Pages
            .Where(page => string.Equals(page.ScreenId, screenId, StringComparison.OrdinalIgnoreCase) && page.IsVisible(context))
            .OrderBy(page => page.Order)
            .ToArray();

    public RazorScreenDefinition? ResolveScreenForRoute(string route, NorraRelContext context)
    {
        var normalizedRoute = NormalizeRoute(route);

        // Longest-first makes "/reports/daily" win over "/reports" for the route
        // "/reports/daily/7".
        var exactScreen = Screens
            .Where(screen => screen.IsVisible(context))
            .OrderByDescending(screen => NormalizeRoute(screen.Route).Length)
            .FirstOrDefault(screen => RouteMatches(normalizedRoute, NormalizeRoute(screen.Route)));

        if (exactScreen is not null)
            return exactScreen;

        // Pages without a route are skipped, and the fallback yields null if the owning screen is
        // hidden.
        var childPage = Pages
            .Where(page => !string.IsNullOrWhiteSpace(page.Route) && page.IsVisible(context))
            .OrderByDescending(page => NormalizeRoute(page.Route).Length)
            .FirstOrDefault(page => RouteMatches(normalizedRoute, NormalizeRoute(page.Route!)));

        return childPage is null
            ? null
            : Screens.FirstOrDefault(screen => string.Equals(screen.Id, childPage.ScreenId, StringComparison.OrdinalIgnoreCase) && screen.IsVisible(context));
    }

    public IReadOnlyList<RazorTileDefinition> GetVisibleTiles(string pageId, string zone, NorraRelContext context) =>
        Tiles
            .Where(tile =>
                string.Equals(tile.PageId, pageId, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(tile.Zone, zone, StringComparison.OrdinalIgnoreCase) &&
                tile.IsVisible(context))
            .OrderBy(tile => tile.Order)
            .ToArray();

    /// <summary>
    /// Root matches only itself, since "//" would never prefix-match. Other routes need a segment
    /// boundary: "/reports" matches "/reports/x" but not "/reportsx".
    /// </summary>
    private static bool RouteMatches(string currentRoute, string pageRoute) =>
        pageRoute == "/"
            ? currentRoute == "/"
            : string.Equals(currentRoute, pageRoute, StringComparison.OrdinalIgnoreCase) ||
              currentRoute.StartsWith(pageRoute + "/", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// For example, "reports/?tab=1" becomes "reports/", then "/reports/", then "/reports". An
    /// empty or query-only route gives "/".
    /// </summary>
    private static string NormalizeRoute(string route)
    {
        var path = route.Split(['?', '#'])[0];
        if (string.IsNullOrWhiteSpace(path))
            return "/";

        if (!path.StartsWith('/'))
            path = "/" + path;

        return path.Length <= 1 ? path : path.TrimEnd('/');
    }
}
