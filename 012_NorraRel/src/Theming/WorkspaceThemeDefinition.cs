/*
 * Describes a workspace theme as a key, label, icon values, a preview background and two parallel
 * appearance sets, one for light and one for dark mode, with a lookup that picks the set for a
 * mode.
 */
namespace NorraRel.Theming;

/// <summary>
/// Each member holds one string for a surface, line, ink, accent or shadow; nothing is validated,
/// so any string is kept as given.
/// </summary>
public sealed record WorkspaceThemeAppearance(
    string Background,
    string Sidebar,
    string TopBarBackground,
    string HeroBackground,
    string HeroGridLines,
    string ForecastBackground,
    string ForecastSurface,
    string Card,
    string MetaChip,
    string MetricPrimary,
    string HeroMetricPrimary,
    string Line,
    string SubtleLine,
    string SidebarLine,
    string Ink,
    string Muted,
    string Faint,
    string TopBarMeta,
    string SidebarInk,
    string Accent,
    string AccentStrong,
    string SidebarAccent,
    string SelectionBackground,
    string NavActiveBackground,
    string ShadowSoft,
    string ShadowStrong,
    string ShadowBloom,
    string Glow);

public sealed record WorkspaceThemeDefinition(
    string Key,
    string Label,
    string BrandIconCssValue,
    string AccentIconCssValue,
    string PreviewBackground,
    WorkspaceThemeAppearance Light,
    WorkspaceThemeAppearance Dark)
{
    /// <summary>
    /// Only ThemeMode.Dark returns Dark; every other mode value falls back to Light.
    /// </summary>
    public WorkspaceThemeAppearance GetAppearance(ThemeMode mode)
        => mode == ThemeMode.Dark ? Dark : Light;
}
