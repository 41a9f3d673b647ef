/*
 * Holds the characters of an SVG tspan in two forms, a text buffer and a list of FLetter objects,
 * along with a measured length and an insertion point that layout code stores here. The whitespace
 * methods edit the buffer and pass a running space flag, so collapsing can continue across
 * neighbouring spans. ShapeOneWord rebuilds the letter list from glyphs returned by the shaping
 * wrapper when the span's font is a composite font. It then runs PostShapingFixup and
 * AdjustDiacriticHeight on the new letters. Unless the shaper reports failure, it finally rewrites
 * the buffer from the letter list so both forms agree.
 */
using ibex4.bidi;
using ibex4.constants;
using ibex4.fonts;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.properties;
using ibex4.utils.helpers;
using System;
using System.Text;

namespace ibex4.svg.nodes
{
    internal class TSpanNode : FSvgNode
    {
        /// <summary>
        /// Text of the span. removeConsecutiveSpaces may swap in a new builder, and ShapeOneWord
        /// refills it from letters.
        /// </summary>
        private StringBuilder m_buffer = new StringBuilder();
        /// <summary>
        /// Per-character letters used by shaping. empty() and the whitespace methods look only at
        /// m_buffer, so the two forms can differ until ShapeOneWord rewrites the buffer.
        /// </summary>
        public ExtendedList<FLetter> letters = new ExtendedList<FLetter>();
        /// <summary>
        /// Length stored by layout through setCalculatedLengthMps; nothing in this class computes
        /// it.
        /// </summary>
        private float _length_mps = 0;
        private SvgPoint m_insertion_point;
        public NumericProperty forced_length;

        /// <summary>
        /// Returns true as soon as BidiTypeResolver reports any buffer character as needing bidi
        /// handling or shaping; otherwise the base class decides.
        /// </summary>
        public override bool NeedCharacterShaping()
        {
            BidiTypeResolver bidi = new BidiTypeResolver();
            String byte_str = m_buffer.ToString();
            for (int i = 0; i < byte_str.Length; i++)
            {
                char
                    c = byte_str[i];

                if (bidi.getRequiresBidiOrShaping(c))
                {
                    return true;
                }
            }

            return base.NeedCharacterShaping();
        }

        /// <summary>
        /// Copies only the insertion point. The clone starts with an empty buffer, no letters, a
        /// length of 0 and no forced_length.
        /// </summary>
        public TSpanNode Clone()
        {
            TSpanNode rc = new TSpanNode();
            rc.m_insertion_point = this.m_insertion_point;
            rc._length_mps = 0;
            return rc;
        }

