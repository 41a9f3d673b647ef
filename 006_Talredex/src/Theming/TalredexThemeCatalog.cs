/*
 * Builds a fixed set of five named themes, each pairing a light and a dark palette whose colours
 * are parsed from hex text through C while the static fields initialize. Static field initializers
 * run from top to bottom. Berry can borrow Field's dark palette only because Field is declared
 * above it, and All can gather the five themes only because it comes after all of them. Get
 * resolves a requested key against All without regard to case and falls back to Default,
 * MobileConsole, so callers always receive a theme. GetAppearance on that definition then picks
 * the palette for the current mode.
 */
namespace Talredex.Theming;

/// <summary>
/// The fields are static readonly, so the theme references cannot be replaced after type
/// initialization. A new theme has to be declared above All and listed in it, or Get will never
/// find it. If FromHex rejects any hex string here, the exception surfaces when the catalog is
/// first touched, and no theme is available.
/// </summary>
public static class TalredexThemeCatalog
{
    /// <summary>
    /// This is the default theme. Get matches only its Key; Label is display text and plays no part
    /// in lookup. PreviewBackground is kept as raw CSS gradient text and never goes through C. The
    /// arguments are named, so their order need not follow the record's parameter order.
    /// </summary>
    public static readonly TalredexThemeDefinition MobileConsole = new(
        Key: "mobile-console",
        Label: "OG Console",
        PreviewBackground: "linear-gradient(135deg, #0B0C10 0%, #1F2833 52%, #66FCF1 100%)",
        Light: new TalredexThemeAppearance(
            PageBackground: C("#F4FAFA"),
            PanelBackground: C("#E7F3F2"),
            RaisedBackground: C("#FFFFFF"),
            HoverBackground: C("#DDF1EF"),
            SelectedBackground: C("#EAF7F6"),
            TextPrimary: C("#0B2B2D"),
            TextStrong: C("#0B2B2D"),
            TextMuted: C("#315456"),
            TextSubtle: C("#6A7D7E"),
            TextOnAccent: C("#0B0C10"),
            Border: C("#9BD8D4"),
            BorderStrong: C("#45A29E"),
            Accent: C("#0F7173"),
            AccentStrong: C("#45A29E"),
            AccentSoft: C("#C9F7F4"),
            AccentText: C("#0B2B2D"),
            SuccessAccent: C("#489C27"),
            SuccessText: C("#FFFFFF"),
            SuccessSoft: C("#2E6C4B"),
            SuccessSoftText: C("#FFFFFF"),
            WarningAccent: C("#E8C547"),
            WarningText: C("#2E2608"),
            DangerAccent: C("#9A0007"),
            DangerText: C("#FFFFFF"),
            Link: C("#66FCF1"),
            Surface: C("#0B2B2D")),
        Dark: new TalredexThemeAppearance(
            PageBackground: C("#0B0C10"),
            PanelBackground: C("#111820"),
            RaisedBackground: C("#1F2833"),
            HoverBackground: C("#18222D"),
            SelectedBackground: C("#0B0C10"),
            TextPrimary: C("#66FCF1"),
            TextStrong: C("#C5C6C7"),
            TextMuted: C("#9FA7AB"),
            TextSubtle: C("#75787A"),
            TextOnAccent: C("#0B0C10"),
            Border: C("#0F7173"),
            BorderStrong: C("#66FCF1"),
            Accent: C("#66FCF1"),
            AccentStrong: C("#8DFFF8"),
            AccentSoft: C("#1F2833"),
            AccentText: C("#C5C6C7"),
            SuccessAccent: C("#489C27"),
            SuccessText: C("#FFFFFF"),
            SuccessSoft: C("#2E6C4B"),
            SuccessSoftText: C("#FFFFFF"),
            WarningAccent: C("#E8C547"),
            WarningText: C("#0B0C10"),
            DangerAccent: C("#F44336"),
            DangerText: C("#FFFFFF"),
            Link: C("#66FCF1"),
            Surface: C("#000000")));

