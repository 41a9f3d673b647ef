namespace NorraRel.Theming;

/// <summary>
/// Each value is a raw string, so none is checked as a valid colour or shadow.
/// </summary>
public sealed record WorkspaceThemeAppearance(
    string ShellBackground,
    string SidebarBackground,
    string TopbarBackground,
    string HeroBackground,
    string HeroOverlay,
    string PanelBackground,
    string CardBackground,
    string CardRaisedBackground,
    string CardSoftBackground,
    string ContrastBackground,
    string BoardBackground,
    string BorderSoft,
    string BorderStrong,
    string BorderContrast,
    string TextPrimary,
    string TextSecondary,
    string TextMuted,
    string TextSubtle,
    string TextInverse,
    string Accent,
    string AccentHover,
    string AccentSoft,
    string AccentSoftInk,
    string AccentWash,
    string ShadowCard,
    string ShadowHero,
    string ShadowStrong,
    string FocusRing);

/// <summary>
/// Both Light and Dark appearances must be fully populated, since either can be returned for the
/// same key.
/// </summary>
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
    /// Only ThemeMode.Dark selects the Dark set. Every other mode value, including any added later,
    /// falls back to Light, so a new dark-style mode would need its own branch here.
    /// </summary>
    public WorkspaceThemeAppearance GetAppearance(ThemeMode mode)
        => mode == ThemeMode.Dark ? Dark : Light;
}
