namespace Talredex.Theming;

/// <summary>
/// Positional record holding one colour per interface slot. Records compare by value, so two
/// palettes with identical colours are equal, and `with` expressions can derive a variant palette.
/// </summary>
public sealed record TalredexThemeAppearance(
    TalredexColor Surface,
    TalredexColor SurfaceAlt,
    TalredexColor SurfaceRaised,
    TalredexColor SurfaceSoft,
    TalredexColor Navigation,
    TalredexColor NavigationText,
    TalredexColor TextPrimary,
    TalredexColor TextSecondary,
    TalredexColor TextMuted,
    TalredexColor TextInverse,
    TalredexColor BorderSoft,
    TalredexColor BorderStrong,
    TalredexColor Primary,
    TalredexColor PrimaryHover,
    TalredexColor PrimarySoft,
    TalredexColor PrimarySoftText,
    TalredexColor Secondary,
    TalredexColor SecondaryText,
    TalredexColor Success,
    TalredexColor SuccessText,
    TalredexColor Warning,
    TalredexColor WarningText,
    TalredexColor Danger,
    TalredexColor DangerText,
    TalredexColor FocusRing,
    TalredexColor Shadow);