    /// <summary>
    /// In this light palette TextPrimary holds the same pale value as PageBackground, while
    /// TextStrong and SelectedBackground share the dark tone #15342F. The HarvestCute and Field
    /// light palettes follow the same split, each with its own colours.
    /// </summary>
    public static readonly TalredexThemeDefinition MobileOrchard = new(
        Key: "mobile-orchard",
        Label: "Neo Orchard",
        PreviewBackground: "linear-gradient(135deg, #0D1614 0%, #2E6B57 55%, #66FCF1 100%)",
        Light: new TalredexThemeAppearance(
            PageBackground: C("#F6FBF5"),
            PanelBackground: C("#EDF5EC"),
            RaisedBackground: C("#FFFFFF"),
            HoverBackground: C("#E3F1E8"),
            SelectedBackground: C("#15342F"),
            TextPrimary: C("#F6FBF5"),
            TextStrong: C("#15342F"),
            TextMuted: C("#49615A"),
            TextSubtle: C("#75847F"),
            TextOnAccent: C("#FFFFFF"),
            Border: C("#B8D6C7"),
            BorderStrong: C("#45A29E"),
            Accent: C("#1E6B52"),
            AccentStrong: C("#2E7A62"),
            AccentSoft: C("#D9EFE4"),
            AccentText: C("#15342F"),
            SuccessAccent: C("#0F7173"),
            SuccessText: C("#FFFFFF"),
            SuccessSoft: C("#489C27"),
            SuccessSoftText: C("#FFFFFF"),
            WarningAccent: C("#E2B95F"),
            WarningText: C("#382807"),
            DangerAccent: C("#9A0007"),
            DangerText: C("#FFFFFF"),
            Link: C("#66FCF1"),
            Surface: C("#15342F")),
        Dark: new TalredexThemeAppearance(
            PageBackground: C("#0D1614"),
            PanelBackground: C("#14201D"),
            RaisedBackground: C("#1D2B27"),
            HoverBackground: C("#203832"),
            SelectedBackground: C("#07100E"),
            TextPrimary: C("#E9FFF8"),
            TextStrong: C("#E9FFF8"),
            TextMuted: C("#C0D4CD"),
            TextSubtle: C("#8AA29B"),
            TextOnAccent: C("#07100E"),
            Border: C("#24534D"),
            BorderStrong: C("#66FCF1"),
            Accent: C("#66FCF1"),
            AccentStrong: C("#8DFFF8"),
            AccentSoft: C("#173936"),
            AccentText: C("#E9FFF8"),
            SuccessAccent: C("#489C27"),
            SuccessText: C("#FFFFFF"),
            SuccessSoft: C("#6FD35E"),
            SuccessSoftText: C("#07100E"),
            WarningAccent: C("#E8C547"),
            WarningText: C("#07100E"),
            DangerAccent: C("#FF6B5F"),
            DangerText: C("#07100E"),
            Link: C("#66FCF1"),
            Surface: C("#000000")));

