using System.Collections;

using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.properties.generated;
using ibex4.regularex;
using ibex4.renderer;

namespace ibex4.fonts;

/// <summary>
/// Holds one parsed font shorthand so a repeated string can skip the regex work; selection
/// strategy, size adjust and stretch are not stored.
/// </summary>
class FontParserResult
{
	public string? size;
	public string? family;
	public string? style;
	public string? weight;
	public string? variant;
	public string? lineHeight;
}

/*
 * CSS shorthand
 * http://www.w3.org/TR/CSS21/fonts.html#font-shorthand
 * syntax is
 * font: [ [ <'font-style'> || <'font-variant'> || <'font-weight'> ]? <'font-size'> [ / <'line-height'> ]? <'font-family'> ]
 * example
 * font: normal normal bold 12pt/1.5em verdana, sans-serif
 *
 * 6.7.18
 * initial: not defined for shorthand properties
 * applies to: all elements
 *
 * inherited: yes
 * percentages: font-size / line-height
 *
 * [shorthand properties]
 * font-selection-strategy [css3 wd][value] on/off
 * font-size-adjust [css3 wd] [value] aspect-value
 * font-style [value] normal|italic|oblique
 * font-variant [value] normal | small-caps
 * font-weight [value] normal | bold|bolder|lighter|100|200|300|400|500|600|700|900
 * font-size [value] absolute <absolute-size> | <relative-size> | <length> | <percentage>
 * font-size [unit] 'xx-small'|'x-small'|'small'|'medium'|'large'|'x-large'|'xx-large'|'larger'|'smaller'
 * line-height
 * font-family [value] [[ <family-name> | <generic-family> ] [, <family-name>| <generic-family>]* ]|inherit
 * font-stretch [css3 wd] [value] normal | wider | narrower | ultra-condensed |	extra-condensed | condensed |	semi-condensed |
 * semi-expanded | expanded | extra-expanded | ultra-expanded
 *
 * [generic-families]
 * Glyphs in 'fantasy' and 'cursive' fonts may bear little or no resemblance to the why the character would normally be rendered.
 *
 * serif                (“Times New Roman”, “DejaVu Serif”, “Nimbus Roman No9 L”, Liberation Serif”, “Luxi Serif”, “ Extended”, FreeSerif)
 * sans-serif           (“Arial”, “DejaVu Sans”, “ Extended”,  Bitstream Vera Sans)
 * cursive              (“European Pi”, “Mea Culpa SF”, DejaVu Sans, Bitstream Vera Sans)
 * fantasy              (“Alba Super”, “Critter”, “Cottonwood”, “Critter”, “Hobo BT”)
 * monospace            (“Courier New”, “DejaVu Sans Mono”, “Bitstream Vera Sans Mono”)
 *
 * <family-name>
 * [value] See:
 * non-standard-arial
 * non-standard-times-new-roman
 *
 * e.g glyphs in the Arial font actually come from the Helvetica Neue Font
 *
 * ibex recommended font expansions on linux systems
 * serif (‘Times New Roman’, ‘DejaVu Serif’, ‘Nimbus Roman No9 L’, Liberation Serif’, ‘Luxi Serif’, ‘Dejavu Sans Extended’, FreeSerif)
 *
 * ibex recommended font expansions on windows systems
 * arial (Verdana)
 * sans-serif (Verdana)
 *
 *
 * Time is an IBM manufactured font.
 * Times New Roman is a Microsoft/Monotype font designed to be optimized for Windows
 *
 * sans-serif				should default to	Verdana-Normal
 * times-new-roman			should map to		times
 * Liberation Serif			should map to		times
 * DejaVu Serif				should map to		times
 *
 *
 */
class FontParser
{
	private string  _size;
	private string? _font;
	private string? _family;
	private string? _selectionStrategy;
	private string? _sizeAdjust;
	private string? _stretch;
	private string? _style;
	private string? _variant;
	private string? _weight;
	private string? _lineHeight;

	private ExtendedMap<object, object> _parseCache = new();

	private static ExtendedMap<object, object> _standardNameSubstitutions = new();

	public string? getSize()
		=> _size;

	public string? getFamily()
		=> _family;

	public string? getSelectionStrategy()
		=> _selectionStrategy;

	public string? getSizeAdjust()
		=> _sizeAdjust;

	public string? getStretch()
		=> _stretch;

	public string? getStyle()
		=> _style;

	public string? getVariant()
		=> _variant;

	public string? getLineHeight()
		=> _lineHeight;

	public string? getWeight()
		=> _weight;

