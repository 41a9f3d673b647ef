/*
 * Resolves a formatting object's font-family, font-weight and font-style into an ILogicalFont for
 * measuring and rendering, using the FontFinder's database to match names. getFont and getFonts
 * split the comma-separated family list, keep only names the database knows, and call
 * getFontByName first with an exact-name requirement and then without it. getFontByName builds a
 * lowercased "name+weight+style" key and checks the shared _documentFonts map. On a miss it asks
 * the database for a best match and either uses a built-in font or loads a TrueType or Type 1
 * file, with Helvetica variants when matching or loading fails. Loaded fonts are also cached per
 * file in a second map, so a face reached through several keys is loaded and numbered once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.fontdatabase;
using ibex4.fonts.generated;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.fonts
{
    /// <summary>
    /// FFontFactory
    /// </summary>
    internal class FFontFactory
    {
        /// <summary>
        /// Sentinel code point: getFont returns the first font it resolves without calling
        /// getSupportsCodePoint.
        /// </summary>
        public const int CODE_POINT_IGNORED = -1;

        /// <summary>
        /// Shared standard-font instances, created once per process; getFontByName returns the
        /// Helvetica ones when nothing else matches or loading fails.
        /// </summary>
        public static readonly ILogicalFont COURIER = new Courier();
        public static readonly ILogicalFont COURIERBOLD = new CourierBold();
        public static readonly ILogicalFont COURIERITALIC = new CourierOblique();
        public static readonly ILogicalFont COURIERBOLDITALIC = new CourierBoldOblique();
        public static readonly ILogicalFont HELVETICA = new Helvetica();
        public static readonly ILogicalFont HELVETICABOLD = new HelveticaBold();
        public static readonly ILogicalFont HELVETICAITALIC = new HelveticaOblique();
        public static readonly ILogicalFont HELVETICABOLDITALIC = new HelveticaBoldOblique();
        public static readonly ILogicalFont TIMES = new TimesRoman();
        public static readonly ILogicalFont TIMESBOLD = new TimesBold();
        public static readonly ILogicalFont TIMESITALIC = new TimesItalic();
        public static readonly ILogicalFont TIMESBOLDITALIC = new TimesBoldItalic();
        public static readonly ILogicalFont ZAPF = new ZapfDingbats();
        public static readonly ILogicalFont SYMBOL = new Symbol();

        /// <summary>
        /// Set to true around each getFontByName call from getFont and getFonts, and reset in a
        /// finally block so a thrown exception cannot leave it set; it silences the "cannot be
        /// found" warning during those probes.
        /// </summary>
        private bool _suppressUsedButNotDefinedMessage;
        /// <summary>
        /// Counter for unique font names; both the TrueType ("F-") and Type 1 ("Font-") paths
        /// post-increment it, so names stay distinct across both kinds within one factory.
        /// </summary>
        private long _fontNumberSource;

        // store opened fonts in a cache so that they can be re-used,
        // saving resources and reducing the size of the generated file
        // it is populated by the method makeTTFont
        private ExtendedMap<object, object> _truetype_fonts_by_filename = new ExtendedMap<object, object>();
        /// <summary>
        /// Type 1 cache keyed by the .pfm file name, filled by makeType1Font.
        /// </summary>
        private ExtendedMap<object, object> _type1fontsByFileName = new ExtendedMap<object, object>();

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private ExtendedMap<object, object> _fontsInformed = new ExtendedMap<object, object>();

        // the default font, used if no other font can be found
        private ILogicalFont _fallback = HELVETICA;
        //map of our fonts
        private ExtendedMap<object, object> _documentFonts = new ExtendedMap<object, object>();
        /// <summary>
        /// Source of the font database used for every name check and best-match lookup.
        /// </summary>
        private readonly FontFinder m_fontFinder;

        internal FFontFactory(FontFinder finder)
        {
            m_fontFinder = finder;
        }

        /// <summary>
        /// given a target (source) and a code point we first try each known family
        /// requiring an exact name match.  if that fails, we try each family again
        /// without requiring an exact match.  if that also fails we return helvetica.
        /// </summary>
        /// <param name="source">the FObj requesting the font</param>
        /// <param name="InCodePoint">
        /// the Unicode code-point value, or 
        /// CODE_POINT_IGNORED (-1) which results in a font being returned 
        /// without calling getSupportsCodePoint
        /// </param>
        /// <returns></returns>
        public ILogicalFont getFont(ObjectWithAttributes source, int InCodePoint)
        {
            // The rendering context is read once and passed down to getFontByName, which needs it
            // for font callbacks, loading and subset settings.
            FRenderingContext rc = source.getRC();

            // Raw font-family property, possibly a list such as "'Arial', Times".
            String fontFamily = source.get(Ids.FONT_FAMILY).getString(source);
            //separate font family from a coma delimited set of families 
            //the client requested

            //obtain a list of font families/names
            List<String> familyList = new List<String>();


            // li_18-property-whitespace.fo contains white space around the family names
            if (fontFamily.IndexOf(",") == -1)
            {
                // A value with no comma is kept as is, without trimming or quote removal here;
                // getFontByName strips one quote at each end later.
                familyList.Add(fontFamily);
            }
            else
            {
                // Each entry is trimmed, then loses at most one leading and one trailing quote of
                // either kind: "'Arial'" and " Times" become "Arial" and "Times".
                foreach (string s in   StringHelper.Split(fontFamily, ',' ))
                {
                    string ss = s.Trim();
                    if (ss.StartsWith("\"")
                        || ss.StartsWith("'"))
                        ss = ss.Substring(1);
                    if (ss.EndsWith("\"")
                        || ss.EndsWith("'"))
                        ss = ss.Substring(0, ss.Length - 1);
                    familyList.Add(ss);
                }
            }

            //now only keep the fonts that can be matched

            List<String> newFamilyList = new List<String>();
            FontFinder fFinder = m_fontFinder;

            FFontDatabase fdb = fFinder.getDB();
            foreach (String fontName in familyList)
            {

                // Unknown names are dropped before any lookup, so if no name survives both loops
                // are skipped and Helvetica is returned.
                if (fdb.IsFontKnown(fontName))
                {
                    newFamilyList.Add(fontName);
                }
            }
            familyList = newFamilyList;

            //iterate over all families, in order to find the first that matches
            //the requested code point (UCS-4 unicode character)
            int lastIndex = familyList.Count;
            // Index of the last surviving family; that family is returned without a code-point
            // check, so a later family is never skipped in favour of the default.
            int lastFirstIndex = lastIndex - 1;

            // The first pass accepts only fonts the database matches; with exactMatch true
            // getFontByName returns null instead of a Helvetica substitute.
            bool exactMatch = true;
            for (int i = 0; i < lastIndex; i++)
            {
                String fontFamilyOrAlias = familyList[i];

                try
                {
                    // Silences the "cannot be found" warning while probing, since a failed family
                    // here is not an error.
                    _suppressUsedButNotDefinedMessage = true;
                    ILogicalFont font = getFontByName(rc, source,
                                                                 fontFamilyOrAlias, exactMatch);
                    if (font != null)
                    {
                        //now check if the font supports that code point
                        if (lastFirstIndex == i || FFontFactory.CODE_POINT_IGNORED == InCodePoint)
                        {
                            // Returned without testing the glyph when this is the last family or
                            // the caller passed CODE_POINT_IGNORED; for example, with families [A,
                            // B] and code point 0x4E2D, A is returned only if it supports it,
                            // while B is returned as is.
                            return font;
                        }
                        // An earlier family that lacks the glyph is passed over so a later family
                        // in the list can supply it.
                        if (font.getSupportsCodePoint(InCodePoint))
                        {
                            return font;
                        }
                    }
                }
                finally
                {
                    // Restored even if getFontByName throws, so later calls still log missing
                    // fonts.
                    _suppressUsedButNotDefinedMessage = false;
                }
            }

            // Second pass: getFontByName may now substitute a Helvetica variant when the database
            // has no match, so this pass returns a font whenever any family survived filtering.
            exactMatch = false;
            for (int i = 0; i < lastIndex; i++)
            {
                String fontFamilyOrAlias = familyList[i];

                try
                {
                    _suppressUsedButNotDefinedMessage = true;
                    ILogicalFont font = getFontByName(rc, source,
                                                               fontFamilyOrAlias, exactMatch);
                    if (font != null)
                    {
                        //now check if the font supports that code point
                        if (lastFirstIndex == i || FFontFactory.CODE_POINT_IGNORED == InCodePoint)
                        {
                            return font;
                        }
                        if (font.getSupportsCodePoint(InCodePoint))
                        {
                            return font;
                        }
                    }
                }


                finally
                {
                    _suppressUsedButNotDefinedMessage = false;
                }
            }

            //given font name is not in the database, so we use helvetica
            return HELVETICA;
        }

        /// <summary>
        /// Builds a list of all the fonts that can be matched to the names given by the font family
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public List<ILogicalFont> getFonts(ObjectWithAttributes source)
        {
            // Unlike getFont, this collects every font found instead of stopping at the first one.
            FRenderingContext RC = source.getRC();
            List<ILogicalFont> returnFonts = new List<ILogicalFont>();

            String fontFamily = source.get(Ids.FONT_FAMILY)
                .getString(source);

            //separate font family from a coma delimited set of families 
            //the client requested
            ExtendedList<String> newFamilyList = new ExtendedList<String>();

            if (fontFamily.IndexOf(",") == -1)
            {
                // A single family is added as given; only the comma-separated path runs entries
                // through FontFinder.TrimStringRemoveQuotesToLower.
                newFamilyList.push_back(fontFamily);
            }
            else
            {
                foreach (String family in StringHelper.Split(fontFamily, ','))
                {
                    // Each list entry is trimmed and then passed through
                    // FontFinder.TrimStringRemoveQuotesToLower before the database check.
                    String trimmedFamily = FontFinder.TrimStringRemoveQuotesToLower(family.Trim());
                    newFamilyList.push_back(trimmedFamily);
                }
            }

            //now only keep the fonts that can be matched

            ExtendedList<String> finalFamilyList = new ExtendedList<String>();
            foreach (String fontName in newFamilyList)
            {
                // Only names the database knows are kept; the database is fetched again for each
                // name.
                if (m_fontFinder.getDB().IsFontKnown(fontName))
                {
                    finalFamilyList.Add(fontName);
                }
            }
            newFamilyList = finalFamilyList;

            //iterate over all families, in order to find the first that matches
            //the requested code point (UCS-4 unicode character)
            int lastIndex = newFamilyList.size();


            bool exactMatch = true;
            // Exact pass: a family yields a font only when the database returns a match.
            for (int i = 0; i < lastIndex; i++)
            {
                String fontFamily2 = newFamilyList.getAt(i);

                try
                {
                    _suppressUsedButNotDefinedMessage = true;
                    ILogicalFont font = getFontByName(RC, source,
                                                               fontFamily2, exactMatch);
                    if (font != null)
                    {
                        // A font resolved here can be added again by the second pass, since that
                        // pass walks the same list and getFontByName answers both from the same
                        // cache.
                        returnFonts.Add(font);
                    }
                }
                finally
                {
                    _suppressUsedButNotDefinedMessage = false;
                }
            }

            exactMatch = false;
            // Non-exact pass: getFontByName can substitute a Helvetica variant, so each surviving
            // family contributes a font here.
            for (int i = 0; i < lastIndex; i++)
            {
                String fontFamily2 = newFamilyList.getAt(i);
                try
                {
                    _suppressUsedButNotDefinedMessage = true;
                    ILogicalFont font = getFontByName(RC, source,
                                                               fontFamily2, exactMatch);
                    if (font != null)
                    {
                        // Fonts are appended in family order: exact-pass results first, then
                        // second-pass results.
                        returnFonts.Add(font);
                    }
                }
                finally
                {
                    _suppressUsedButNotDefinedMessage = false;
                }
            }

            //now add the default to make sure we have one for displaying generic characters
            returnFonts.Add(HELVETICA);

            // Never empty: Helvetica is always appended last.
            return returnFonts;
        }

        /// <summary>
        /// given a font name (which is in the database),
        /// returns a font instance
        /// which can be used for measurements and rendering
        /// </summary>
        private ILogicalFont getFontByName(FRenderingContext rc,
                                                      ObjectWithAttributes source,
                                                      String InFontName,
                                                      bool bRequireExactNameMatch)
        {
            //first we strip the quotations. font Names are often passed
            //  with ' ' or " " or none.
            //      Initially we just check the first and last char before lowering
            //      the name.
            if (InFontName != null && InFontName.Length > 0)
            {
                // first character
                char c = InFontName[0];
                // A single leading quote of either kind is removed, and the length is checked
                // again before looking at the last character, so a name made of one quote becomes
                // empty instead of throwing.
                if (c == '"' || c == '\'')
                    InFontName = InFontName.Substring(1, InFontName.Length - 1);
                if (InFontName.Length > 0)
                {
                    //last character
                    c = InFontName[InFontName.Length-1];
                    // Likewise only one trailing quote is removed; inner quotes stay.
                    if (c == '"' || c == '\'')
                        InFontName = InFontName.Substring(0, InFontName.Length - 1);
                }
            }

            //find weight and style
            String fontWeight = source.get(Ids.FONT_WEIGHT)
                .getString(source);
            String fontStyle = source.get(Ids.FONT_STYLE)
                .getString(source);
            //create mangled font name with definition
            String fontNamePlus = InFontName + "+" + fontWeight + "+" + fontStyle;
            // The pre-lowercasing name is kept and later passed to the loaders as the font's
            // windows name.
            String nameBeforeSubstitution = InFontName;

            // The cache key is lowercased, so "Arial+Bold+Italic" and "arial+bold+italic" share
            // one entry; fontWeight and fontStyle themselves keep their case for the comparisons
            // below.
            fontNamePlus = fontNamePlus.ToLower();
            InFontName = InFontName.ToLower();

            // see if the font has been subject to substitution before and
            //have a register of it already

            ILogicalFont font;
            // The cache is read first; a null from the map is treated as "not cached yet".
            font = (ILogicalFont)_documentFonts[fontNamePlus];
            if (font != null)
            {
                return font;
            }

            string combined = fontNamePlus;

            //was not there so must continue and search into our fonts
            //to match the specifications

            //try the font database first 
            string combinedBeforeSubstitution = combined;
            // The database picks the best entry for the lowercased name, weight and style; a null
            // result means no usable match.
            FontDatabaseMatchResult result = m_fontFinder.getDB().getBestMatch(InFontName, fontWeight, fontStyle);

            if (result == null)
            {
                // In the exact pass a miss returns null without caching, so the non-exact pass can
                // still try this name.
                if (bRequireExactNameMatch)
                {
                    return null;
                }

                Logger.getLogger().warning("no font found for name='" + InFontName
                                            + "' weight='" + fontWeight + "' style='" + fontStyle + "'");
                // The weight and style strings are compared case-sensitively, so only "bold" and
                // "italic" exactly pick the bold or italic variant.
                if ("bold".Equals(fontWeight) && "italic".Equals(fontStyle))
                {
                    font = HELVETICABOLDITALIC;
                }
                else if ("bold".Equals(fontWeight))
                {
                    font = HELVETICABOLD;
                }
                else if ("italic".Equals(fontStyle))
                {
                    font = HELVETICAITALIC;
                }
                else
                {
                    font = HELVETICA;
                }
                // The substitute is cached under the full key, so the warning above is logged once
                // per name, weight and style combination.
                _documentFonts[combined] = font;
                return font;
            }

            FontDatabaseEntry entry = result.entry;
            // Built-in entries carry their logical font, so no file is loaded.
            if (entry.type == ibex4.constants.font_type.builtin)
            {
                _documentFonts[combined] = entry.logical;
                font = entry.logical;
                return font;
            }
            else if (entry.type == ibex4.constants.font_type.callback_truetype 
                            || entry.type == ibex4.constants.font_type.callback_type1) 
            {
                // Without a callback on the rendering context nothing is loaded here; font stays
                // null and later becomes Helvetica.
                if (rc.getFontCallback() == null)
                {
                    Logger.getLogger().warning("font callback function not defined");
                    //do the defaults here and fallthrough
                }
                else
                {
                    // Callback TrueType entries go through the same loader as file fonts;
                    // makeTTFont substitutes the callback identifier for a missing filename.
                    if (entry.type == ibex4.constants.font_type.callback_truetype)
                    {
                        font = loadTrueTypeFont(rc, result, entry, InFontName, fontStyle,
                                                     combined, nameBeforeSubstitution, combinedBeforeSubstitution);
                    }
                    if (entry.type == ibex4.constants.font_type.callback_type1)
                    {
                        // Type 1 callback entries return Helvetica directly without caching it.
                        Logger.getLogger().info("Callbacks for type 1 fonts are not implemented");
                        return HELVETICA;
                    }

                }
            }
            // In-memory and file TrueType fonts share loadTrueTypeFont; makeTTFont chooses the
            // load method from the entry type.
            if (entry.type == ibex4.constants.font_type.truetype_from_memory)
            {
                font = loadTrueTypeFont(rc, result, entry, InFontName, fontStyle,
                                             combined, nameBeforeSubstitution, combinedBeforeSubstitution);
            }
            if (entry.type == ibex4.constants.font_type.truetype)
            {
                font = loadTrueTypeFont(rc, result, entry, InFontName, fontStyle,
                                             combined, nameBeforeSubstitution, combinedBeforeSubstitution);
            }
            // Type 1 entries are loaded from their .pfb and .pfm files.
            if (entry.type == ibex4.constants.font_type.type1)
            {
                font = LoadType1Font(rc, result, entry, InFontName,
                                         fontStyle, combined, nameBeforeSubstitution, 
                                         combinedBeforeSubstitution);

            }

            // Any type that produced no font, including a callback entry with no callback, falls
            // back to Helvetica and is cached so the lookup is not repeated.
            if (font == null)
            {
                font = HELVETICA;
                _documentFonts[combined] = font;
                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = font;

            }

            if (font != null)
            {
                // At this point font is never null, so this return ends every path that reaches
                // it.
                return font;
            }

            //still null, we couldn't do anything else for this
            //font, use Helvetica as a last resort

            ILogicalFont searchedForFont = null;
            if (InFontName != null)
            {
                InFontName = InFontName.Trim();

            }
            if (InFontName == null || InFontName.Length == 0)
            {
                //the developper did not specify a font family name;
                //we just use the default
                Logger.getLogger().warning("Empty or null font-name using "
                                            + _fallback.getBaseFont());
                searchedForFont = _fallback;
            }
            else
            {
                searchedForFont
                    = (ILogicalFont)_documentFonts[InFontName.ToLower()];
                if (searchedForFont == null)
                {
                    if (!_suppressUsedButNotDefinedMessage)
                    {
                        Logger.getLogger().warning("Font " + InFontName + " cannot be found, using " + _fallback.getBaseFont());
                    }
                    searchedForFont = _fallback;
                    _documentFonts[InFontName.ToLower()] = searchedForFont;
                }
            }

            return searchedForFont;
        }

        /// <summary>
        /// Loads or reuses a TrueType face for the key combined and returns it, falling back to
        /// Helvetica on failure. combined and combinedBeforeSubstitution are both set by
        /// getFontByName to the same key, so the extra stores are skipped in calls from there.
        /// </summary>
        private ILogicalFont loadTrueTypeFont(FRenderingContext rc,
            FontDatabaseMatchResult result,
            FontDatabaseEntry entry,
            String fontName,
            String fontStyle,
            String combined,
            String windowsName,
            String combinedBeforeSubstitution)
        {
            //first we check if the match is based on a faux font
            //using the font loaded earlier
            if (result != null && result.useFakeBold)
            {
                // When the database requests a faked bold, the regular-weight face is looked up
                // under "name+normal+style", e.g. "arial+normal+italic".
                String boldCombined =
                    fontName + "+normal+" + fontStyle;

                ILogicalFont std =
                    (ILogicalFont)_documentFonts[boldCombined];
                if (std == null)
                {
                    // The regular face is loaded under that key first if it is not cached yet.
                    makeTTFont(rc, entry, boldCombined, true, windowsName, entry.truetype_collection_index);
                    std = (ILogicalFont)_documentFonts[boldCombined];
                }
                if (std != null)
                {
                    // The regular face is wrapped and cached under the bold key, so both keys keep
                    // pointing at the same loaded file.
                    BoldFontShim fakeBold = new BoldFontShim(std);
                    _documentFonts[combined] = fakeBold;
                    return fakeBold;
                }
            }


            ILogicalFont ttf = null;
            try
            {
                //we use unciode as standard now
                bool code_pageisunicode = true;
                // makeTTFont reports through the cache instead of a return value, so the result is
                // read back from _documentFonts under the same key.
                makeTTFont(rc, entry, combined, code_pageisunicode, windowsName, entry.truetype_collection_index);
                ttf = (ILogicalFont)_documentFonts[combined];
                // The font is also stored under the pre-substitution key when it differs, so a
                // later request using that key hits the cache.
                if (ttf != null && !combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            catch (Exception)
            {
                // Exceptions that escape makeTTFont end in Helvetica, cached under both keys.
                ttf = HELVETICA;
                _documentFonts[combined] = ttf;
                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            // A load that left nothing under the key also ends in Helvetica, cached so the load is
            // not tried again.
            if (ttf == null)
            {
                ttf = HELVETICA;
                _documentFonts[combined] = ttf;
                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            return ttf;
        }

        /// <summary>
        /// Loads a TrueType face and stores it in _documentFonts under the lowercased name; returns
        /// nothing, so callers read the result from the cache. Failures store the fallback font
        /// instead of throwing.
        /// </summary>
        public void makeTTFont(FRenderingContext rc, FontDatabaseEntry entry,
          String name, bool unicode, String windowsName, int ttc_collection_index)
        {
            if (entry.type == ibex4.constants.font_type.truetype_from_memory)
            {
                // In-memory fonts without a filename get a fresh GUID as one, so each gets its own
                // cache key; the GUID is written back into the entry, so later calls reuse it.
                if (entry.filename == null || entry.filename.Length == 0)
                {
                    entry.filename = Guid.NewGuid().ToString();
                }
            }
            if (entry.type == ibex4.constants.font_type.callback_truetype
                || entry.type == ibex4.constants.font_type.callback_type1)
            {
                // Callback fonts use their callback identifier as the filename when none is set,
                // if the identifier is not empty.
                if (entry.filename == null || entry.filename == "")
                {
                    if (entry.callback_identifier != "")
                    {
                        entry.filename = entry.callback_identifier;
                    }
                }
            }


            //File is null, or the name is null - nothing to make
            if (entry.filename == null || name == null)
                return;

            StringBuilder sb = new StringBuilder();
            // The builder is reused later for the unique name.
            sb.Append(entry.filename).Append("-true-").Append(unicode);
            // The cache is keyed by filename and collection index. A second name, weight or style
            // that maps to the same face reuses the loaded font instead of embedding it again.
            String fileKey = ttc_collection_index == 0 ? entry.filename : entry.filename + "#" + ttc_collection_index;
            ILogicalFont tmp = (ILogicalFont)_truetype_fonts_by_filename[fileKey];
            if (tmp != null)
            {
                // The same file and collection index map to one font object, so a second key
                // shares its unique name instead of loading the file again.
                _documentFonts[name.ToLower()] = tmp;

                return; //Already done this font, just return the result
            }
            TTFFileReader ttfr = new TTFFileReader();
            try
            {
                // In-memory fonts load from the entry's byte data, with the filename passed along
                // as an identifier; others load from the file path.
                if (entry.type == ibex4.constants.font_type.truetype_from_memory)
                {
                    ttfr.Load(rc, entry.font_data, ttc_collection_index, entry.filename);
                }
                else
                {
                    ttfr.Load(rc, entry.filename, ttc_collection_index);
                }

                // A null result is left uncached here, so the caller falls back to Helvetica.
                ILogicalFont result_font = ttfr.makeUnicodeFont(rc);
                if (result_font != null)
                {

                    // The subsetting setting comes from the rendering context.
                    result_font.canSubset(rc.Settings.SubsetFonts);

                    sb.Length = 0;
                    // The counter makes names like "F-0", "F-1"; it advances only after a
                    // successful load.
                    sb.Append("F-").Append(_fontNumberSource++);

                    result_font.setUniqueName(sb.ToString());
                    result_font.setWindowsName(windowsName);

                    // Stored under the key the caller will read back, then under the file key for
                    // sharing.
                    _documentFonts[name.ToLower()] = result_font;

                    //the ccaching of the fonts themselves
                    _truetype_fonts_by_filename[fileKey] = result_font;
                }
            }
            catch (IbexException e)
            {
                // Library exceptions are logged at debug level and other exceptions as warnings;
                // both map the name to _fallback, which starts as Helvetica.
                Logger.getLogger().debug("Failed to load truetype font " + name +
                                               " from file " + entry.filename + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
            catch (Exception e)
            {
                Logger.getLogger().warning("Failed to load truetype font " + name +
                                               " from file " + entry.filename + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
        }

        /// <summary>
        /// Always returns Helvetica, independent of the _fallback field.
        /// </summary>
        public static ILogicalFont getFallback_DEP()
        {
            return HELVETICA;
        }

        //TYPE1 Fonts start here
        private ILogicalFont LoadType1Font(FRenderingContext rc,
            FontDatabaseMatchResult result,
            FontDatabaseEntry entry,
            String fontName,
            String fontStyle,
            String combined,
            String windowsName,
            String combinedBeforeSubstitution)
        {
            //first we check if the match is based on a faux font
            //using the font loaded earlier
            if (result != null && result.useFakeBold)
            {
                // Same faked-bold path as the TrueType loader: the regular face under
                // "name+normal+style" is wrapped in BoldFontShim.
                String boldCombined =
                    fontName + "+normal+" + fontStyle;

                ILogicalFont std =
                    (ILogicalFont)_documentFonts[boldCombined];
                if (std == null)
                {
                    // The regular face is loaded from the entry's .pfb and .pfm files if not
                    // cached yet.
                    makeType1Font(rc, boldCombined, entry.filename, entry.filename_pfm, true, windowsName);
                    std = (ILogicalFont)_documentFonts[boldCombined];
                }
                if (std != null)
                {
                    BoldFontShim fakeBold = new BoldFontShim(std);
                    _documentFonts[combined] = fakeBold;
                    return fakeBold;
                }
            }

            ILogicalFont t1f = null;
            try
            {
                //we use unciode as standard now
                bool code_pageisunicode = true;
                // Like makeTTFont, this fills _documentFonts and the result is read back by key.
                makeType1Font(rc,
                              combined,
                              entry.filename,
                              entry.filename_pfm,
                              code_pageisunicode,
                              windowsName);

                t1f = (ILogicalFont)_documentFonts[combined];
                // Stored under the pre-substitution key as well when it differs.
                if (t1f != null && !combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = t1f;

            }
            catch (Exception)
            {
                // Exceptions and empty results below both end in Helvetica cached under both keys.
                t1f = HELVETICA;
                _documentFonts[combined] = t1f;

                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = t1f;
            }

            if (t1f == null)
            {
                t1f = HELVETICA;
                _documentFonts[combined] = t1f;

                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = t1f;
            }
            return t1f;
        }

        /// <summary>
        /// Loads a Type 1 font from its .pfb and .pfm files into _documentFonts under the
        /// lowercased name; a null for either file or for the name does nothing.
        /// </summary>
        public void makeType1Font(FRenderingContext rc, String name,
                                    String filename_pfb, String filename_pfm, bool unicode, String windowsName)
        {
            //File is null, or the name is null - nothing to make
            if (filename_pfb == null || filename_pfm == null || name == null)
                return;

            StringBuilder sb = new StringBuilder();
            sb.Append(filename_pfb).Append("-true-").Append(unicode);
            // The file cache is keyed by the .pfm name only, so different .pfb files paired with
            // the same .pfm share one font.
            ILogicalFont tmp = (ILogicalFont)_type1fontsByFileName[filename_pfm];
            if (tmp != null)
            {
                _documentFonts[name.ToLower()] = tmp;

                return; //Already done this font, just return the result
            }
            Type1FileReader t1 = new Type1FileReader();
            try
            {
                // Both files are needed: the reader loads them together before building the font.
                t1.load(rc, filename_pfb, filename_pfm);
                ILogicalFont result_font = t1.makeUnicodeFont();
                if (result_font != null)
                {
                    result_font.canSubset(rc.Settings.SubsetFonts);

                    sb.Length = 0;
                    // Type 1 unique names use the "Font-" prefix but the same counter as TrueType,
                    // e.g. "F-0" then "Font-1".
                    sb.Append("Font-").Append(_fontNumberSource++);

                    result_font.setUniqueName(sb.ToString());
                    result_font.setWindowsName(windowsName);

                    _documentFonts[name.ToLower()] = result_font;

                    _type1fontsByFileName[filename_pfm] = result_font;
                }
            }
            catch (IbexException e)
            {
                // Both exception kinds log a warning and map the name to the fallback.
                Logger.getLogger().warning("Failed to load truetype font " + name +
                                               " from file " + filename_pfb + "/" + filename_pfm + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
            catch (Exception e)
            {
                Logger.getLogger().warning("Failed to load truetype font " + name +
                                               " from file " + filename_pfb + "/" + filename_pfm + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
        }

        /// <summary>
        /// Callback variant of loadTrueTypeFont: same Helvetica fallback and dual-key caching, but
        /// the loading goes through makeTTFontFromCallbackArray.
        /// </summary>
        private ILogicalFont loadTrueTypeFontFromCallbackArray(FRenderingContext rc,
            FontDatabaseMatchResult result,
            FontDatabaseEntry entry,
            String fontName,
            String fontStyle,
            String combined,
            String windowsName,
            String combinedBeforeSubstitution,
            byte[] callbackArray)
        {
            ILogicalFont ttf = null;
            try
            {
                //we use unciode as standard now
                bool code_pageisunicode = true;
                // The callback identifier and the array are handed to the loader, which caches the
                // result by that identifier.
                makeTTFontFromCallbackArray(rc, combined, code_pageisunicode, windowsName, entry.truetype_collection_index, entry.callback_identifier, callbackArray);
                ttf = (ILogicalFont)_documentFonts[combined];
                if (ttf != null && !combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            catch (Exception)
            {
                ttf = HELVETICA;
                _documentFonts[combined] = ttf;
                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            if (ttf == null)
            {
                ttf = HELVETICA;
                _documentFonts[combined] = ttf;
                if (!combined.Equals(combinedBeforeSubstitution))
                    _documentFonts[combinedBeforeSubstitution] = ttf;
            }
            return ttf;
        }

        /// <summary>
        /// Builds a font for a callback-supplied face and caches it under the callback identifier
        /// and the lowercased name.
        /// </summary>
        public void makeTTFontFromCallbackArray(FRenderingContext rc,
            String name, bool unicode, String windowsName, int ttc_collection_index,
            String callback_identifier, byte[] callbackArray)
        {
            // Reuses a face already loaded for this identifier, keyed without the collection
            // index.
            ILogicalFont tmp = (ILogicalFont)_truetype_fonts_by_filename[callback_identifier];
            if (tmp != null)
            {
                _documentFonts[name.ToLower()] = tmp;

                return; //Already done this font, just return the result
            }
            TTFFileReader ttfr = new TTFFileReader();

            try
            {
                // The face is loaded through the identifier and collection index; callbackArray is
                // not passed on.
                ttfr.Load(rc, callback_identifier, ttc_collection_index);

                ILogicalFont result_font = ttfr.makeUnicodeFont(rc);
                if (result_font != null)
                {
                    result_font.canSubset(rc.Settings.SubsetFonts);

                    StringBuilder sb = new StringBuilder();
                    sb.Length = 0;
                    // A fresh builder is used here, giving the same "F-" naming as makeTTFont.
                    sb.Append("F-").Append(_fontNumberSource++);

                    result_font.setUniqueName(sb.ToString());
                    result_font.setWindowsName(windowsName);

                    _documentFonts[name.ToLower()] = result_font;

                    //the ccaching of the fonts themselves
                    _truetype_fonts_by_filename[callback_identifier] = result_font;
                }
            }
            catch (IbexException e)
            {
                Logger.getLogger().warning("Failed to load truetype font " + name +
                                               " from file " + callback_identifier + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
            catch (Exception e)
            {
                Logger.getLogger().warning("Failed to load truetype font " + name +
                                               " from file " + callback_identifier + " using " +
                                               _fallback.getBaseFont(), e);
                _documentFonts[name.ToLower()] = _fallback;
            }
        }
    } //end class
} //end namespace