    /// <summary>
    /// The dark palette here centres on gold: Accent, BorderStrong, WarningAccent and Link are all
    /// #E8C547. The cyan #66FCF1 that the two themes above use as their dark accent appears here
    /// only as SuccessAccent.
    /// </summary>
    public static readonly TalredexThemeDefinition HarvestCute = new(
        Key: "harvest-cute",
        Label: "Harvest Cute",
        PreviewBackground: "linear-gradient(135deg, #FFF8EC 0%, #E8C547 45%, #66FCF1 100%)",
        Light: new TalredexThemeAppearance(
            PageBackground: C("#FFF8EC"),
            PanelBackground: C("#F5ECD9"),
            RaisedBackground: C("#FFFFFF"),
            HoverBackground: C("#F1E7CE"),
            SelectedBackground: C("#243A34"),
            TextPrimary: C("#FFF8EC"),
            TextStrong: C("#243A34"),
            TextMuted: C("#5F6658"),
            TextSubtle: C("#858171"),
            TextOnAccent: C("#FFFFFF"),
            Border: C("#E3D1A8"),
            BorderStrong: C("#45A29E"),
            Accent: C("#2E6C4B"),
            AccentStrong: C("#489C27"),
            AccentSoft: C("#DDEBD0"),
            AccentText: C("#243A34"),
            SuccessAccent: C("#E8C547"),
            SuccessText: C("#243A34"),
            SuccessSoft: C("#489C27"),
            SuccessSoftText: C("#FFFFFF"),
            WarningAccent: C("#E8C547"),
            WarningText: C("#243A34"),
            DangerAccent: C("#C3423F"),
            DangerText: C("#FFFFFF"),
            Link: C("#45A29E"),
            Surface: C("#2F352D")),
        Dark: new TalredexThemeAppearance(
            PageBackground: C("#161815"),
            PanelBackground: C("#20241D"),
            RaisedBackground: C("#2A2F27"),
            HoverBackground: C("#313829"),
            SelectedBackground: C("#10120F"),
            TextPrimary: C("#FFF8EC"),
            TextStrong: C("#FFF8EC"),
            TextMuted: C("#DCD2BA"),
            TextSubtle: C("#B3A889"),
            TextOnAccent: C("#10120F"),
            Border: C("#4B5340"),
            BorderStrong: C("#E8C547"),
            Accent: C("#E8C547"),
            AccentStrong: C("#F3D86A"),
            AccentSoft: C("#3F3B24"),
            AccentText: C("#FFF8EC"),
            SuccessAccent: C("#66FCF1"),
            SuccessText: C("#10120F"),
            SuccessSoft: C("#78D05D"),
            SuccessSoftText: C("#10120F"),
            WarningAccent: C("#E8C547"),
            WarningText: C("#10120F"),
            DangerAccent: C("#FF867C"),
            DangerText: C("#10120F"),
            Link: C("#E8C547"),
            Surface: C("#000000")));

    /// <summary>
    /// Field must stay declared before Berry. Berry reads Field.Dark during its own initialization,
    /// and that works only because this field has already been assigned. Moving Field below Berry
    /// would make that read hit a null reference and fail initialization of the whole type.
    /// </summary>
    public static readonly TalredexThemeDefinition Field = new(
        Key: "field",
        Label: "Field",
        PreviewBackground: "linear-gradient(135deg, #F7F3EA 0%, #2E6B57 62%, #E2B95F 100%)",
        Light: new TalredexThemeAppearance(
            PageBackground: C("#F7F3EA"),
            PanelBackground: C("#EEF2E8"),
            RaisedBackground: C("#FFFFFF"),
            HoverBackground: C("#E9F2EE"),
            SelectedBackground: C("#16322E"),
            TextPrimary: C("#F7F3EA"),
            TextStrong: C("#16322E"),
            TextMuted: C("#4D5C57"),
            TextSubtle: C("#6E7B75"),
            TextOnAccent: C("#F7F3EA"),
            Border: C("#D7E3DA"),
            BorderStrong: C("#B9C9BF"),
            Accent: C("#1E6B52"),
            AccentStrong: C("#2E7A62"),
            AccentSoft: C("#CFE5D9"),
            AccentText: C("#16322E"),
            SuccessAccent: C("#315B7C"),
            SuccessText: C("#F6FAFF"),
            SuccessSoft: C("#2E7A62"),
            SuccessSoftText: C("#F7F3EA"),
            WarningAccent: C("#E2B95F"),
            WarningText: C("#3D2A09"),
            DangerAccent: C("#8E3C35"),
            DangerText: C("#FFF8F6"),
            Link: C("#258CFB"),
            Surface: C("#1A322E")),
        Dark: new TalredexThemeAppearance(
            PageBackground: C("#151816"),
            PanelBackground: C("#1D201D"),
            RaisedBackground: C("#222825"),
            HoverBackground: C("#29312D"),
            SelectedBackground: C("#0D1614"),
            TextPrimary: C("#F7F3EA"),
            TextStrong: C("#F7F3EA"),
            TextMuted: C("#D7D1C5"),
            TextSubtle: C("#B9B1A3"),
            TextOnAccent: C("#16322E"),
            Border: C("#35433E"),
            BorderStrong: C("#4B5B55"),
            Accent: C("#F0C15F"),
            AccentStrong: C("#F4CE7F"),
            AccentSoft: C("#2B3A36"),
            AccentText: C("#F7F3EA"),
            SuccessAccent: C("#7FA6C7"),
            SuccessText: C("#0D1614"),
            SuccessSoft: C("#7CC9A4"),
            SuccessSoftText: C("#0D1614"),
            WarningAccent: C("#F0C15F"),
            WarningText: C("#0D1614"),
            DangerAccent: C("#E5978F"),
            DangerText: C("#0D1614"),
            Link: C("#F0C15F"),
            Surface: C("#000000")));

