/*
 * The choice between a light and a dark theme.
 */
namespace NorraRel.Theming;

public enum ThemeMode
{
    Light,
    Dark
}
