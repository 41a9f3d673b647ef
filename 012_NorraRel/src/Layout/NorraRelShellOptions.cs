/*
 * Holds shell display settings and an optional, case-insensitive filter that decides which
 * navigation screens appear.
 */
namespace NorraRel.Layout;

public sealed class NorraRelShellOptions
{
    private HashSet<string>? navigationScreenIds;

    public string BrandName { get; set; } = "Talredex Workspace";
    public string DefaultRoute { get; set; } = "/";
    public bool ShowOrganisationStatus { get; set; } = true;

    /// <summary>
    /// Blank ids are dropped; until this is called the set stays null and every screen is allowed.
    /// </summary>
    public void ShowOnlyScreens(params string[] screenIds) =>
        navigationScreenIds = screenIds
            .Where(id => !string.IsNullOrWhiteSpace(id))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

    public bool AllowsNavigationScreen(string screenId) =>
        navigationScreenIds == null || navigationScreenIds.Contains(screenId);
}
