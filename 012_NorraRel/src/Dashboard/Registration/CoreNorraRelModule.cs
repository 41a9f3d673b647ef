using NorraRel.Dashboard.Components;
using NorraRel.Dashboard.Contracts;
using NorraRel.Pages;
using System.Reflection;

namespace NorraRel.Dashboard.Registration;

/// <summary>
/// Registers the shared screens and the workspace home tiles.
/// </summary>
public sealed class CoreNorraRelModule : INorraRelModule
{
    public Assembly RouteAssembly => typeof(App).Assembly;

    /// <summary>
    /// Screen order values leave gaps between entries; the examples start at 70 and sign-in is
    /// placed last.
    /// </summary>
    public IEnumerable<RazorScreenDefinition> GetScreens()
    {
        yield return new RazorScreenDefinition(
            id: "workspace",
            path: "/",
            title: "Workspace",
            navLabel: "Workspace",
            group: "Shared",
            order: 10,
            componentType: typeof(Home),
            showInNavigation: true);

        // Organisations and Sessions are shown only to signed-in users, while the workspace and
        // example screens are always visible.
        yield return new RazorScreenDefinition(
            id: "organisations",
            path: "/organisations",
            title: "Organisations",
            navLabel: "Organisations",
            group: "Shared",
            order: 20,
            componentType: typeof(Organisations),
            showInNavigation: true,
            isVisible: context => context.IsSignedIn);

        yield return new RazorScreenDefinition(
            id: "sessions",
            path: "/sessions",
            title: "Sessions",
            navLabel: "Sessions",
            group: "Shared",
            order: 30,
            componentType: typeof(Sessions),
            showInNavigation: true,
            isVisible: context => context.IsSignedIn);

        yield return new RazorScreenDefinition(
            id: "layout-examples",
            path: "/examples/layout",
            title: "Layout Examples",
            navLabel: "Layout Examples",
            group: "Examples",
            order: 70,
            componentType: typeof(LayoutExamples),
            showInNavigation: true);

        yield return new RazorScreenDefinition(
            id: "chart-examples",
            path: "/examples/charts",
            title: "Chart Examples",
            navLabel: "Chart Examples",
            group: "Examples",
            order: 80,
            componentType: typeof(ChartExamples),
            showInNavigation: true);

        // Sign-in is visible only while signed out, so it is the opposite of the organisations and
        // sessions screens.
        yield return new RazorScreenDefinition(
            id: "login",
            path: "/login",
            title: "Sign In",
            navLabel: "Sign In",
            group: "Access",
            order: 90,
            componentType: typeof(Login),
            showInNavigation: true,
            isVisible: context => !context.IsSignedIn);
    }

    /// <summary>
    /// This module adds pages only through its screens and contributes no extra page definitions.
    /// </summary>
    public IEnumerable<RazorPageDefinition> GetPages()
    {
        yield break;
    }

    /// <summary>
    /// All tiles target the "workspace" screen id, which must match the id of the first screen
    /// above.
    /// </summary>
    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        yield return new RazorTileDefinition(
            id: "workspace-session",
            screenId: "workspace",
            placement: "primary",
            order: 10,
            componentType: typeof(WorkspaceStatusTile),
            size: RazorTileSize.Standard);

        yield return new RazorTileDefinition(
            id: "workspace-organisation",
            screenId: "workspace",
            placement: "primary",
            order: 20,
            componentType: typeof(SelectedOrganisationTile),
            size: RazorTileSize.Standard);

        // Active sessions uses the wide size and sits last in the primary placement, after the
        // status and organisation tiles.
        yield return new RazorTileDefinition(
            id: "workspace-sessions",
            screenId: "workspace",
            placement: "primary",
            order: 30,
            componentType: typeof(ActiveSessionsTile),
            size: RazorTileSize.Wide);

        yield return new RazorTileDefinition(
            id: "workspace-next-step",
            screenId: "workspace",
            placement: "secondary",
            order: 40,
            componentType: typeof(NextStepTile),
            size: RazorTileSize.Standard);

        yield return new RazorTileDefinition(
            id: "workspace-patterns",
            screenId: "workspace",
            placement: "secondary",
            order: 50,
            componentType: typeof(SharedPatternsTile),
            size: RazorTileSize.Standard);
    }
}
