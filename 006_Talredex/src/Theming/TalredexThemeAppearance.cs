/*
 * Bundles the colors of one theme appearance into a single immutable record, with one
 * TalredexColor for each role: backgrounds, text, borders, accent, success, warning, danger, link
 * and surface.
 */
namespace Talredex.Theming;

/// <summary>
/// As a sealed positional record, equality compares all twenty-six colors, and a with expression
/// can derive a variant that changes only some roles.
/// </summary>
public sealed record TalredexThemeAppearance(
    TalredexColor PageBackground,
    TalredexColor PanelBackground,
    TalredexColor RaisedBackground,
    TalredexColor HoverBackground,
    TalredexColor SelectedBackground,
    TalredexColor TextPrimary,
    TalredexColor TextStrong,
    TalredexColor TextMuted,
    TalredexColor TextSubtle,
    TalredexColor TextOnAccent,
    TalredexColor Border,
    TalredexColor BorderStrong,
    TalredexColor Accent,
    TalredexColor AccentStrong,
    TalredexColor AccentSoft,
    TalredexColor AccentText,
    TalredexColor SuccessAccent,
    TalredexColor SuccessText,
    TalredexColor SuccessSoft,
    TalredexColor SuccessSoftText,
    TalredexColor WarningAccent,
    TalredexColor WarningText,
    TalredexColor DangerAccent,
    TalredexColor DangerText,
    TalredexColor Link,
    TalredexColor Surface);
