/*
 * Defines three fixed workspace themes. Each is built once, as a static readonly field during type
 * initialization, from a key, a display name, two SVG images turned into CSS data URLs, a
 * standalone CSS gradient and two appearance records of CSS values. All holds the themes in a
 * fixed order. Get searches that list by key without regard to case and falls back to the
 * mixed-berry theme when the key is null or unknown. Nothing here is reassigned after
 * initialization, so every caller receives the same theme instances.
 */
namespace NorraRel.Theming;

/// <summary>
/// Has no settable state. Every field is readonly and set once during type initialization, and the
/// two methods only read those fields.
/// </summary>
public static class WorkspaceThemeCatalog
{
    /// <summary>
    /// This is an expression-bodied property, not a field, so it reads MixedBerry on each call. A
    /// static field initialized here would run before MixedBerry's initializer, because static
    /// initializers run in textual order, and would capture null. Get also returns this value when
    /// no key matches.
    /// </summary>
    public static WorkspaceThemeDefinition Default => MixedBerry;

    /// <summary>
    /// Percent-encodes the whole SVG markup with Uri.EscapeDataString and wraps it in a CSS url()
    /// holding an image/svg+xml data URI. The escaping is required: an unescaped '#' in a fill
    /// colour would start a URL fragment and cut the image short, and a raw double quote would end
    /// the quoted url() string early. For example, fill="#fff" becomes fill%3D%22%23fff%22, and
    /// each newline kept in the raw string literal becomes %0A.
    /// </summary>
    private static string SvgCssUrl(string svg) =>
        $"url(\"data:image/svg+xml,{Uri.EscapeDataString(svg)}\")";

