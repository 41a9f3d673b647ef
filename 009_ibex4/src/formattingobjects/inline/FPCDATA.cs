/*
 * Holds a run of text as an ordered list of FLetter objects and works out how much inline space it
 * needs for line layout. Text comes in through append, which joins surrogate pairs into single
 * code points. calculateWidth then picks a font for each letter and sets its glyph width, kerning
 * and letter spacing. recalculateWidth sums those widths into allocation_ipd, and for Arabic
 * content it re-measures the word through a temporary block that runs bidi processing.
 * ShapeOneWord replaces the letters with glyphs shaped by HarfBuzz, and the
 * shrinkAndReturnOverflow methods split the letters at a width budget, returning the tail as a new
 * word. mLetters and allocation_ipd are the shared state, so any change to the letters has to be
 * followed by a width recalculation before allocation_ipd is trusted again.
 */
using ibex4.bidi;
using ibex4.constants;
using ibex4.creation;
using ibex4.destinations.pdf;
using ibex4.fonts;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ibex4.formattingobjects.inline
{
    /// <summary>
    /// A word-level inline node whose content is the ordered mLetters list; allocation_ipd,
    /// inherited from the base, caches the summed letter width and is kept in step by
    /// recalculateWidth and by some of the expand and reduce methods below.
    /// </summary>
    class FPCDATA : WordBase,System.ICloneable, IAnObjectWithBorders
    {
        public ExtendedList<FAnnotation> AnnotationsCreatedFromThisWord = new ExtendedList<FAnnotation>();
        /// <summary>
        /// Most members treat a null list as empty, but add_range, ShapeOneWord,
        /// translateUnicodeCharsToAscii and Clone use it directly, so they need it to be non-null.
        /// </summary>
        ExtendedList<FLetter> mLetters = new ExtendedList<FLetter>();
        /// <summary>
        /// Stays unknown until the first getWhitespaceCollapse call, which resolves it once and
        /// reuses the value on later calls.
        /// </summary>
        EWhitespaceCollapse _whiteSpaceCollapse = EWhitespaceCollapse.unknown;
        /// <summary>
        /// Set only on the temporary copy that recalculateWidth builds, so that the copy's own
        /// recalculateWidth does not start another bidi re-measure of the same letters and recurse.
        /// </summary>
        bool _in_shaping_recalculation = false;

        public FPCDATA(FRenderingContext rc, float InFontSize, FLogicalPage page)
            : base(rc)
        {
            // FontSize is the multiplier that calculateWidth, shaping and kerning apply to
            // per-unit glyph metrics.
            FontSize = InFontSize;
        }
        public FPCDATA(FRenderingContext rc)
            : base(rc)
        {
        }

        public override int getLetterCount()
        {
            if (mLetters == null) 
                return 0;
            return mLetters.Count;
        }

        /// <summary>
        /// Yields the letters from last to first; when the list is null an empty list is returned,
        /// so callers can iterate without a null check.
        /// </summary>
        public IEnumerable reversed()
        {
            if (mLetters == null)
                return new ExtendedList<FLetter>();

            return mLetters.Reversed();
        }

        public override bool empty()
        {
            return ExtendedList<FLetter>.empty(mLetters);
        }

        public override bool getHasAnyLetters()
        {
            if (mLetters == null)
                return false;

            if (mLetters.empty())
                return false;
            return true;
        }

        /// <summary>
        /// Gives every letter a font, a glyph width, kerning and optional letter spacing, then sums
        /// them through recalculateWidth. previousOnLine matters only for the first letter, which
        /// kerns against a space when the node before it on the line is a word break.
        /// </summary>
        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
            // recalculateWidth still runs for an empty word, so allocation_ipd is reset to zero
            // instead of keeping a stale value.
            if (empty())
            {
                recalculateWidth();
                return;
            }
            bool BkerningActive = !rc.Settings.DisableKerning;
            // Font handles are resolved lazily, and MainFontHandle below depends on them.
            if (!Fonts.bInitialised)
                AbstractInlinePlacer.AssignFontHandles(rc, this);

            ILogicalFont mainFont = rc.getFont(Fonts.MainFontHandle);
            Property propLetterSpacing = get(Ids.LETTER_SPACING);
            bool bHasApplicableLetterSpacing = false;
            int ApplicableLetterSpacing = 0;
            // A "normal" letter spacing leaves the value at 0; only a nonzero optimum value is
            // later copied onto each letter.
            if (!propLetterSpacing.getIsNormal())
            {
                ApplicableLetterSpacing = propLetterSpacing.get(Ids.OPTIMUM).getMps(this);
                if (ApplicableLetterSpacing != 0)
                    bHasApplicableLetterSpacing = true;
            }

            Property propFontStretch = get(Ids.FONT_STRETCH);
            bool FontStretchApplies = false;
            float FontStretchValue = 1f;
            if (!propFontStretch.getIsAuto(this) && !propFontStretch.getIsNormal())
            {
                string strFontStretch = propFontStretch.getString(this);
                if ("semi-condensed".Equals(strFontStretch))
                {
                    FontStretchValue = 0.85f;
                }
            }

            // Carries the previous letter of this word across iterations so each letter after the
            // first kerns against it.
            FLetter previousLetter = null;
            int nLetterCount = (null == mLetters) ? 0 : mLetters.Count;
            for (int j = 0; j < nLetterCount; j++)
            {
                FLetter L = mLetters[j];
                // Any justification expansion from an earlier pass is cleared whenever widths are
                // recomputed, so getJustified reports false until an expand method runs again.
                L.Alignment = 0;
                bool bCodePointFound = false;
                //if we have a letter, and the existing font has the codepoint
                //Then dont try to use another font
                if (L.LetterFontHandle != 0)
                {
                    // The font is chosen in this order: the letter's current font, then the main
                    // font for shaped glyphs, the main font, the secondary fonts in list order,
                    // and finally the font factory. The first one that supports the code point
                    // wins.
                    if (rc.getFont(L.LetterFontHandle).getSupportsCodePoint(L.CodePoint))
                        bCodePointFound = true;
                }

                // Shaped letters whose glyph maps back to no code point are flagged this way in
                // ShapeOneWord; they are kept on the main font because their GlyphIndex came from
                // it.
                if (!bCodePointFound && L.bHarfbuzzIndexIsValid)
                {
                    L.LetterFontHandle = Fonts.MainFontHandle;
                    bCodePointFound = true;
                }

                if (!bCodePointFound)
                {
                    ILogicalFont mf = rc.getFont(Fonts.MainFontHandle);
                    if (mf != null && mf.getSupportsCodePoint(L.CodePoint))
                    {
                        L.LetterFontHandle = Fonts.MainFontHandle;
                        bCodePointFound = true;
                    }
                }

                if (!bCodePointFound)
                {
                    //if the main font doesnt have it 
                    //try all the secondary fonts
                    foreach (var item in Fonts.SecondaryFontHandles)
                    {
                        ILogicalFont secondaryfont = rc.getFont(item);

                        if (secondaryfont != null && secondaryfont.getSupportsCodePoint(L.CodePoint))
                        {
                            L.LetterFontHandle = item;
                            bCodePointFound = true;
                            break;
                        }
                    }
                }

                if (!bCodePointFound)
                {
                    //The fonts arent necessarily in the right order, the order taken will be on
                    //whichever font is first found to have a glyph for the letter
                    ILogicalFont f = rc.getFontFactory().getFont(this, L.CodePoint);
                    // If the factory finds nothing, the letter falls back to the main font and is
                    // measured there.
                    if (f == null)
                    {
                        L.LetterFontHandle = Fonts.MainFontHandle;
                    }
                    else
                    {
                        L.LetterFontHandle = rc.getFontHandle(f);
                        // When even the factory's font lacks the code point and UseNotDef is set,
                        // only Arabic letters (AL) are rewritten: the code point becomes 0 for a
                        // Unicode main font or a space otherwise, and notdef forces the width
                        // below.
                        if (!f.getSupportsCodePoint(L.CodePoint))
                        {
                            if (rc.Settings.UseNotDef)
                            {
                                if (L.BidiType == EBidiType.AL)
                                {
                                    if (mainFont.getIsUnicode())
                                        L.CodePoint = 0x0000;
                                    else
                                        L.CodePoint = Unicode.SPACE;
                                    L.notdef = true;
                                }
                            }
                        }
                    }
                }
                
                ILogicalFont L_fnt = rc.getFont(L.LetterFontHandle);
                // Width comes from the letter's own font, using both code point and glyph index,
                // scaled by this word's FontSize.
                int letter_width = L_fnt.getWidthOf(L.CodePoint, L.GlyphIndex, FontSize);

                if (L.notdef)
                {
                    // A notdef letter in a Unicode main font gets a fixed width of 1000 per unit
                    // of size, for example 12000 at FontSize 12.
                    if (mainFont.getIsUnicode())
                        letter_width = (int)(1000f * FontSize);
                }
                // A zero width, for example from a missing glyph, falls back to the width of a
                // space in the same font.
                if (letter_width == 0)
                    letter_width = L_fnt.getWidthOf(Unicode.SPACE, 0, FontSize);

                // This runs after the space fallback, so bidi control codes always end with zero
                // width.
                if (BidiControlCodes.getIsControlCode(L.CodePoint))
                    letter_width = 0;

                // Code points in the supplementary private-use range U+100000–U+10FFFF take no
                // space and are suppressed; ShapeOneWord also drops shaped glyphs that map into
                // this range.
                if (L.CodePoint >= 0x100000 &&
                 L.CodePoint <= 0x10FFFF)
                {
                    letter_width = 0;
                    L.suppressed = true;
                }

             
                //if we shaped it , then we KNOW the harfbuzz advance applies - so we prioritise that
                if (L.bHarfbuzzAdvanceApplies)
                {
                    if (L.HarfbuzzAdvance == 0)
                        letter_width = 0; //test - harfbuzz says 0 width
                    // The shaped advance replaces every width chosen above except for the NSM and
                    // soft-hyphen cases that follow. HarfbuzzAdvance is per unit of font size, so
                    // 500 at FontSize 12 gives 6000.
                    letter_width =(int)(L.HarfbuzzAdvance * FontSize);
                }

                // A non-spacing mark sits on the glyph before it, so its advance is zero even when
                // shaping gave it one.
                if (L.BidiType == EBidiType.NSM)
                    letter_width = 0;


                // Soft hyphens stay invisible and take no width; only
                // shrinkAndReturnOverflow_SoftHyphenate turns one back on, and only at a break.
                if (L.CodePoint == Unicode.SOFT_HYPHEN)
                {
                    L.suppressed = true;
                    letter_width = 0;
                }

                L.GlyphWidth = letter_width;

                // Kern values are per unit of size and get scaled, so -50 at FontSize 10 gives
                // -500. The first letter kerns against a space in the main font, and only after a
                // word break; later letters use their own font's pair kerning. Letters flagged
                // with HarfBuzz kerning keep their existing Kerning.
                float kern = 0f;
                if (BkerningActive)
                {
                    if (previousLetter == null)
                    {
                        if (previousOnLine != null)
                        {
                            if (previousOnLine is PCDATA_WordBreakBase)
                            {
                                //OK, we are after a space.
                                kern = mainFont.getKerningX(Unicode.SPACE, L.CodePoint);
                            }
                        }
                    }
                    else
                    {
                        kern = L_fnt.getKerningX(previousLetter.CodePoint, L.CodePoint);
                    }
                    if (!L.bHarfbuzzKerningApplies)
                        L.Kerning = (int)((float)kern * FontSize);
                }

                if (bHasApplicableLetterSpacing)
                {
                     // Stored on each letter in the same units that getMps returned.
                     L.letterspacing = ApplicableLetterSpacing;
                }

                if (FontStretchApplies)
                {
                    L.stretch = FontStretchValue;
                }

                previousLetter = L;
            }

            recalculateWidth();
        }

        /// <summary>
        /// Unlike calculateWidth, this ignores each letter's current font and tries every handle
        /// from GetAllHandles in order, taking the first that supports the code point. Widths and
        /// allocation_ipd are not updated here.
        /// </summary>
        public void AssignFontToEachLetter(FRenderingContext rc)
        {
            if (empty())
                return;

            ILogicalFont mainFont = rc.getFont(Fonts.MainFontHandle);

            FFontFactory factory = rc.getFontFactory();

            int nLetterCount = ExtendedList<FLetter>.size(mLetters);
            List<int> FontsToTry = Fonts.GetAllHandles();
            for (int j = 0; j < nLetterCount; j++)
            {
                FLetter L = mLetters[j];
                bool bCodePointFound = false;

                foreach (int fonthandle in FontsToTry)
                {
                    ILogicalFont x = rc.getFont(fonthandle);
                    if (x != null)
                    {
                        if (x.getSupportsCodePoint(L.CodePoint))
                        {
                            L.LetterFontHandle = fonthandle;
                            bCodePointFound = true;
                            break;
                        }
                    }
                }

                if (!bCodePointFound)
                {
                    // Same factory and notdef fallback as in calculateWidth, applied when none of
                    // the word's own fonts has the code point.
                    ILogicalFont f = factory.getFont(this, L.CodePoint);
                    if (f == null)
                    {
                        L.LetterFontHandle = Fonts.MainFontHandle;
                    }
                    else
                    {
                        L.LetterFontHandle = rc.getFontHandle(f);
                        if (!f.getSupportsCodePoint(L.CodePoint))
                        {
                            if (rc.Settings.UseNotDef)
                            {
                                if (L.BidiType == EBidiType.AL)
                                {
                                    if (mainFont.getIsUnicode())
                                        L.CodePoint = 0x0000;
                                    else
                                        L.CodePoint = Unicode.SPACE;
                                    L.notdef = true;
                                }
                            }
                        }
                    }
                }
                
            }
        }


        public bool getEndsWithNBPS()
        {
            if (empty())
                return false;
            FLetter l = mLetters.last();
            if (l.CodePoint == Unicode.NON_BREAKING_SPACE)
                return true;
            return false;
        }

        /// <summary>
        /// Counts the three hyphen kinds separately; for example "co-op" followed by a soft hyphen
        /// gives ascii 1 and soft 1. An empty word returns the shared HyphenCounts.ZERO instead of
        /// a new object.
        /// </summary>
        public virtual HyphenCounts getHyphenCounts()
        {
            if (empty())
                return HyphenCounts.ZERO;
            HyphenCounts ret = new HyphenCounts();
            foreach (FLetter item in mLetters)
            {
                if (item.CodePoint == '-')
                {
                    ret.ascii++;
                    continue;
                }
                if (item.CodePoint == Unicode.SOFT_HYPHEN)
                {
                    ret.soft++;
                    continue;
                }
                if (item.CodePoint == Unicode.UNICODE_HYPHEN)
                {
                    ret.unicode++;
                    continue;
                }
            }
            return ret;
        }

        /// <summary>
        /// The type is resolved again from each code point rather than read from the letter's
        /// stored BidiType, and the method returns true at the first AN, AL, R, RLE or RLO letter.
        /// </summary>
        public override bool getNeedsBidi(FRenderingContext rc)
        {
            if (ExtendedList<FLetter>.empty(mLetters))
                return false;

            BidiTypeResolver resolver = rc.getBidiTypeResolver();


            int nLetterCount = ExtendedList<FLetter>.size(mLetters);
            for (int j = 0; j < nLetterCount; j++)
            {
                FLetter L = mLetters[j];
                EBidiType type = resolver.getType(L.CodePoint);


                if (type == EBidiType.AN)
                    return true;
                if (type == EBidiType.AL)
                    return true;
                if ((type == EBidiType.R) || (type == EBidiType.RLE)
                    || (type == EBidiType.RLO))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Pushes one type and one code point per letter, so the two lists stay index-aligned with
        /// each other and with the letter order.
        /// </summary>
        public override void appendBidiTypes(FRenderingContext rc, ExtendedList<EBidiType> types, ExtendedList<int> chars)
        {
            if (ExtendedList<FLetter>.empty(mLetters))
                return;

            BidiTypeResolver resolver = rc.getBidiTypeResolver();

            foreach (FLetter L in mLetters)
            {
                EBidiType type = resolver.getType(L.CodePoint);


                types.push_back(type);

                chars.push_back(L.CodePoint);
            }
        }


        /// <summary>
        /// The letter is dropped without notice if the list is null.
        /// </summary>
        public void appendCharacter(char ch, EBidiType bt)
        {
            FLetter L = new FLetter(ch, bt);
            
            if (mLetters != null)
                mLetters.push_back(L);
        }
        
        public void appendCharacter(char ch, BidiTypeResolver resolver)
        {
            appendCharacter(ch, resolver.getType(ch));
        }

        /// <summary>
        /// Builds its own resolver instead of the document's, joins the high and low surrogates
        /// into one code point, and stores a single FLetter for the pair.
        /// </summary>
        public void appendSurrogateCharacter(char ch, char high_value)
        {
            //we need a bidi type resolver for this
            BidiTypeResolver res = new BidiTypeResolver();
            int cv = CharacterProcessor.getSurrogateValue(high_value, ch);
            EBidiType bt = res.getType(cv);
            FLetter L = new FLetter(cv, bt);
            L.CodePoint = CharacterProcessor.getSurrogateValue(high_value, ch);
            if (mLetters != null)
                mLetters.push_back(L);
        }

        public void add_range(ExtendedList<FLetter> letters)
        {
            mLetters.add_range((letters));
        }
        public void AddLetter(FLetter other)
        {
            if (mLetters != null)
                mLetters.push_back(other);
        }

        public void push_front(FLetter other)
        {
            if (mLetters != null)
                mLetters.push_front(other);
        }

        /// <summary>
        /// True as soon as any letter carries a nonzero Alignment, which only the expand methods
        /// set after calculateWidth has reset them.
        /// </summary>
        public bool getJustified()
        {
            if (ExtendedList<FLetter>.empty(mLetters))
                return false;
            bool bJustified = false;
            int nLetterCount = ExtendedList<FLetter>.size(mLetters);
            for (int j = 0; j < nLetterCount; j++)
            {
                FLetter L = mLetters[j];
                if (L.Alignment != 0)
                    bJustified = true;
            }
            return bJustified;
        }

        private bool getHasArabic_NumbersOrText(FRenderingContext rc)
        {
            if (ExtendedList<FLetter>.empty(mLetters))
                return false;
            // The resolver comes from the word's stored rendering context, m_rc, and not from the
            // rc argument.
            BidiTypeResolver resolver = m_rc.getBidiTypeResolver();

            foreach (FLetter f in mLetters)
            {
                if (resolver.getIsArabic(f.CodePoint))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sums getWidth over the letters into allocation_ipd. When bidi is enabled, the final bidi
        /// pass is not running and the word holds Arabic letters or numerals, the word is measured
        /// again inside a temporary block, and a positive result replaces the plain sum.
        /// </summary>
        public override int recalculateWidth()
        {
            allocation_ipd = 0;
            if (ExtendedList<FLetter>.empty(mLetters))
                return allocation_ipd;

            foreach (FLetter L in mLetters)
            {
                allocation_ipd += L.getWidth();
            }

            FRenderingContext rc = getRC();
           
            if ((rc != null) && (rc.GetInFinalBidiProcessing() == false) && (!rc.Settings.DisableBIDI))
            {
                //WE need to recalculate the word using embedded level 1.
                //ie as if we are in an RTL paragraph
                if (getHasArabic_NumbersOrText(rc))
                    if (_in_shaping_recalculation == false)
                    {

                        // The throwaway block gets this word's containing block as its parent, so
                        // calcTraits and property lookups on the copy resolve through real
                        // ancestors.
                        FOBlock b = new FOBlock(rc);
                        FFOLine line = new FFOLine(rc);
                        FPCDATA newfo = new FPCDATA(getRC());

                        b.setParent(this.getContainingBlockLevelNode());
                        line.setParent(b);
                        newfo.setParent(line);
                        newfo.FontSize = FontSize;
                        b.calcTraits();


                        // The flag is set before ApplyBidiToBlock runs on the copy, so the copy's
                        // own width recalculation stops at the plain sum.
                        newfo._in_shaping_recalculation = true;
                        foreach (var item in mLetters)
                        {
                            // The copy gets its own letter list, so shaping it, which clears and
                            // refills that list, leaves this word's letters unchanged.
                            FLetter L = new FLetter(item);
                            newfo.AddLetter(L);
                        }

                     
                        // The copy uses the same font handles as this word, so its shaped glyphs
                        // come from the same main font.
                        newfo.Fonts = new FWordFontList(this.Fonts);
                        line.push_back(newfo);
                        b.push_back_formatted_element(line);
                        line.setParent(b);
                        b.ApplyBidiToBlock(rc, EBidiOperation.WidthCalculation);
                        // A copy that measured zero leaves the plain sum in place.
                        if (newfo.allocation_ipd > 0)
                            allocation_ipd = newfo.allocation_ipd;

                    }
            }
            return allocation_ipd;
        }

        /// <summary>
        /// Replaces the letters with shaped glyphs for right-to-left Arabic text. It works only
        /// when the main font is an FLogicalCompositeFont; otherwise it returns with the letters
        /// unchanged. After the rebuild, PostShapingFixup adjusts code points, and calculateWidth
        /// turns the shaped advances into glyph widths. Any exception is logged, leaving the
        /// letters in whatever state they had reached.
        /// </summary>
        public void ShapeOneWord(FRenderingContext rc, int bidi_start_embedding_level, EBidiOperation BidiOp)
        {
            int nFontHandle = Fonts.MainFontHandle;
            ILogicalFont font = rc.getFont(nFontHandle);
            // The warning does not stop execution; a null font is not a composite font, so the
            // check below returns.
            if (font == null)
            {
                Logger.getLogger().warning("no font found shaping word");
            }
            if (!(font is FLogicalCompositeFont))
                return;

            FLogicalCompositeFont cFont = (FLogicalCompositeFont)font;
            BidiTypeResolver resolver = rc.getBidiTypeResolver();
            try
            {
                string windowsName = font.getWindowsName();
                // Each code point is narrowed to a char to build the string used by the
                // non-HarfBuzz branch.
                char[] arr = new char[mLetters.size()];
                int nIndex = 0;
                foreach (var item in mLetters)
                {
                    arr[nIndex] = (char)item.CodePoint;
                    nIndex++;
                }

                StringBuilder sb = new StringBuilder(new string(arr, 0, arr.Length));

                bool bUseHAL = true;

                if (bUseHAL)
                {
                  
                    var font2 = rc.HarfbuzzHelper.GetCachedFont(nFontHandle);

                    using var buffer = new HarfBuzzSharp.Buffer();

                    // Direction, script and language are fixed before shaping;
                    // GuessSegmentProperties afterwards fills in only properties that are still
                    // unset.
                    buffer.Direction = HarfBuzzSharp.Direction.RightToLeft;
                    buffer.Script = HarfBuzzSharp.Script.Arabic;
                    buffer.Language = new HarfBuzzSharp.Language("ar");

                    StringBuilder sbBackwards = new StringBuilder();
                    // HarfBuzz receives the letters in reverse list order.
                    foreach (var item in mLetters.Reversed())
                    {
                        sbBackwards.Append((char)item.CodePoint);
                    }

                    string backwards = sbBackwards.ToString();
                    buffer.AddUtf16(backwards);
                    buffer.GuessSegmentProperties();

                    font2.Shape(buffer);

                    var glyphInfos = buffer.GlyphInfos;
                    var glyphPositions = buffer.GlyphPositions;

                    // The old letters are cleared only after shaping has returned; from here on
                    // the list is rebuilt, one letter per kept glyph.
                    this.ClearLetters();

                    int sumY = 0;
                    int sumX = 0;

                    // Limits the loop to the shortest of the buffer and the two arrays, so an
                    // index never runs past either glyph array.
                    int len = Math.Min(buffer.Length, Math.Min(glyphInfos.Length, glyphPositions.Length));
                    for (int k = 0; k < len; k++)
                    {
                        var glyphInfo = glyphInfos[k];
                        var glyphPosition = glyphPositions[k];

                        // Glyphs whose reverse-mapped code point falls in U+100000–U+10FFFF
                        // produce no letter at all.
                        int codepoint = cFont.getDescendant().getGlyphForIndex((int)glyphInfo.Codepoint, false);
                        if (codepoint >= 0x100000 &&
                            codepoint <= 0x10FFFF)
                        {

                        }
                        else
                        {
                            FLetter L = new FLetter();
                            L.LetterFontHandle = nFontHandle;
                            L.GlyphIndex = (int)glyphInfo.Codepoint;

                            L.CodePoint = cFont.getDescendant().getGlyphForIndex(L.GlyphIndex, true);
                            // A code point of 0 means the glyph has no reverse mapping; the flag
                            // makes calculateWidth keep the letter on the main font instead of
                            // searching other fonts.
                            if (L.CodePoint == 0)
                                L.bHarfbuzzIndexIsValid = true;
                            L.BidiType = resolver.getType(L.CodePoint);
                            L.Alignment = 0;
                            L.OriginalWord = this;

                            // Stored per unit of font size using integer arithmetic, so an
                            // XAdvance of 5760 gives 500, which calculateWidth later multiplies by
                            // FontSize.
                            L.HarfbuzzAdvance = (glyphPosition.XAdvance * 1000) / 11520;
                            
                            L.bHarfbuzzAdvanceApplies = true;

                            // Offsets are scaled in the same way and then multiplied by FontSize,
                            // so a YOffset of 1152 at FontSize 10 gives 100 and then 1000; the
                            // integer division truncates before the multiply.
                            L.DiacriticYAdjust = (int)(((glyphPosition.YOffset * 1000) / 11520) * FontSize);
                            L.bHarfbuzzDiacriticYAdjustApplies = true;

                            L.bHarfbuzzKerningApplies = true;

                            L.HarfbuzzXOffset = (int)(((glyphPosition.XOffset * 1000) / 11520) * FontSize);
                            L.HarfbuzzXOffsetApplies = true;

                            AddLetter(L);

                            sumY += ((glyphPosition.YAdvance * 1000) / 11520);
                            sumX += (int)(((glyphPosition.XAdvance * 1000) / 11520) * FontSize);
                            // sumX is updated before it is stored, so each letter's cumulative
                            // value includes its own advance.
                            L.HarfbuzzXCumulative = sumX;
                        }
                    }
                }
                else
                {

                    ShapingWrapper shaper = rc.getShapingWrapper();

                    bool bOK2Shape = true;

                    ArabicShaping arabicShaping = new ArabicShaping(12);

                    string result = null;
                    try
                    {
                        result = arabicShaping.shape(sb.ToString());
                    }
                    catch (Exception e)
                    {
                        Logger.getLogger().info("exception from Arabic shaping " + e.Message);
                        bOK2Shape = false;
                    }
                    if (bOK2Shape == false)
                        return;


                    ClearLetters();
                    if (result != null)
                        for (int i = 0; i < result.Length; i++)
                        {

                            int x = result[i];

                            FLetter L = new FLetter(x, resolver.getType(x));
                            L.LetterFontHandle = Fonts.MainFontHandle;
                            L.GlyphIndex = cFont.getGlyphIndexFromCodePoint(L.CodePoint);
                            L.Alignment = 0;
                            L.OriginalWord = this;
                            AddLetter(L);
                        }
                }
                // calculateWidth needs the HarfbuzzAdvance values set above, because it turns them
                // into GlyphWidth before the widths are summed.
                PostShapingFixup(rc);
                calculateWidth(rc, null);
                recalculateWidth();

                if (bUseHAL == false)
                    AdjustDiacriticHeight(font);
            }
            catch (Exception e)
            {
                Logger.getLogger().warning("exception in shaping " + e.Message, e);
            }
        }


        /// <summary>
        /// Decides whether addTextObjectIfKeeping records runs; this holds only for words inside a
        /// basic link.
        /// </summary>
        protected virtual bool getKeepTextObjects()
        {
            if (getInsideABasicLink())
                return true;
            return false;
        }

        /// <summary>
        /// Adds the truncated increase to every letter, spaces included, and leaves allocation_ipd
        /// unchanged, unlike expandFirstCharBy.
        /// </summary>
        public virtual void expandNonSpacesBy(float increase)
        {
            if (mLetters != null)
            {
                foreach (FLetter L in mLetters)
                {
                    L.Alignment += (int)increase;
                }
            }
        }

        /// <summary>
        /// returns the amount the fpcdata increased by
        /// </summary>
        /// <param name="increase"></param>
        /// <returns></returns>
        public override int expandFirstCharBy(int increase)
        {
            if (mLetters != null)
                if (mLetters.size() > 0)
                {
                    // The whole increase goes onto the first letter, and allocation_ipd rises by
                    // the same amount so the cached width stays correct.
                    mLetters.first().Alignment += increase;
                    allocation_ipd += increase;
                    return increase;
                }
            return 0;
        }

        /// <summary>
        /// Only the list is emptied; allocation_ipd keeps its value until the next width
        /// recalculation.
        /// </summary>
        public void ClearLetters()
        {
            if (mLetters != null)
                mLetters.clear();
        }

        /// <summary>
        /// A clone that shares every attribute but starts with a fresh, empty letter list; the
        /// split methods fill it with the overflow letters.
        /// </summary>
        public FPCDATA getCopyWithSameSourceAndAttributes()
        {
            FPCDATA rv = (FPCDATA)this.Clone();
            rv.mLetters = new ExtendedList<FLetter>();
            return rv;
        }

        /// <summary>
        /// Keeps the leading letters whose running width stays strictly inside mps. With mps 1000
        /// and widths 400, 400, 300: after two letters 200 remain, the third would give -100, so
        /// two stay and one moves. A letter that would land exactly on zero also moves. If the
        /// first letter alone reaches mps, every letter moves to the overflow.
        /// </summary>
        public virtual FPCDATA shrinkAndReturnOverflow_NoHyphens(FRenderingContext rc, int mps, bool forced)
        {
            FPCDATA overflow = this.getCopyWithSameSourceAndAttributes();
            int meaningful_pixels = mps;
            int carry_to_index = 0;
            if (ExtendedList<FLetter>.empty(mLetters) == false)
            {
                foreach (FLetter c in mLetters)
                {
                    int d = c.getWidth();
                    if (meaningful_pixels - d <= 0) //we should not use equal to here
                        break;
                    meaningful_pixels -= d;
                    carry_to_index++;
                }

                // This word gets a new list holding the kept prefix; the prefix is then removed
                // from the old list, whose remaining tail goes to the overflow.
                ExtendedList<FLetter> allletters = mLetters;
                mLetters = new ExtendedList<FLetter>();
                for (int j = 0; j < carry_to_index; j++)
                {
                    mLetters.push_back(allletters.getAt(j));
                }
                allletters.RemoveRange(0, carry_to_index);
                overflow.add_range(allletters);
            }

            // Both parts are measured again, and calling calculateWidth on this word also resets
            // fonts, kerning and Alignment for the shortened word.
            overflow.recalculateWidth();
            calculateWidth(rc, null);
            return overflow;
        }

        /// <summary>
        /// A high surrogate is skipped, and the character after it is joined with it into one code
        /// point; a high surrogate at the very end of the string produces no letter.
        /// </summary>
        public void append(String input_string, BidiTypeResolver resolver)
        {
            if (input_string == null)
                return;

            for (int j = 0; j < input_string.Length; j++)
            {
                char ch = input_string[j];
                if (CharacterProcessor.getIsHighSurrogate(ch))
                    continue;
                else
                {
                    if ((j > 0) && (CharacterProcessor.getIsHighSurrogate(input_string[j - 1])))
                        appendSurrogateCharacter(ch, input_string[j - 1]);
                    else
                        appendCharacter(ch, resolver);
                }
            }
        }

        /// <summary>
        /// allocation_ipd is not updated here.
        /// </summary>
        public void deleteLastchar()
        {
            if (mLetters != null)
                mLetters.remove_last();
        }

        /// <summary>
        /// Adds the increase to every letter after the first and keeps allocation_ipd in step; 5
        /// letters with an increase of 20 add 80.
        /// </summary>
        public override int increaseWidthOfEachCharExceptFirst(int increase)
        {
            if (mLetters == null)
                return 0;
            if (mLetters.size() < 1)
                return 0;

            bool bFirst = true;
            int nHowMuchExpanded = 0;
            foreach (FLetter L in mLetters)
            {
                if (bFirst)
                {
                    bFirst = false;
                    continue;
                }
                L.Alignment += increase;
                nHowMuchExpanded += increase;
            }
            allocation_ipd += nHowMuchExpanded;
            return nHowMuchExpanded;
        }

        /// <summary>
        /// Returns amount increased by
        /// </summary>
        /// <param name="increase"></param>
        /// <returns></returns>
        public int increaseWidthOfEachChar(int increase)
        {
            if (mLetters == null)
                return 0;
            if (mLetters.size() < 1)
                return 0;

            // Unlike the method above, allocation_ipd is not adjusted here; the caller gets the
            // total, the letter count times the increase, to account for.
            int nHowMuchExpanded = 0;
            foreach (FLetter L in mLetters)
            {
                L.Alignment += increase;
                nHowMuchExpanded += increase;
            }
            return nHowMuchExpanded;
        }

        //If you override this, you will probably want to override the three following methods
        //getRequiresBidiOrShaping and getRequiresBidiOrShaping_from_parent
        //and getCalculateAutoDataImpl()
        public override bool getIsWhitespace()
        {
            // A null or empty word counts as whitespace; otherwise every letter has to be
            // whitespace.
            if (mLetters != null)
                if (mLetters.size() > 0)
                    foreach (FLetter L in mLetters)
                    {
                        if (L.getIsWhiteSpace() == false)
                            return false;
                    }
            return true;
        }

        public override bool getIsNonBreakingWhitespace()
        {
            // Null and empty both give true; otherwise each letter has to be whitespace or a
            // non-breaking space.
            if (mLetters == null)
                return true;
            foreach (FLetter L in mLetters)
            {
                if ((L.getIsWhiteSpace()==false) && (L.getIsNonBreakingSpace()==false))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Virtual.
        /// few subclasses
        /// </summary>
        /// <returns></returns>
        public virtual bool mustBeRendered()
        {
            return false;
        }

        /// <summary>
        /// True only for a word of exactly one letter, a full stop.
        /// </summary>
        public bool isPeriod()
        {
            if (mLetters == null)
                return false;
            if (mLetters.size() != 1)
                return false;
            if (mLetters.first().CodePoint == '.')
                return true;
            return false;
        }


        /// <summary>
        /// Runs are recorded only when getKeepTextObjects allows it, which limits the list to words
        /// inside links.
        /// </summary>
        public void addTextObjectIfKeeping(FRun TextObject)
        {
            if (getKeepTextObjects() == true)
                TextRunObjectsCreatedByThisWord.Add(TextObject);
        }

        /// <summary>
        /// The copy gets an empty run list and a list object from mLetters.Clone() instead of the
        /// same reference, so adding or removing letters on one word does not change the other's
        /// list.
        /// </summary>
        public override Object Clone()
        {
            FPCDATA rv = (FPCDATA)base.Clone();
            if (TextRunObjectsCreatedByThisWord != null)
                rv.TextRunObjectsCreatedByThisWord = new ExtendedList<FRun>();

            bool bLetters = true;
            if ((m_rc != null) && (m_rc.getBidiCharactersInDocument()))
                bLetters = true;
            if (bLetters)
                rv.mLetters = (ExtendedList<FLetter>)mLetters.Clone();
            else
                rv.mLetters = mLetters;
            return rv;
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so anyone holding the old list through
        /// getLetters keeps it intact.
        /// </summary>
        public void makeNewChildrenList()
        {
            mLetters = new ExtendedList<FLetter>();
        }

        /// <summary>
        /// Appends nothing; it reports whether any letter's stored BidiType, not a freshly resolved
        /// one, is AL.
        /// </summary>
        public bool appendBidiTypes(FRenderingContext rc)
        {
            if (mLetters == null)
                return false;

            if (mLetters.size() == 0)
                return false;
            BidiTypeResolver resolver = rc.getBidiTypeResolver();

            bool bArabicLetter = false;
            foreach (FLetter X in mLetters)
            {
                if (X.BidiType == EBidiType.AL)
                {
                    bArabicLetter = true;
                }
            }
            return bArabicLetter;
        }

        /// <summary>
        /// The first letter's compression and allocation_ipd both drop by amount; for example 300
        /// lowers the cached width by 300.
        /// </summary>
        public void reduceWidthBy(int amount)
        {
            if (mLetters != null)
            {
                if (mLetters.size() > 0)
                {
                    mLetters.first().compression -= amount;
                     allocation_ipd -= amount;
                }
            }
        }

        /// <summary>
        /// Resolved once from the hyphenate property: a specified value of "true" gives collapse,
        /// anything else gives preserve, and the result is cached in _whiteSpaceCollapse.
        /// </summary>
        public EWhitespaceCollapse getWhitespaceCollapse()
        {
            if (_whiteSpaceCollapse == EWhitespaceCollapse.unknown)
            {
                if (get(Ids.HYPHENATE).getSpecifiedEquals("true"))
                    _whiteSpaceCollapse = EWhitespaceCollapse.collapse;
                else
                    _whiteSpaceCollapse = EWhitespaceCollapse.preserve;
            }
            return _whiteSpaceCollapse;
         
        }

        /// <summary>
        /// push and pop bracket the visit, so the visitor sees this word on its stack while
        /// visiting it.
        /// </summary>
        public override void accept(IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);
            visitor.pop();
        }

        /// <summary>
        /// Uppercase and lowercase change every letter. Capitalize uppercases the first letter and
        /// each letter that follows a whitespace letter, and leaves the other letters as they are,
        /// without lowercasing them.
        /// </summary>
        public void transform(eTextTransform effect)
        {
            if (mLetters == null)
                return;
            if (mLetters.empty())
                return;
            if (effect == eTextTransform.lowercase)
            {
                foreach (FLetter L in mLetters)
                {
                    L.transform(eTextTransform.lowercase);

                }
                return;
            }

            if (effect == eTextTransform.uppercase)
            {
                foreach (FLetter L in mLetters)
                {
                    L.transform(eTextTransform.uppercase);

                }
                return;
            }

            if (effect == eTextTransform.capitalize)
            {
                FLetter previousLetter = null;

                foreach (FLetter L in mLetters)
                {
                    if (previousLetter == null)
                    {
                        L.transform(eTextTransform.uppercase);
                    }
                    else
                    {
                        if (previousLetter != null)
                            if (previousLetter.getIsWhiteSpace())
                                L.transform(eTextTransform.uppercase);
                    }

                    previousLetter = L;
                }
                return;
            }
        }

        //Fallible - based on fonts, cffs etc
        public void translateUnicodeCharsToAscii(FRenderingContext rc)
        {
            // Acts only on code points above 0x100 whose font is not Unicode. Type 1 fonts
            // translate through the font, and other fonts through the Unicode-to-ANSI table.
            foreach (FLetter L in mLetters)
            {
                if (L.CodePoint > 0x0100)
                {
                    ILogicalFont thisFont = rc.getFont(L.LetterFontHandle);
                    if (thisFont != null)
                        if (!thisFont.getIsUnicode())
                        {
                            char extend = (char)L.CodePoint;
                            if (thisFont is LogicalType1Font)
                            {
                                LogicalType1Font thisFont2 = (LogicalType1Font)thisFont;
                                L.CodePoint = thisFont2.translate(L.CodePoint);
                            }
                            else
                                L.CodePoint = UnicodeToAnsiTranslator.translate((char)L.CodePoint);

                            // A result of 0 means no mapping was found, so the original code point
                            // is restored.
                            if (L.CodePoint == 0)
                                L.CodePoint = extend;
                            else
                            {
                                // A mapped glyph with zero width at 12pt triggers one fixed
                                // substitution, for a single source code point only.
                                if (thisFont.getWidthOf(L.CodePoint, 0, 12f) == 0)
                                {
                                    if (extend == 8226)
                                    {
                                        L.CodePoint = 183;
                                    }
                                }
                            }
                        }
                }
            }
        }

        public override string getDescriptionForErrorMessages()
        {
            return "pcdata";
        }

        /// <summary>
        /// Builds the text with one char per letter, in list order.
        /// </summary>
        public virtual String extractTextFromChildElements()
        {
            StringBuilder returnValue = new StringBuilder();
            if (!empty())
            {
                foreach (FLetter L in mLetters)
                {
                    returnValue.Append((char)L.CodePoint);
                }
            }
            return returnValue.ToString();
        }

        /// <summary>
        /// True only for a single-letter word that is one of . ) ] } ! or a comma; the check below
        /// 0x2000 keeps the char cast in range before searching the string.
        /// </summary>
        public override bool getTryAndForceOntoLine()
        {
            if (empty())
                return false;
            if (mLetters.size() != 1)
                return false;
            if (mLetters.first() != null)
            { 
            FLetter l = mLetters.first();
            string s = ".)]}!,";
                if (l.CodePoint < 0x2000)
                    if (s.IndexOf((char)l.CodePoint) >= 0)
                        return true;
            }
        
            return false;
        }


        /// <summary>
        /// Estimates the width from the main font alone for every letter, without per-letter fonts,
        /// kerning, spacing or shaping, then adds the left margins of edge start markers. Three
        /// letters at 6000 each plus a 1000 margin give 19000.
        /// </summary>
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            AutoData ret = new AutoData();

            if (checkForSpecifiedWidths(ret))
                return ret;

            if (empty())
                return ret;

            int cnt = mLetters.size();



            if (!Fonts.bInitialised)
                AbstractInlinePlacer.AssignFontHandles(rc, this);

            ILogicalFont mainFont = rc.getFont(Fonts.MainFontHandle);

            //Can happen in refit/extreme edge case
            if (mainFont == null)
            {
                if (m_rc != null) //invalid reference on refit
                    mainFont = m_rc.getFontFactory().getFont(this, -1);
            }

            float FontSize = this.FontSize;

            // A FontSize that was never set falls back to the font-size property, read in points.
            if (FontSize == 0)
                FontSize = get(Ids.FONT_SIZE).getPts(this);

            float mps = 0f;

            if ((mainFont != null) && (mLetters.empty() == false))
            {
                foreach (FLetter L in mLetters)
                {
                    mps += mainFont.getWidthOf(L.CodePoint, 0, FontSize);
                }
            }

            // Edges are counted only when leading_edges is non-empty; in that case the start
            // markers of both leading and trailing edges add their left margins.
            if (leading_edges.size() > 0)
            {
                foreach (Edge edge in leading_edges)
                {
                    if (edge.start_marker != null)
                    {
                        int L = edge.start_marker.amountOfLeftMargin();
                        mps += L;
                    }
                }  

                foreach (Edge edge in trailing_edges)
                {
                    if (edge.start_marker != null)
                    {
                        int L = edge.start_marker.amountOfLeftMargin();
                        mps += L;
                    }
                } 
            }

            //fpcdata is combined from multiple source runs of mixed whitespace and non-whitespace
            ret.all_words_mps = (int)mps;
            // Both fields get the same total, so the word counts as a single piece that cannot be
            // split for auto width.
            ret.longest_word_mps = (int)mps;

            return ret;
        }



        /// <summary>
        /// Without a stored rendering context there is no resolver, so the answer is false;
        /// otherwise it returns true at the first letter that needs bidi or shaping.
        /// </summary>
        public override bool getRequiresBidiOrShaping()
        {
            if (empty())
                return false;
            if (m_rc == null)
                return false;
            BidiTypeResolver br = m_rc.getBidiTypeResolver();
            foreach (var item in mLetters)
            {
                if (br.getRequiresBidiOrShaping(item.CodePoint))
                    return true;
            }
            return false;
        }



        //Truncate to a maximum length, in practice, discarding the excess
        public override void truncateToLength(int max_length)
        {
            if (empty())
                return;
            int SoFarAdding = 0;
            int Carried = 0;
            foreach (var item in mLetters)
            {
                if (SoFarAdding + item.getWidth() > max_length)
                    break;
                Carried++;
                SoFarAdding += item.getWidth();
            }
            if (mLetters.size() <= Carried)
                return;
            mLetters.truncate(Carried);
            recalculateWidth();
        }



        /// <summary>
        /// Returns null instead of throwing when the list is null or empty.
        /// </summary>
        public FLetter first()
        {
            if (mLetters != null)
                if (!mLetters.empty())
                    return mLetters.first();
            return null;
        }

        /// <summary>
        /// A null list gives the enumerator of a new empty list, so foreach over the word is always
        /// possible.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (mLetters == null)
            {
                ExtendedList<FLetter> el = new ExtendedList<FLetter>();
                return el.GetEnumerator();
            }

            return mLetters.GetEnumerator();
        }

        /// <summary>
        /// Maps the text-transform property onto transform; "none" and any unrecognised value leave
        /// the letters unchanged.
        /// </summary>
        public void applyTextTransform()
        {
            var Transform = get(Ids.TEXT_TRANSFORM);
            string strTransform = Transform.getString(this);
            if ("none".Equals(strTransform))
            {
                return;
            }
            if ("capitalize".Equals(strTransform))
            {
                transform(eTextTransform.capitalize);
                return;
            }
            if ("uppercase".Equals(strTransform))
            {
                transform(eTextTransform.uppercase);
                return;
            }
            if ("lowercase".Equals(strTransform))
            {
                transform(eTextTransform.lowercase);
            }
        }

        /// <summary>
        /// For each mark glyph that has a following letter, the anchor heights of the mark and of
        /// that next letter's base, both for the mark's class, are scaled by /2048 × size × 1000.
        /// DiacriticYAdjust becomes base minus mark: 1024 and 1536 at size 10 give 5000 and 7500,
        /// so the adjustment is +2500.
        /// </summary>
        protected void AdjustDiacriticHeight(ILogicalFont font)
        {
            if (font == null)
                return;
            if (mLetters == null)
                return;
            if (mLetters.empty())
                return;

            // Uses the font-size property when FontSize is not positive.
            float TempFontSize = FontSize > 0 ? FontSize : this.get(Ids.FONT_SIZE).getPts(this);

            for (int i = 0; i < mLetters.size(); i++)
            {
                FLetter L = mLetters[i];
                if (font.isMark(L.GlyphIndex))
                {
                    int i2 = i + 1;
                    if (i2 < mLetters.size())
                    {
                        FLetter L2 = mLetters[i2];
                        int nClass = font.getClassOfMark(L.GlyphIndex);
                        if (nClass != -1)
                        {
                            int nMarkLevel = font.getYAnchorOfMark(L.GlyphIndex);
                            if (nMarkLevel != FontConstants.MARK_NOT_FOUND)
                            {
                                int nBaseLevel = font.getYAnchorOfBase(L2.GlyphIndex, nClass);
                                if (nBaseLevel != FontConstants.MARK_NOT_FOUND)
                                {
                                    nMarkLevel = (int)(nMarkLevel / 2048f * (float)TempFontSize * 1000f);
                                    nBaseLevel = (int)(nBaseLevel / 2048f * (float)TempFontSize * 1000f);
                                    if (nMarkLevel < nBaseLevel)
                                        L.DiacriticYAdjust = nBaseLevel - nMarkLevel;
                                    else
                                        L.DiacriticYAdjust = -(nMarkLevel - nBaseLevel);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For letters not flagged bHarfbuzzIndexIsValid whose font lacks their code point, Arabic
        /// presentation-form marks in U+FE70–U+FE7F are replaced by the matching combining marks
        /// U+064B–U+0652, typed NSM and given zero glyph width. U+FE73, U+FE75 and U+FE77 are left
        /// as they are.
        /// </summary>
        protected void PostShapingFixup(FRenderingContext rc)
        {
            if (empty())
                return;
            int i = 0;
            int max = mLetters.size();
            foreach (FLetter L in mLetters)
            {
                if (L.bHarfbuzzIndexIsValid == false) //these can be synthesised, and would break the logic
                {
                    if (i + 1 < max)
                    {
                        ILogicalFont thisFont = rc.getFont(L.LetterFontHandle);

                        if (thisFont != null)
                        {
                            if (!thisFont.getSupportsCodePoint(L.CodePoint))
                            {
                                switch (L.CodePoint)
                                {
                                    case 0xFE73:
                                    case 0xFE75:
                                    case 0xFE77: //handled in font
                                        //do nothing
                                        break;

                                    case 0xFE70:
                                    case 0xFE71:
                                        L.CodePoint = 0x064B;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE72:
                                        L.CodePoint = 0x064C;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE74:
                                        L.CodePoint = 0x064D;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE76:
                                        L.CodePoint = 0x064E;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE78:
                                    case 0xFE79:
                                        L.CodePoint = 0x064F;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE7A:
                                    case 0xFE7B:
                                        L.CodePoint = 0x0650;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE7C:
                                    case 0xFE7D:
                                        L.CodePoint = 0x0651;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                    case 0xFE7E:
                                    case 0xFE7F:
                                        L.CodePoint = 0x0652;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;

                                    case 0x0621:
                                        L.CodePoint = 0x0621;
                                        L.BidiType = EBidiType.NSM;
                                        L.GlyphWidth = 0;
                                        break;
                                }
                            }
                        }
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// An empty word reports ON.
        /// </summary>
        public EBidiType getBidiTypeOfFirstLetter()
        {
            if (this.empty())
                return EBidiType.ON;
            return first().BidiType;

        }

        /// <summary>
        /// Returns -1 for an empty word, which is never a valid code point.
        /// </summary>
        public int GetCodePointOfFirstLetter()
        {
            if (this.empty())
                return -1;
            return mLetters[0].CodePoint;
        }

        /// <summary>
        /// Adopts the given list by reference; the width is not recalculated.
        /// </summary>
        public void setLetters(ExtendedList<FLetter> c)
        {
            mLetters = c;
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect this word directly.
        /// </summary>
        public ExtendedList<FLetter> getLetters()
        {
            return mLetters;
        }

        /// <summary>
        /// Works like the no-hyphen split, but if a soft hyphen lies among the letters that fit, at
        /// an index above 0, the split moves to just after the last such hyphen. For a, b, soft
        /// hyphen, c, d with four letters fitting, the hyphen at index 2 gives min(3, 4) = 3, so a,
        /// b and the hyphen stay.
        /// </summary>
        public virtual FPCDATA shrinkAndReturnOverflow_SoftHyphenate(FRenderingContext rc,
        int mps, bool forced, HyphenCounts hc)
        {
            FPCDATA overflow = this.getCopyWithSameSourceAndAttributes();
            int meaningful_pixels = mps;
            int carry_to_index = 0;
            int last_recorded_hyphen_position = 0;
            int next_record_hyphen_position = 0;

            if ((mLetters != null) && (!mLetters.empty()))
            {
                foreach (var item in mLetters)
                {
                    int width = item.getWidth();
                    if (meaningful_pixels - width <= 0) //we should not use equal to here
                        break;
                    meaningful_pixels -= width;
                    carry_to_index++;
                    if (item.CodePoint == Unicode.SOFT_HYPHEN)
                    {
                        last_recorded_hyphen_position = next_record_hyphen_position;
                    }
                    next_record_hyphen_position++;
                }

                ExtendedList<FLetter> allletters = mLetters;

                // The Min keeps the split from going past the number of letters that actually fit;
                // a hyphen at index 0 is ignored because 0 also means no hyphen was found.
                if (last_recorded_hyphen_position > 0)
                    carry_to_index = Math.Min(last_recorded_hyphen_position + 1, carry_to_index);

                mLetters = new ExtendedList<FLetter>();
                for (int j = 0; j < carry_to_index; j++)
                {
                    mLetters.push_back(allletters.getAt(j));
                }

                //a soft hyphen ending the first part is made visible
                if (!ExtendedList<FLetter>.empty(mLetters))
                {
                    FLetter fAlmostLast = mLetters.last();
                    if (fAlmostLast.CodePoint == Unicode.SOFT_HYPHEN)
                    {
                        fAlmostLast.suppressed = false;
                        // The soft hyphen that now ends the kept part is made visible, shown as
                        // the configured PrintedSoftHyphen character.
                        fAlmostLast.CodePoint = rc.Settings.PrintedSoftHyphen;
                    }
                }

                allletters.RemoveRange(0, carry_to_index);
                overflow.add_range(allletters);
            }

            overflow.recalculateWidth();
            calculateWidth(rc, null);
            return overflow;
        }

        /// <summary>
        /// Same split rule as the soft-hyphen variant, but both ASCII and soft hyphens count as
        /// break points, and a soft hyphen at the break stays suppressed here.
        /// </summary>
        public virtual FPCDATA shrinkAndReturnOverflow_HardHyphenate(FRenderingContext rc,
        int mps, bool forced, HyphenCounts hc)
        {
            FPCDATA overflow = this.getCopyWithSameSourceAndAttributes();
            int meaningful_pixels = mps;
            int carry_to_index = 0;
            int last_recorded_hyphen_position = 0;
            int next_record_hyphen_position = 0;

            if ((mLetters != null) && (!mLetters.empty()))
            {
                foreach (var item in mLetters)
                {
                    int width = item.getWidth();
                    if (meaningful_pixels - width <= 0) //we should not use equal to here
                        break;
                    meaningful_pixels -= width;
                    carry_to_index++;
                    if ((item.CodePoint == Unicode.ASCII_HYPHEN) || (item.CodePoint == Unicode.SOFT_HYPHEN))
                    {
                        last_recorded_hyphen_position = next_record_hyphen_position;
                    }
                    next_record_hyphen_position++;
                }

                ExtendedList<FLetter> allletters = mLetters;

                if (last_recorded_hyphen_position > 0)
                    carry_to_index = Math.Min(last_recorded_hyphen_position + 1, carry_to_index);

                mLetters = new ExtendedList<FLetter>();
                for (int j = 0; j < carry_to_index; j++)
                {
                    mLetters.push_back(allletters.getAt(j));
                }
                allletters.RemoveRange(0, carry_to_index);
                overflow.add_range(allletters);
            }

            overflow.recalculateWidth();
            calculateWidth(rc, null);
            return overflow;
        }

        /// <summary>
        /// True at the first letter the resolver classes as Arabic but not a numeral; an empty word
        /// gives false.
        /// </summary>
        public bool getIsArabicNotANumeral(BidiTypeResolver btr)
        {
            if (empty())
                return false;
            foreach (var item in mLetters)
            {
                if (btr.getIsArabicNotANumeral(item.CodePoint))
                    return true;
            }
            return false;
        }
    }
}
