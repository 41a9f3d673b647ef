/*
 * Names the two theme modes and the string keys for each palette colour, grouped as surfaces,
 * navigation, text, borders, brand, status, focus and shadow.
 */
namespace Talredex.Theming;

/// <summary>
/// Light is 0 and Dark is 1 by implicit numbering, so inserting a mode before them would renumber
/// both.
/// </summary>
public enum TalredexThemeMode
{
    Light,
    Dark
}

public static class TalredexThemeTokens
{
    /// <summary>
    /// All colour tokens share the "Talredex.Color." prefix; renaming one breaks every resource that
    /// uses the key.
    /// </summary>
    public const string Surface = "Talredex.Color.Surface";
    public const string SurfaceAlt = "Talredex.Color.SurfaceAlt";
    public const string SurfaceRaised = "Talredex.Color.SurfaceRaised";
    public const string SurfaceSoft = "Talredex.Color.SurfaceSoft";
    /// <summary>
    /// Navigation pairs a background key with its own text key, NavigationText, apart from the
    /// general text keys.
    /// </summary>
    public const string Navigation = "Talredex.Color.Navigation";
    public const string NavigationText = "Talredex.Color.NavigationText";
    /// <summary>
    /// Four text keys follow; TextInverse sits beside three graded ones, so a new grade belongs
    /// before it.
    /// </summary>
    public const string TextPrimary = "Talredex.Color.TextPrimary";
    public const string TextSecondary = "Talredex.Color.TextSecondary";
    public const string TextMuted = "Talredex.Color.TextMuted";
    public const string TextInverse = "Talredex.Color.TextInverse";
    public const string BorderSoft = "Talredex.Color.BorderSoft";
    public const string BorderStrong = "Talredex.Color.BorderStrong";
    /// <summary>
    /// Primary has hover, soft fill and soft-fill text variants that share its name as a prefix;
    /// keep them in step when renaming.
    /// </summary>
    public const string Primary = "Talredex.Color.Primary";
    public const string PrimaryHover = "Talredex.Color.PrimaryHover";
    public const string PrimarySoft = "Talredex.Color.PrimarySoft";
    public const string PrimarySoftText = "Talredex.Color.PrimarySoftText";
    public const string Secondary = "Talredex.Color.Secondary";
    public const string SecondaryText = "Talredex.Color.SecondaryText";
    /// <summary>
    /// Each status colour, Success, Warning and Danger, has a matching Text key, so a new status
    /// needs both entries.
    /// </summary>
    public const string Success = "Talredex.Color.Success";
    public const string SuccessText = "Talredex.Color.SuccessText";
    public const string Warning = "Talredex.Color.Warning";
    public const string WarningText = "Talredex.Color.WarningText";
    public const string Danger = "Talredex.Color.Danger";
    public const string DangerText = "Talredex.Color.DangerText";
    public const string FocusRing = "Talredex.Color.FocusRing";
    public const string Shadow = "Talredex.Color.Shadow";
    /// <summary>
    /// Appending this to a colour token gives the brush key; for example Surface becomes
    /// "Talredex.Color.Surface.Brush".
    /// </summary>
    public const string BrushSuffix = ".Brush";
}
