/*
 * Backs the navigation menu, which groups the screens visible in the current context by section
 * and gives each link a one-letter badge and a route without its leading slash. OnInitialized
 * subscribes to organisation and session changes, and each change re-renders the menu so the
 * visible screens are worked out again. Dispose removes both handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using NorraRel.Dashboard.Contracts;
using NorraRel.Dashboard.Services;
using NorraRel.Services;

namespace NorraRel.Layout;

public partial class NavMenu : IDisposable
{
    [Inject]
    private NorraRelShellOptions ShellOptions { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private NorraRelContextAccessor ContextAccessor { get; set; } = default!;

    [Inject]
    private NorraRelModuleCatalog ModuleCatalog { get; set; } = default!;

    protected override void OnInitialized()
    {
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
    }

    private IEnumerable<IGrouping<string, RazorScreenDefinition>> GetSections()
    {
        // Called during each render, so the screen list follows the current context. GroupBy keeps
        // sections in the order their first screen appears in the catalogue's result.
        return ModuleCatalog.GetVisibleScreens(ContextAccessor.GetCurrent())
            .GroupBy(screen => screen.Section);
    }

    private static string GetBadge(RazorScreenDefinition screen)
    {
        // Any section not listed here falls back to "R".
        return screen.Section switch
        {
            "Farm" => "F",
            "Power" => "P",
            "Worker" => "W",
            "Access" => "A",
            _ => "R"
        };
    }

    private static string TrimLeadingSlash(string route)
    {
        // Example: "/" becomes an empty string and "/farm/x" becomes "farm/x". Both are relative
        // links that resolve against the document's base address.
        return route == "/" ? string.Empty : route.TrimStart('/');
    }

    private void HandleChanged()
    {
        // The returned task is discarded. InvokeAsync runs the render on the component's
        // dispatcher, whichever thread raised the event.
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
