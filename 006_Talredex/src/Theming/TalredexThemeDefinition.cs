/*
 * Holds one theme's key, label, preview and two palettes; GetAppearance returns Dark only for Dark
 * mode.
 */
namespace Talredex.Theming;

public sealed record TalredexThemeDefinition(
    string Key,
    string Label,
    string PreviewBackground,
    TalredexThemeAppearance Light,
    TalredexThemeAppearance Dark)
{
    public TalredexThemeAppearance GetAppearance(TalredexThemeMode mode)
        => mode == TalredexThemeMode.Dark ? Dark : Light;
}
