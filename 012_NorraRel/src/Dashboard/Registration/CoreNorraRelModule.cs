/*
 * Registers the core dashboard module. It exposes six screens, no standalone pages and five tiles
 * that all target the workspace screen. Each definition is yielded lazily, so nothing is built
 * until a caller enumerates. Tiles link to screens only through strings: a tile's PageId must
 * equal a screen's Id.
 */
using NorraRel.Dashboard.Components;
using NorraRel.Dashboard.Contracts;
using NorraRel.Pages;
using System.Reflection;

namespace NorraRel.Dashboard.Registration;

public sealed class CoreNorraRelModule : INorraRelModule
{
    /// <summary>
    /// Finds the assembly that contains the App component through its type, not by name.
    /// </summary>
    public Assembly RouteAssembly => typeof(App).Assembly;

    /// <summary>
    /// Order rises in steps of ten across the Shared, Examples and Access sections, with a gap
    /// between 30 and 70.
    /// </summary>
    public IEnumerable<RazorScreenDefinition> GetScreens()
    {
        yield return new RazorScreenDefinition(
            Id: "workspace",
            Route: "/",
            Title: "Workspace",
            NavLabel: "Workspace",
            Section: "Shared",
            Order: 10,
            ComponentType: typeof(Home),
            ShowInNavigation: true);

        // Organisations and sessions use the same rule: CanShow returns true only when the context
        // is signed in.
        yield return new RazorScreenDefinition(
            Id: "organisations",
            Route: "/organisations",
            Title: "Organisations",
            NavLabel: "Organisations",
            Section: "Shared",
            Order: 20,
            ComponentType: typeof(Organisations),
            ShowInNavigation: true,
            CanShow: context => context.IsSignedIn);

        yield return new RazorScreenDefinition(
            Id: "sessions",
            Route: "/sessions",
            Title: "Sessions",
            NavLabel: "Sessions",
            Section: "Shared",
            Order: 30,
            ComponentType: typeof(Sessions),
            ShowInNavigation: true,
            CanShow: context => context.IsSignedIn);

        // Like the workspace screen, the example screens pass no CanShow argument.
        yield return new RazorScreenDefinition(
            Id: "layout-examples",
            Route: "/examples/layout",
            Title: "Layout Examples",
            NavLabel: "Layout Examples",
            Section: "Examples",
            Order: 70,
            ComponentType: typeof(LayoutExamples),
            ShowInNavigation: true);

        yield return new RazorScreenDefinition(
            Id: "chart-examples",
            Route: "/examples/charts",
            Title: "Chart Examples",
            NavLabel: "Chart Examples",
            Section: "Examples",
            Order: 80,
            ComponentType: typeof(ChartExamples),
            ShowInNavigation: true);

        // This condition is the inverse of the signed-in rule. A given context therefore gets
        // either the sign-in entry or the organisations and sessions entries, never both.
        yield return new RazorScreenDefinition(
            Id: "login",
            Route: "/login",
            Title: "Sign In",
            NavLabel: "Sign In",
            Section: "Access",
            Order: 90,
            ComponentType: typeof(Login),
            ShowInNavigation: true,
            CanShow: context => !context.IsSignedIn);
    }

    /// <summary>
    /// The yield break makes this an iterator that returns an empty sequence.
    /// </summary>
    public IEnumerable<RazorPageDefinition> GetPages()
    {
        yield break;
    }

    /// <summary>
    /// Tiles with Order 10 to 30 go in the primary zone, and those with 40 and 50 go in the
    /// secondary zone.
    /// </summary>
    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        yield return new RazorTileDefinition(
            Id: "workspace-session",
            PageId: "workspace",
            Zone: "primary",
            Order: 10,
            ComponentType: typeof(WorkspaceStatusTile),
            Size: RazorTileSize.Standard);

        yield return new RazorTileDefinition(
            Id: "workspace-organisation",
            PageId: "workspace",
            Zone: "primary",
            Order: 20,
            ComponentType: typeof(SelectedOrganisationTile),
            Size: RazorTileSize.Standard);

        // This is the only Wide tile; the other four are Standard.
        yield return new RazorTileDefinition(
            Id: "workspace-sessions",
            PageId: "workspace",
            Zone: "primary",
            Order: 30,
            ComponentType: typeof(ActiveSessionsTile),
            Size: RazorTileSize.Wide);

        yield return new RazorTileDefinition(
            Id: "workspace-next-step",
            PageId: "workspace",
            Zone: "secondary",
            Order: 40,
            ComponentType: typeof(NextStepTile),
            Size: RazorTileSize.Standard);

        yield return new RazorTileDefinition(
            Id: "workspace-patterns",
            PageId: "workspace",
            Zone: "secondary",
            Order: 50,
            ComponentType: typeof(SharedPatternsTile),
            Size: RazorTileSize.Standard);
    }
}