        /// <summary>
        /// Emptiness is judged on the buffer, so when the buffer is empty the letters are never
        /// examined, even if the list holds entries.
        /// </summary>
        public bool getIsArabicNotANumeral(BidiTypeResolver btr)
        {
            if (empty())
            {
                return false;
            }

            foreach (FLetter fl in letters)
            {
                if (btr.getIsArabicNotANumeral(fl.CodePoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null buffer counts the same as a zero-length one.
        /// </summary>
        public bool empty()
        {
            return (m_buffer == null) || (m_buffer.Length == 0);
        }

        public void setCalculatedLengthMps(float arg)
        {
            this._length_mps = arg;
        }

        public float getCalculatedLengthMps()
        {
            return this._length_mps;
        }

        public void setCalculatedInsertionPoint(float text_insert_point_x, float text_insert_point_y)
        {
            m_insertion_point = new SvgPoint(text_insert_point_x, text_insert_point_y);
        }

        public SvgPoint getInsertionPoint()
        {
            return m_insertion_point;
        }

        public void append(string str)
        {
            m_buffer.Append(str);
        }

        public string getBuffer()
        {
            return m_buffer.ToString();
        }

        /// <summary>
        /// Strips whitespace from the front one character at a time. Returns false as soon as a
        /// non-space character is reached, and true when the buffer ends up empty, including when
        /// it was empty to begin with. For example, "  ab" becomes "ab" and returns false, while "
        /// " becomes "" and returns true.
        /// </summary>
        public bool removeLeadingSpaces()
        {
            while (m_buffer != null && m_buffer.Length > 0)
            {
                if (CharHelper.IsWhiteSpace(m_buffer[0]))
                {
                    m_buffer.Remove(0, 1);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collapses each run of whitespace to its first character and drops a leading run entirely
        /// when previous_was_space is already true. It returns the flag for the next span to use.
        /// Example: with previous_was_space true, " a  b " becomes "a b " and true is returned. An
        /// empty buffer is left alone and the incoming flag is passed straight through.
        /// </summary>
        public bool removeConsecutiveSpaces(bool previous_was_space)
        {
            if (empty())
            {
                return previous_was_space;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < m_buffer.Length; i++)
            {
                char c = m_buffer[i];
                if (CharHelper.IsWhiteSpace(c))
                {
                    if (!previous_was_space)
                    {
                        sb.Append(c);
                        previous_was_space = true;
                    }

                    continue;
                }

                previous_was_space = false;
                sb.Append(c);
            }

            // The new builder replaces the old one instead of being copied into it.
            m_buffer = sb;

            return previous_was_space;
        }

        public override string getTypeName()
        {
            return "tspan";
        }

        /// <summary>
        /// Takes only the handle from the renderer's combined font handle and size lookup for this
        /// span.
        /// </summary>
        private int getFirstFontHandle(FRenderingContext rc)
        {
            return FSvgRenderer.getFontHandleAndFontSize(rc, this).font_handle;
        }

        /*
         * shapes a word that is already laid out.
         */
        public void ShapeOneWord(FRenderingContext rc, int bidi_start_embedding_level, string writing_mode)
        {
            //now get the actual font
            int tspan_font_handle = getFirstFontHandle(rc);
            // The font is resolved through the rendering context. A null result is only logged;
            // shaping is then skipped below, but the buffer is still rewritten from letters.
            ILogicalFont tspan_font = rc.getFont(tspan_font_handle);

            // this should not happen
            if (tspan_font == null)
            {
                Logger.getLogger().warning("no font found shaping word");
            }

            // Snapshot of the letters, taken because the shaping path clears letters before
            // refilling it from glyphs.
            var letters_copy = new ExtendedList<FLetter>();
            letters_copy.add_range(letters);

            BidiTypeResolver btr = rc.getBidiTypeResolver();

            try
            {
                // only do shaping for composite fonts
                if (tspan_font != null && tspan_font is FLogicalCompositeFont)
                {
                    // Only a composite font reaches here, and its Windows name is what the shaper
                    // is given.
                    String font_name = tspan_font.getWindowsName();
                    System.Collections.ArrayList alGlyph = new System.Collections.ArrayList();

                    try
                    {
                        ShapingWrapper shaper = rc.getShapingWrapper();
                        // Each letter's code point is narrowed to a single char, so the string
                        // holds one char per letter in list order.
                        char[] char_arr = new char[letters_copy.size()];
                        FLetter[] letter_arr = new FLetter[letters_copy.size()];
                        int letter_index = 0;

                        foreach (FLetter fl in letters_copy)
                        {
                            char_arr[letter_index] = (char)fl.CodePoint;
                            letter_arr[letter_index] = fl;
                            letter_index++;
                        }

                        StringBuilder sb_char = new StringBuilder(new String(char_arr, 0, char_arr.Length));
                        // sbReverse receives the characters last to first, and this reversed
                        // string is what goes to the shaper; for letters a, b, c it holds c, b, a.
                        StringBuilder sbReverse = new StringBuilder();

                        for (int z = sb_char.Length - 1; z >= 0; z--)
                            sbReverse.Append(sb_char[z]);

                        // Only the writing mode "rl-tb" selects right-to-left; every other value,
                        // including null, shapes left-to-right.
                        BaseEmbeddingLevel real_value = BaseEmbeddingLevel.LEFT_TO_RIGHT;
                        if ("rl-tb".Equals(writing_mode))
                        {
                            real_value = BaseEmbeddingLevel.RIGHT_TO_LEFT;
                        }

                        // returns arraylist of integers that are glyph indexes in the font file. return true if we shaped.
                        if (!shaper.Shape(real_value, font_name, sbReverse, alGlyph))
                        {
                            // On failure the method returns before the buffer rewrite at the end,
                            // leaving letters and m_buffer as they were.
                            Logger.getLogger().info("Shaping failed");
                            return;
                        }

                        // From here the old letters are replaced by one new letter per glyph. Each
                        // new letter takes its code point from the composite font's glyph lookup
                        // and its bidi type from the resolver. If an exception is thrown part-way,
                        // the inner handler logs it and the buffer is still rebuilt from the
                        // letters added so far.
                        letters.clear();
                        FLogicalCompositeFont fcf = (FLogicalCompositeFont)tspan_font;
                        letter_index = 0;

                        foreach (Object o in alGlyph)
                        {
                            int glyph_index = Convert.ToInt32(o, ByteHelper.NZFormat);
                            // The lookup result is cast to ushort, so only its low 16 bits become
                            // the code point.
                            int new_codePoint = (ushort)fcf.getGlyphForIndex(glyph_index, true);
                            FLetter fl = new FLetter(new_codePoint, btr.getType(new_codePoint));
                            fl.GlyphIndex = glyph_index;
                            fl.Alignment = 0;
                            fl.original_tspan = this;
                            letters.push_back(fl);
                            letter_index++;
                        }

                        // Both passes work on the freshly built letters. PostShapingFixup may
                        // change code points, bidi types and widths, while AdjustDiacriticHeight
                        // only sets DiacriticYAdjust.
                        PostShapingFixup(rc);

                        AdjustDiacriticHeight(rc, tspan_font);
                    }
                    catch (Exception e)
                    {
                        Logger.getLogger().warning(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.getLogger().warning("exception in shaping " + e.Message, e);
            }

            // copy from buffer
            m_buffer.Clear();
            // The buffer is refilled from letters whether or not shaping ran, so for a
            // non-composite font it becomes the existing letters' code points cast to char.
            foreach (FLetter fl in letters)
            {
                FLetter fl2 = fl;
                m_buffer.Append((Char)fl2.CodePoint);
            }
        }

        /// <summary>
        /// Rewrites letters whose own font cannot display their code point. The last letter is
        /// never examined because of the letter_index + 1 bound, and letters whose font handle
        /// resolves to no font are left alone. The early return checks m_buffer, which at this
        /// point still holds the text from before shaping.
        /// </summary>
        protected void PostShapingFixup(FRenderingContext rc)
        {
            if (empty())
            {
                return;
            }

            int letters_length = letters.Count;

            for (int letter_index = 0; letter_index < letters_length; letter_index++)
            {
                FLetter fl = letters[letter_index];
                if (letter_index + 1 < letters_length)
                {
                    ILogicalFont l_font = rc.getFont(fl.LetterFontHandle);
                    if (l_font != null)
                    {
                        if (!l_font.getSupportsCodePoint(fl.CodePoint))
                        {
                            // fixup arabic codePoints() that are not supported in the current font.
                            switch (fl.CodePoint)
                            {
                                // Following the case comments, isolated and medial presentation
                                // forms of marks are mapped to their combining counterparts, set
                                // to NSM and given zero width; for example, 0xFE72 becomes 0x064c.
                                // The three cases here and any code point not listed are left
                                // unchanged.
                                case 0xFE73: // tail_fragment
                                    continue;
                                case 0xFE75:
                                    continue;
                                case 0xFE77: // fatha_medial_form
                                    continue;
                                case 0xFE70: // fathatan_isolated_form
                                case 0xFE71: // tatweel_with_fathatan_above
                                    fl.CodePoint = 0x064b;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE72: // dammatan_isolated_form
                                    fl.CodePoint = 0x064c;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE74: // kasratan_isolated_form
                                    fl.CodePoint = 0x064d;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE76: // fatha_isolated_form
                                    fl.CodePoint = 0x064e;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE78: // damma_isolated_form
                                case 0xFE79: // damma_medial_form
                                    fl.CodePoint = 0x064f;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE7A: // kasra_isolated_form
                                case 0xFE7B: // kasra_medial_form
                                    fl.CodePoint = 0x0650;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE7C: // shadda_isolated_form
                                case 0xFE7D: // shadda_medial_form
                                    fl.CodePoint = 0x0651;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                case 0xFE7E: // sukun_isolated_form
                                case 0xFE7F: // sukun_medial_form
                                    fl.CodePoint = 0x0652;
                                    fl.BidiType = EBidiType.NSM;
                                    fl.GlyphWidth = 0;
                                    continue;
                                // Hamza breaks out of the switch to the shared assignment below,
                                // which keeps 0x0621 but sets NSM and zero width.
                                case 0x0621: // arabic_letter_hamza
                                    break;
                                default:
                                    continue;
                            }

                            fl.CodePoint = 0x0621; // u0621  is arabic_letter_hamza
                            fl.BidiType = EBidiType.NSM;
                            fl.GlyphWidth = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each mark glyph that has a following letter, shifts the mark vertically so its
        /// anchor lines up with the base anchor of the next letter. Non-mark letters, a mark in
        /// last place, and a mark or base with no anchor in the font are skipped.
        /// </summary>
        protected void AdjustDiacriticHeight(FRenderingContext rc, ILogicalFont font)
        {
            if (font == null)
            {
                return;
            }

            if (letters == null)
            {
                return;
            }

            if (letters.empty())
            {
                return;
            }

            float fontSizePts = FSvgRenderer.getFontHandleAndFontSize(rc, this).font_size_pts;

            for (int i = 0; i < letters.size(); i++)
            {
                FLetter this_letter = letters[i];
                // we treat fl as a diacritic and fl_next as a letter. We use the anchor points to adjust the diacritic height.
                if (font.isMark(this_letter.GlyphIndex))
                {
                    int init_next_offset = 1;
                    int parser_next_offset = init_next_offset;
                    int next = i + parser_next_offset;
                    if (next < 0 || next >= letters.size())
                    {
                        continue;
                    }

                    FLetter fl_next = letters[next];
                    int letters_class = font.getClassOfMark(this_letter.CodePoint);
                    int letters_glyph_class = font.getClassOfMark(this_letter.GlyphIndex);
                    int glyph_class = font.getClassOfMark(this_letter.GlyphIndex);
                    // A class of -1 means the font gives no mark class for this glyph, so no base
                    // anchor can be looked up.
                    if (glyph_class == -1)
                    {
                        continue;
                    }

                    // Anchors come back in font units and are converted as units / 2048 × size in
                    // points × 1000. At 12 pt, a mark anchor of 1024 becomes 6000 and a base
                    // anchor of 1536 becomes 9000.
                    int mark_y = font.getYAnchorOfMark(this_letter.GlyphIndex);
                    if (mark_y == FontConstants.MARK_NOT_FOUND)
                    {
                        continue;
                    }

                    // convert it to millipoints, assuming unitsPerEm=2048.
                    mark_y = (int)((mark_y / 2048f) * fontSizePts * 1000f);
                    int base_y = font.getYAnchorOfBase(fl_next.GlyphIndex, glyph_class);
                    if (base_y == FontConstants.MARK_NOT_FOUND)
                    {
                        continue;
                    }

                    base_y = (int)((base_y / 2048f) * fontSizePts * 1000f);
                    // Both branches store base_y - mark_y, so with the numbers above
                    // DiacriticYAdjust is 3000, and a mark anchored above its base gets a negative
                    // value.
                    if (mark_y < base_y)
                    {
                        this_letter.DiacriticYAdjust = (base_y - mark_y);
                        continue;
                    }

                    this_letter.DiacriticYAdjust = -(mark_y - base_y);
                }
            }
        }
    }
}