    /// <summary>
    /// Berry defines only its own light palette and reuses Field's dark one. Berry therefore looks
    /// like Field in dark mode, and any edit to Field's dark values shows in both themes. Its
    /// PreviewBackground gradient is plain text and is not derived from either palette.
    /// </summary>
    public static readonly TalredexThemeDefinition Berry = new(
        Key: "berry",
        Label: "Berry",
        PreviewBackground: "linear-gradient(135deg, #FFE1D7 0%, #7D8EFF 50%, #D6B8FF 100%)",
        Light: new TalredexThemeAppearance(
            PageBackground: C("#FFF8EC"),
            PanelBackground: C("#F5ECD9"),
            RaisedBackground: C("#FFFFFF"),
            HoverBackground: C("#F0E6D2"),
            SelectedBackground: C("#1B4F46"),
            TextPrimary: C("#F7F3EA"),
            TextStrong: C("#16322E"),
            TextMuted: C("#4D5C57"),
            TextSubtle: C("#6E7B75"),
            TextOnAccent: C("#F7F3EA"),
            Border: C("#DED5C3"),
            BorderStrong: C("#C8BDA7"),
            Accent: C("#16322E"),
            AccentStrong: C("#214740"),
            AccentSoft: C("#F0C15F"),
            AccentText: C("#16322E"),
            SuccessAccent: C("#6D48B7"),
            SuccessText: C("#FFFFFF"),
            SuccessSoft: C("#2A7B54"),
            SuccessSoftText: C("#FFFFFF"),
            WarningAccent: C("#F0C15F"),
            WarningText: C("#16322E"),
            DangerAccent: C("#D9485B"),
            DangerText: C("#FFFFFF"),
            Link: C("#258CFB"),
            Surface: C("#16322E")),
        Dark: Field.Dark);

    /// <summary>
    /// All is the sequence Get searches and the one order in which the themes are enumerated. It
    /// must stay below the five theme fields, because an initializer placed above them would
    /// capture null entries. The keys are all distinct, so the order here only affects enumeration,
    /// not which theme Get matches.
    /// </summary>
    public static readonly IReadOnlyList<TalredexThemeDefinition> All =
    [
        MobileConsole,
        MobileOrchard,
        HarvestCute,
        Field,
        Berry,
    ];

    /// <summary>
    /// Default is the fallback for Get. It is an expression-bodied property, so each read returns
    /// the MobileConsole reference rather than a separately stored value.
    /// </summary>
    public static TalredexThemeDefinition Default => MobileConsole;

    /// <summary>
    /// The comparison is ordinal and ignores case, so "FIELD" or "field" returns Field. A null key
    /// matches nothing because every Key here is non-null, and an unknown key such as "ocean" also
    /// matches nothing. In both cases FirstOrDefault yields null and the ?? returns Default, so the
    /// result is never null. Labels are not consulted, so "OG Console" returns MobileConsole by
    /// fallback, not by match.
    /// </summary>
    public static TalredexThemeDefinition Get(string? key)
        => All.FirstOrDefault(theme => string.Equals(theme.Key, key, StringComparison.OrdinalIgnoreCase))
            ?? Default;

    /// <summary>
    /// Keeps the palette tables short. All parsing and validation of the hex text is left to
    /// TalredexColor.FromHex.
    /// </summary>
    private static TalredexColor C(string hex) => TalredexColor.FromHex(hex);
}