	/// <summary>
	/// Parses a CSS font shorthand such as "bold 12pt/1.5em verdana" into the fields above. Results
	/// are cached per exact string, so the same text always yields the same parse even if rc
	/// changes.
	/// </summary>
	public void parseFontAttribute(FRenderingContext rc, string font)
	{
		FontParserResult? cachedResult = (FontParserResult?)_parseCache[font];
		if (cachedResult != null)
		{
			// A cached hit still reloads these two defaults from rc and clears stretch, because
			// the cache does not hold them.
			_selectionStrategy 	= FontSelectionStrategyProperty.getDefault(rc);
			_sizeAdjust 		= FontSizeAdjustProperty.getDefault(rc);
			_stretch 			= null;
			_size 				= cachedResult.size!;
			_family 			= cachedResult.family;
			_style 				= cachedResult.style;
			_variant 			= cachedResult.variant;
			_weight 			= cachedResult.weight;
			_lineHeight 		= cachedResult.lineHeight;
			return;
		}

		_font = font;
		_size = FontSizeProperty.getDefault(rc);
		_family = FontFamilyProperty.getDefault(rc);
		_style = FontStyleProperty.getDefault(rc);
		_variant = FontVariantProperty.getDefault(rc);
		_weight = FontWeightProperty.getDefault(rc);

		// Each match yields a bare token, optionally starting with / or ending in %, or the contents
		// of a double- or single-quoted string. Quoted family names keep their spaces.
		RegexResult result = rc.getRegexWrapperFactory()
			.make(@"(/?[a-z_一-鿿\.\-A-Z0-9]+%?)|(?:""([^""]*)"")|(?:'([^']*)')")
			.execute(_font);

		ArrayList values = new();
		for (int nMatch = 0; nMatch < result.matchCount(); nMatch++)
		{
			for (int nGroup = 1; nGroup < result.groupCount(nMatch); nGroup++)
			{
				string value = result.value(nMatch, nGroup);
				// Empty groups and repeated tokens are dropped, so "normal normal bold" keeps one
				// "normal" and indexes refer to unique tokens.
				if (value is { Length: > 0 } && !values.Contains(value))
				{
					values.Add(value);
				}
			}
		}

		ExtendedList<object> badValueList = new();

		RegexWrapper fontSizeRule        = rc.getRegexWrapperFactory().make(@"^xx\-small$|^x\-small$|^small$|^medium$|^large$|^x\-large$|^xx\-large$|^larger$|^smaller$|^\d+em$|^\d+pt$|^\d+pc$|^\d+%|^\d+$|^[\d|\.]+pt$");
		RegexWrapper lineHeightFontRule  = rc.getRegexWrapperFactory().make(    @"^/\d+pt|^/\d+%");
		RegexWrapper fontStyleFontRule   = rc.getRegexWrapperFactory().make(                         @"^oblique$|^italic$|^backslant$|^roman$");
		RegexWrapper fontVariantFontRule = rc.getRegexWrapperFactory().make(                         @"^small-caps$");
		RegexWrapper fontWeightRule      = rc.getRegexWrapperFactory().make(                         @"^bold$|^bolder$|^lighter$|^100$|^200$|^300$|^400$|^500$|^600$|^700$|^800$|900$|^inherit$");

		string[] vect = (string[])values.ToArray(typeof(string));

		int sizeMatchIdx = -1;
		// The first token that looks like a size splits the list: tokens before it are style,
		// variant or weight, and tokens after it are line height or family.
		for (int n = 0; n < vect.Length; n++)
		{
			if (fontSizeRule.getIsMatch(vect[n]))
			{
				sizeMatchIdx = n;
				_size = vect[n];
				break;
			}
		}
		// With no size found, sizeMatchIdx stays -1, so the style loop does not run and every
		// token is treated as line height or family.
		if (sizeMatchIdx == -1)
		{
			Logger.getLogger().warning("could not find a font size in value '" + _font + "', using 12pt");
			_size = "12pt";
		}

		for (int n = 0; n < sizeMatchIdx; n++)
		{
			int    matches = 0;
			string next    = vect[n];
			// "normal" is skipped because it leaves the defaults already loaded from rc unchanged.
			if (!"normal".Equals(next))
			{
				if (n != sizeMatchIdx && fontVariantFontRule.getIsMatch(next))
				{
					_variant = next;
					matches++;
				}

				if (fontStyleFontRule.getIsMatch(next))
				{
					_style = next;
					matches++;
				}

				if (fontWeightRule.getIsMatch(next))
				{
					_weight = next;
					matches++;
				}

				// A token matching none of the style, variant or weight rules is reported as not
				// understood.
				if (matches == 0)
				{
					badValueList.push_back(next);
				}
			}
		}

		foreach (string bad in badValueList)
		{
			Logger.getLogger().warning("problem parsing font attribute '" + _font + "' did not understand the value '" + bad + "'");
		}

		// The list is cleared and reused below to collect the family names.
		badValueList.clear();

		for (int n = sizeMatchIdx + 1; n < vect.Length; n++)
		{
			string value = vect[n];

			// Only a token starting with "/" followed by pt or % counts as line height. Any other
			// token after the size, such as "/1.5em", ends up in the family.
			if (lineHeightFontRule.getIsMatch(value))
			{
				_lineHeight = value.Substring(1);
			}
			else
			{
				badValueList.push_back(value);
			}
		}

		System.Text.StringBuilder builder = new();
		foreach (string String in badValueList)
		{
			if (builder.Length > 0)
			{
				builder.Append(",");
			}

			builder.Append(String);
		}

		// Family tokens are joined with commas. For "12pt verdana, sans-serif" this gives
		// "verdana,sans-serif".
		_family = builder.ToString();

		if (_family is not { Length: > 0 })
		{
			Logger.getLogger().warning("Cannot find font family in '" + _font + "' using Helvetica");
			_family = "helvetica";
		}

		cachedResult = new();
		cachedResult.weight = _weight;
		cachedResult.family = _family;
		cachedResult.size = _size;
		cachedResult.style = _style;
		cachedResult.variant = _variant;
		cachedResult.lineHeight = _lineHeight;
		// The key is the original string, so strings that differ only in spacing or case get
		// separate cache entries.
		_parseCache.Add(font, cachedResult);
	}

	public static ExtendedMap<object, object> getStandardFontNameSubtitutions()
		=> _standardNameSubstitutions;
}