    /// <summary>
    /// The arguments go by position: the key Get matches, a display name, a data URL from an SVG
    /// with a 64-unit viewBox, a second data URL from a 32-unit viewBox, a standalone gradient,
    /// then two WorkspaceThemeAppearance records. The first record pairs pale backgrounds such as
    /// #fff2f4 with dark ink #3c1620. The second pairs near-black backgrounds with light ink
    /// #fff4f6. The records use named arguments, so each value binds to its property by name and
    /// cannot shift into a neighbouring slot if parameters are reordered. The escaping in SvgCssUrl
    /// runs once here, not on each lookup.
    /// </summary>
    public static readonly WorkspaceThemeDefinition Strawberry = new(
        "strawberry",
        "Strawberry",
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 64 64">
  <path fill="#2a7b54" d="M31 10c3-6 8-9 13-10-1 5-4 10-10 13z"/>
  <path fill="#419b65" d="M30 11c-4-7-10-10-16-11 2 7 7 12 14 15z"/>
  <path fill="#d9485b" d="M32 17c16 0 24 11 24 22 0 14-10 25-24 25S8 53 8 39c0-11 8-22 24-22z"/>
  <circle cx="22" cy="33" r="2.2" fill="#ffdca8"/>
  <circle cx="32" cy="29" r="2.2" fill="#ffdca8"/>
  <circle cx="42" cy="34" r="2.2" fill="#ffdca8"/>
  <circle cx="27" cy="44" r="2.2" fill="#ffdca8"/>
  <circle cx="38" cy="46" r="2.2" fill="#ffdca8"/>
</svg>
"""),
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 32 32">
  <path fill="#2a7b54" d="M15 6c2-3 4-5 7-6-1 3-3 6-6 7z"/>
  <path fill="#d9485b" d="M16 8c8 0 12 6 12 11 0 7-5 13-12 13S4 26 4 19c0-5 4-11 12-11z"/>
</svg>
"""),
        "linear-gradient(135deg, #ffd8df 0%, #f1717f 100%)",
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(255, 168, 182, 0.22), transparent 28%), linear-gradient(180deg, #fff2f4 0%, #fde8eb 100%)",
                Sidebar: "linear-gradient(180deg, #8e1f35 0%, #5d1222 100%)",
                TopBarBackground: "rgba(255, 247, 248, 0.84)",
                HeroBackground: "radial-gradient(circle at top right, rgba(255, 182, 193, 0.24), transparent 28%), linear-gradient(145deg, #fff5f7 0%, #ffe2e8 55%, #fff8fa 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(217, 72, 91, 0.05), transparent 30%), repeating-linear-gradient(-35deg, rgba(142, 31, 53, 0.03), rgba(142, 31, 53, 0.03) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(255, 174, 188, 0.18), transparent 28%), linear-gradient(145deg, #fff5f7 0%, #ffe2e8 55%, #fff8fa 100%)",
                ForecastSurface: "rgba(255, 247, 248, 0.88)",
                Card: "rgba(255, 255, 255, 0.76)",
                MetaChip: "rgba(255, 255, 255, 0.70)",
                MetricPrimary: "linear-gradient(145deg, rgba(106, 19, 37, 0.98), rgba(142, 31, 53, 0.98))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(106, 19, 37, 0.98), rgba(142, 31, 53, 0.98))",
                Line: "rgba(90, 33, 46, 0.12)",
                SubtleLine: "rgba(90, 33, 46, 0.18)",
                SidebarLine: "rgba(255, 255, 255, 0.08)",
                Ink: "#3c1620",
                Muted: "#67454d",
                Faint: "#8a6068",
                TopBarMeta: "#7a5a61",
                SidebarInk: "#fff4f6",
                Accent: "#8e1f35",
                AccentStrong: "#a72d45",
                SidebarAccent: "#ffb3bf",
                SelectionBackground: "#4b1620",
                NavActiveBackground: "rgba(142, 31, 53, 0.08)",
                ShadowSoft: "0 18px 38px rgba(90, 33, 46, 0.08)",
                ShadowStrong: "0 24px 54px rgba(90, 33, 46, 0.10)",
                ShadowBloom: "0 20px 42px rgba(90, 33, 46, 0.16)",
                Glow: "#d9485b"),
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(217, 72, 91, 0.18), transparent 28%), linear-gradient(180deg, #22131a 0%, #170d12 100%)",
                Sidebar: "linear-gradient(180deg, #170d12 0%, #0e0609 100%)",
                TopBarBackground: "rgba(27, 16, 21, 0.88)",
                HeroBackground: "radial-gradient(circle at top right, rgba(255, 118, 144, 0.18), transparent 28%), linear-gradient(145deg, #2a151d 0%, #371a24 55%, #221017 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(255, 168, 182, 0.05), transparent 30%), repeating-linear-gradient(-35deg, rgba(255, 255, 255, 0.02), rgba(255, 255, 255, 0.02) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(255, 118, 144, 0.14), transparent 28%), linear-gradient(145deg, #2a151d 0%, #371a24 55%, #221017 100%)",
                ForecastSurface: "rgba(39, 23, 29, 0.92)",
                Card: "rgba(48, 29, 37, 0.94)",
                MetaChip: "rgba(58, 35, 44, 0.88)",
                MetricPrimary: "linear-gradient(145deg, rgba(255, 179, 191, 0.16), rgba(194, 62, 88, 0.22))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(75, 24, 37, 0.98), rgba(109, 34, 52, 0.98))",
                Line: "rgba(255, 207, 216, 0.10)",
                SubtleLine: "rgba(255, 207, 216, 0.16)",
                SidebarLine: "rgba(255, 255, 255, 0.12)",
                Ink: "#fff4f6",
                Muted: "#ebcfd6",
                Faint: "#c9a4ae",
                TopBarMeta: "#d6b2bb",
                SidebarInk: "#fff4f6",
                Accent: "#ff8ca0",
                AccentStrong: "#ff9fb0",
                SidebarAccent: "#4f2430",
                SelectionBackground: "#fff4f6",
                NavActiveBackground: "rgba(255, 140, 160, 0.14)",
                ShadowSoft: "0 18px 38px rgba(0, 0, 0, 0.28)",
                ShadowStrong: "0 24px 54px rgba(0, 0, 0, 0.34)",
                ShadowBloom: "0 20px 42px rgba(0, 0, 0, 0.40)",
                Glow: "#ff8ca0"));

    /// <summary>
    /// Blueberry is built with the same argument layout as Strawberry. Keys must stay distinct
    /// under case-insensitive comparison, because Get returns the first match in All. A later theme
    /// keyed "BLUEBERRY" would never be returned. Nothing in this class parses or checks the CSS
    /// strings, so a mistyped colour or gradient compiles without complaint. When editing, keep
    /// each appearance's values consistent with its own light or dark backgrounds, as the two
    /// records here do.
    /// </summary>
    public static readonly WorkspaceThemeDefinition Blueberry = new(
        "blueberry",
        "Blueberry",
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 64 64">
  <path fill="#3a8e62" d="M31 13c-3-7-9-10-14-11 1 6 5 11 12 14z"/>
  <circle cx="24" cy="35" r="13" fill="#4361d8"/>
  <circle cx="40" cy="32" r="12" fill="#5d79ef"/>
  <circle cx="35" cy="47" r="13" fill="#2f49b7"/>
  <circle cx="24" cy="35" r="3" fill="#cdd7ff"/>
  <circle cx="40" cy="32" r="3" fill="#d9e0ff"/>
  <circle cx="35" cy="47" r="3" fill="#c5d0ff"/>
</svg>
"""),
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 32 32">
  <circle cx="11" cy="14" r="7" fill="#4361d8"/>
  <circle cx="20" cy="13" r="6.5" fill="#5d79ef"/>
  <circle cx="17" cy="22" r="7" fill="#2f49b7"/>
</svg>
"""),
        "linear-gradient(135deg, #d7e4ff 0%, #6d87ff 100%)",
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(133, 162, 255, 0.20), transparent 28%), linear-gradient(180deg, #eef3ff 0%, #e4ebfb 100%)",
                Sidebar: "linear-gradient(180deg, #233b82 0%, #162651 100%)",
                TopBarBackground: "rgba(246, 249, 255, 0.84)",
                HeroBackground: "radial-gradient(circle at top right, rgba(141, 169, 255, 0.24), transparent 28%), linear-gradient(145deg, #f5f8ff 0%, #e0e9ff 55%, #f7faff 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(67, 97, 216, 0.05), transparent 30%), repeating-linear-gradient(-35deg, rgba(35, 59, 130, 0.03), rgba(35, 59, 130, 0.03) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(141, 169, 255, 0.18), transparent 28%), linear-gradient(145deg, #f5f8ff 0%, #e0e9ff 55%, #f7faff 100%)",
                ForecastSurface: "rgba(246, 249, 255, 0.88)",
                Card: "rgba(255, 255, 255, 0.76)",
                MetaChip: "rgba(255, 255, 255, 0.70)",
                MetricPrimary: "linear-gradient(145deg, rgba(22, 38, 81, 0.98), rgba(35, 59, 130, 0.98))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(22, 38, 81, 0.98), rgba(35, 59, 130, 0.98))",
                Line: "rgba(30, 47, 90, 0.12)",
                SubtleLine: "rgba(30, 47, 90, 0.18)",
                SidebarLine: "rgba(255, 255, 255, 0.08)",
                Ink: "#162240",
                Muted: "#48597d",
                Faint: "#6a7a9c",
                TopBarMeta: "#5d6f94",
                SidebarInk: "#f5f8ff",
                Accent: "#233b82",
                AccentStrong: "#304d9f",
                SidebarAccent: "#b8cbff",
                SelectionBackground: "#162240",
                NavActiveBackground: "rgba(35, 59, 130, 0.08)",
                ShadowSoft: "0 18px 38px rgba(22, 38, 81, 0.08)",
                ShadowStrong: "0 24px 54px rgba(22, 38, 81, 0.10)",
                ShadowBloom: "0 20px 42px rgba(22, 38, 81, 0.16)",
                Glow: "#4361d8"),
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(93, 121, 239, 0.18), transparent 28%), linear-gradient(180deg, #131a2f 0%, #0b1020 100%)",
                Sidebar: "linear-gradient(180deg, #0d1326 0%, #060910 100%)",
                TopBarBackground: "rgba(17, 23, 42, 0.88)",
                HeroBackground: "radial-gradient(circle at top right, rgba(109, 135, 255, 0.18), transparent 28%), linear-gradient(145deg, #1a223f 0%, #202950 55%, #141b33 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(184, 203, 255, 0.05), transparent 30%), repeating-linear-gradient(-35deg, rgba(255, 255, 255, 0.02), rgba(255, 255, 255, 0.02) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(109, 135, 255, 0.14), transparent 28%), linear-gradient(145deg, #1a223f 0%, #202950 55%, #141b33 100%)",
                ForecastSurface: "rgba(24, 31, 57, 0.92)",
                Card: "rgba(32, 41, 76, 0.94)",
                MetaChip: "rgba(41, 52, 93, 0.88)",
                MetricPrimary: "linear-gradient(145deg, rgba(184, 203, 255, 0.15), rgba(67, 97, 216, 0.24))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(18, 30, 63, 0.98), rgba(35, 59, 130, 0.98))",
                Line: "rgba(218, 226, 255, 0.10)",
                SubtleLine: "rgba(218, 226, 255, 0.16)",
                SidebarLine: "rgba(255, 255, 255, 0.12)",
                Ink: "#f5f8ff",
                Muted: "#d5defd",
                Faint: "#aeb9de",
                TopBarMeta: "#bdc7ea",
                SidebarInk: "#f5f8ff",
                Accent: "#8ea6ff",
                AccentStrong: "#a3b5ff",
                SidebarAccent: "#243158",
                SelectionBackground: "#f5f8ff",
                NavActiveBackground: "rgba(142, 166, 255, 0.14)",
                ShadowSoft: "0 18px 38px rgba(0, 0, 0, 0.28)",
                ShadowStrong: "0 24px 54px rgba(0, 0, 0, 0.34)",
                ShadowBloom: "0 20px 42px rgba(0, 0, 0, 0.40)",
                Glow: "#8ea6ff"));

    /// <summary>
    /// Default and Get's fallback both resolve to this instance, so removing or renaming it changes
    /// the result for unknown keys as well as for its own. Its key contains a hyphen, so
    /// Get("mixed-berry") or Get("Mixed-Berry") finds it. The display name "Mixed Berry" does not
    /// match the key; it resolves here only because it falls through to Default. Its standalone
    /// gradient uses three stops (0%, 50%, 100%), where the other two themes use two.
    /// </summary>
    public static readonly WorkspaceThemeDefinition MixedBerry = new(
        "mixed-berry",
        "Mixed Berry",
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 64 64">
  <path fill="#3f915d" d="M31 12c-3-7-9-10-15-11 2 6 6 11 13 15z"/>
  <circle cx="22" cy="37" r="12" fill="#d9485b"/>
  <circle cx="40" cy="34" r="11" fill="#4d6ce5"/>
  <circle cx="34" cy="48" r="12" fill="#6d48b7"/>
</svg>
"""),
        SvgCssUrl("""
<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 32 32">
  <circle cx="10" cy="16" r="6.5" fill="#d9485b"/>
  <circle cx="21" cy="13" r="6" fill="#4d6ce5"/>
  <circle cx="18" cy="22" r="6.5" fill="#6d48b7"/>
</svg>
"""),
        "linear-gradient(135deg, #ffe1d7 0%, #7d8eff 50%, #d6b8ff 100%)",
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(237, 184, 96, 0.22), transparent 28%), linear-gradient(180deg, #f7f3ea 0%, #f1eadc 100%)",
                Sidebar: "linear-gradient(180deg, rgba(27, 79, 70, 0.98) 0%, rgba(21, 52, 47, 0.98) 100%)",
                TopBarBackground: "rgba(255, 252, 247, 0.84)",
                HeroBackground: "radial-gradient(circle at top right, rgba(237, 184, 96, 0.22), transparent 30%), linear-gradient(145deg, #fff8ec 0%, #f5ecd9 55%, #fffaf2 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(43, 140, 42, 0.05), transparent 30%), repeating-linear-gradient(-35deg, rgba(26, 53, 48, 0.03), rgba(26, 53, 48, 0.03) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(237, 184, 96, 0.18), transparent 28%), linear-gradient(145deg, #fff8ec 0%, #f5ecd9 55%, #fffaf2 100%)",
                ForecastSurface: "rgba(255, 250, 242, 0.88)",
                Card: "rgba(255, 255, 255, 0.72)",
                MetaChip: "rgba(255, 255, 255, 0.65)",
                MetricPrimary: "linear-gradient(145deg, rgba(22, 50, 46, 0.98), rgba(33, 71, 64, 0.98))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(22, 50, 46, 0.98), rgba(33, 71, 64, 0.98))",
                Line: "rgba(32, 62, 56, 0.12)",
                SubtleLine: "rgba(22, 50, 46, 0.18)",
                SidebarLine: "rgba(255, 255, 255, 0.08)",
                Ink: "#16322e",
                Muted: "#4d5c57",
                Faint: "#6e7b75",
                TopBarMeta: "#62716c",
                SidebarInk: "#f7f3ea",
                Accent: "#16322e",
                AccentStrong: "#214740",
                SidebarAccent: "#f0c15f",
                SelectionBackground: "#16322e",
                NavActiveBackground: "rgba(22, 50, 46, 0.08)",
                ShadowSoft: "0 18px 38px rgba(22, 50, 46, 0.08)",
                ShadowStrong: "0 24px 54px rgba(22, 50, 46, 0.10)",
                ShadowBloom: "0 20px 42px rgba(22, 50, 46, 0.16)",
                Glow: "#258cfb"),
        new WorkspaceThemeAppearance(
                Background: "radial-gradient(circle at top right, rgba(109, 72, 183, 0.18), transparent 28%), linear-gradient(180deg, #151816 0%, #0c0f0d 100%)",
                Sidebar: "linear-gradient(180deg, rgba(13, 22, 20, 0.98) 0%, rgba(6, 11, 10, 0.98) 100%)",
                TopBarBackground: "rgba(21, 24, 22, 0.88)",
                HeroBackground: "radial-gradient(circle at top right, rgba(240, 193, 95, 0.12), transparent 30%), linear-gradient(145deg, #1d201d 0%, #242927 55%, #171b18 100%)",
                HeroGridLines: "linear-gradient(90deg, rgba(240, 193, 95, 0.04), transparent 30%), repeating-linear-gradient(-35deg, rgba(255, 255, 255, 0.02), rgba(255, 255, 255, 0.02) 10px, transparent 10px, transparent 24px)",
                ForecastBackground: "radial-gradient(circle at top right, rgba(240, 193, 95, 0.10), transparent 28%), linear-gradient(145deg, #1d201d 0%, #242927 55%, #171b18 100%)",
                ForecastSurface: "rgba(26, 31, 29, 0.92)",
                Card: "rgba(34, 40, 37, 0.94)",
                MetaChip: "rgba(41, 49, 45, 0.88)",
                MetricPrimary: "linear-gradient(145deg, rgba(240, 193, 95, 0.14), rgba(33, 71, 64, 0.24))",
                HeroMetricPrimary: "linear-gradient(145deg, rgba(18, 30, 28, 0.98), rgba(27, 54, 48, 0.98))",
                Line: "rgba(247, 243, 234, 0.10)",
                SubtleLine: "rgba(247, 243, 234, 0.16)",
                SidebarLine: "rgba(255, 255, 255, 0.12)",
                Ink: "#f7f3ea",
                Muted: "#d7d1c5",
                Faint: "#b9b1a3",
                TopBarMeta: "#c8c0b2",
                SidebarInk: "#f7f3ea",
                Accent: "#f0c15f",
                AccentStrong: "#f4ce7f",
                SidebarAccent: "#2b3a36",
                SelectionBackground: "#f7f3ea",
                NavActiveBackground: "rgba(240, 193, 95, 0.14)",
                ShadowSoft: "0 18px 38px rgba(0, 0, 0, 0.28)",
                ShadowStrong: "0 24px 54px rgba(0, 0, 0, 0.34)",
                ShadowBloom: "0 20px 42px rgba(0, 0, 0, 0.40)",
                Glow: "#f0c15f"));

    /// <summary>
    /// The collection expression fixes the order Strawberry, Blueberry, MixedBerry, which is also
    /// the order Get searches. Static readonly fields initialize in the order they appear, so this
    /// field must stay below the three theme fields. If it were moved above them, it would capture
    /// three nulls and Get would throw when reading theme.Key. Callers cannot add themes through
    /// the IReadOnlyList interface.
    /// </summary>
    public static readonly IReadOnlyList<WorkspaceThemeDefinition> All =
    [
        Strawberry,
        Blueberry,
        MixedBerry
    ];

    /// <summary>
    /// Scans All linearly, comparing each theme's Key with OrdinalIgnoreCase, so "BlueBerry" and
    /// "BLUEBERRY" both return Blueberry. string.Equals returns false for a null key against every
    /// theme, so Get(null) falls through to Default, as does an unknown key such as "cherry". The
    /// result is never null while MixedBerry is assigned.
    /// </summary>
    public static WorkspaceThemeDefinition Get(string? key) =>
        All.FirstOrDefault(theme => string.Equals(theme.Key, key, StringComparison.OrdinalIgnoreCase)) ?? Default;
}
