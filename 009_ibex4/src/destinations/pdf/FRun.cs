/*
 * Holds a run of letters drawn with one font size and font handle, and writes them into a PDF
 * content stream as the strings and numbers of a text array. establishFont and establishColor set
 * the font and fill colour on a text state. writeAsPDF is then called for each run of a line in
 * turn, with the previous run passed in so the gap between runs becomes an offset on that state;
 * the first run opens the "[" and the last closes it and calls outputKerned. Inside a run,
 * escapeText splits the letters wherever one carries a nonzero adjustment and writes the negated
 * adjustment between the pieces. Decorations are drawn separately by
 * writeUnderlinesAndStrikeThrough.
 */
using System;
using System.Text;
using ibex4.bidi;
using ibex4.collections;
using ibex4.color;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.fonts;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf
{
	/**
	 *  Represents a piece of text that gets sent to the PDF.
	 */

	class FRun : IEnumerateUsedFonts, IHasSubPriority
	{
        /// <summary>
        /// Placement of the run's start. writeUnderlinesAndStrikeThrough translates by it and
        /// GetHasSameFontandFontSizeandYAndHasZeroRotation compares its dy, so it must be set
        /// before either of them runs.
        /// </summary>
        public FTransform TransformToStartOfRun = null;
        public FTransform LocalSpaceTransformToStartOfRun = null;
        /// <summary>
        /// Creation order, taken from the static SequenceSource and returned by getSubPriority.
        /// </summary>
        public int SubPriority = 0;

        /// <summary>
        /// Sentinel handle -1. getFirstFontHandle returns it for a run with no letters, and
        /// getFonts uses it to mean there is no previous font yet.
        /// </summary>
        static protected int FONT_HANDLE_UNASSIGNED = -1;

        /// <summary>
        /// Divisor that turns adjustments and gaps into thousandths of an em. When it is zero,
        /// getAdjustmentThousandsthsOfEM leaves its output untouched and writeAsPDF writes the gap
        /// undivided.
        /// </summary>
        public float CachedFontSize = 0f;
        public int fontHandle = FONT_HANDLE_UNASSIGNED;
        public bool justified = false;
        public bool bIsADiacritic = false;
        public bool bHasXOffset = false;
        /// <summary>
        /// Rebuilt from scratch by each escapeText call and then written by writeAsPDF.
        /// </summary>
        public StringBuilder _text_in_pdf_format = null;
        /// <summary>
        /// Created lazily by push_back; null and empty are treated alike throughout.
        /// </summary>
        ExtendedList<FLetter> m_letters = null;
        public long creating_line_object_number = 0;
        /// <summary>
        /// Start x of the run. writeAsPDF uses it for the first move and for gaps between runs, and
        /// getSubSubPriority returns it.
        /// </summary>
        public int allocation_offset_start_edge = 0;
        /// <summary>
        /// Negated to give the y of the first text move, and passed as the baseline when
        /// decorations are drawn.
        /// </summary>
        public int ascender = 0;
        /// <summary>
        /// Width of the run. A following run measures its gap from this run's start edge plus this
        /// width, and decoration lines span this width.
        /// </summary>
        public int RunAllocationIPD = 0;
        public int RunAllocationBPD = 0; // not currently used
        /// <summary>
        /// Each string is matched exactly against "underline", "overline" or "line-through"; any
        /// other value draws nothing.
        /// </summary>
        public string decoration_underline = null;
        public string decoration_overline = null;
        public string decoration_linethrough = null;
        public string uid = null;
        public int baseline_shift = 0;
		public FOColour color = null;
		public static FOColour BLACK = ColorFactory.make("black");

		/// <summary>
		/// Shared by all runs; each constructor takes the next value.
		/// </summary>
		static int SequenceSource = 1;

        public bool source_was_root = false;

		/// <summary>
		/// Index names 0 and 1, matching the before and after slots of the array passed to
		/// getAdjustmentThousandsthsOfEM.
		/// </summary>
		public const int BEFORE = 0;
		public const int AFTER = 1;

		public FRun(float fs,
			int font_handle,
			long the_creating_line_object_number )
		{
			CachedFontSize = fs;
			fontHandle = font_handle;
			_text_in_pdf_format = null;
			// Wraps before the increment could overflow. The run that takes int.MaxValue - 1
			// leaves int.MaxValue behind, so the next run gets 0 and numbering carries on from 1.
			if (SequenceSource >= int.MaxValue)
			{
				SequenceSource = 0;
			}
			SubPriority = SequenceSource++;
			creating_line_object_number = the_creating_line_object_number;
		}

		public void push_back( FLetter letter )
		{
            if (m_letters == null)
            {
                m_letters = new ExtendedList<FLetter>();
            }
			m_letters.push_back( letter );
		}

        public bool getHasThisFont( int font_handle )
        {
            return fontHandle == font_handle;
        }

        public void setAllocationStartEdge(int offset_start_edge)
        {
            allocation_offset_start_edge = offset_start_edge;
        }

        public void setOffsets(int word_allocation_offset_start_edge,
            int word_ascender)
        {
            allocation_offset_start_edge = word_allocation_offset_start_edge;
            ascender = word_ascender;
        }

        public ExtendedList<object> convertStringToLetters(FRenderingContext rc, string text, int font_handle)
        {
            return convertStringToLetters(rc, new StringBuilder(text), font_handle);
        }

        /// <summary>
        /// Returns a new list and leaves this run's own letters unchanged. Each UTF-16 char becomes
        /// one letter tagged with its bidi type and the given font handle, so a surrogate pair
        /// yields two letters. Null text yields an empty list.
        /// </summary>
        public ExtendedList<object> convertStringToLetters(FRenderingContext rc, StringBuilder text, int font_handle)
        {
            ExtendedList<object> content = new ExtendedList<object>();

            if (text != null)
            {
                BidiTypeResolver bidiTypeResolver = rc.getBidiTypeResolver();
                for (int j = 0; j < text.Length; j++)
                {
                    int cp = text[j];
                    EBidiType bidi_type = bidiTypeResolver.getType(cp);
                    FLetter letter = new FLetter(cp, bidi_type);
                    letter.LetterFontHandle = font_handle;
                    content.push_back(letter);
                }
            }

            return content;
        }

        /// <summary>
        /// Decides from the first letter's font only. The answer chooses both the escaping and the
        /// string delimiters for the whole run, and it is false when there are no letters or no
        /// physical font.
        /// </summary>
        private bool getUsesUnicodeFont(FRenderingContext rc)
        {
            if(ExtendedList<FLetter>.empty(m_letters))
            {
                return false;
            }

            FLetter first_letter = m_letters.first();
            if (first_letter == null)
            {
                return false;
            }

            rc.getFont(first_letter.LetterFontHandle);

            IPhysicalFont font = rc.getPhysicalFontFromLogicalFont(rc, first_letter.LetterFontHandle);
            if (font == null)
            {
                return false;
            }

            if (font is IUnicodeFont)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// escapeText calls this once per piece. The Unicode test runs again each time, but it
		/// depends only on the first letter, so every piece of a run uses the same form.
		/// </summary>
		public StringBuilder escapeTextInPlace( FRenderingContext rc, ExtendedList<object> source_letters)
		{
			if (getUsesUnicodeFont(rc))
			{
				return escapeTextInPlaceUnicode(rc, source_letters);
			}
			else
			{
				return escapeTextInPlaceNonUnicode(source_letters);
			}
		}

        public StringBuilder escapeTextInPlaceUnicode(FRenderingContext rc, ExtendedList<object> source_letters)
        {
            StringBuilder destination_string = new StringBuilder();
            IPhysicalFont physical_font = null;
            int current_font_handle = 0;
            for (int j = 0; j < source_letters.size(); j++)
            {
                FLetter letter = (FLetter )source_letters.getAt(j);
                if (letter != null)
                {
                    // The font is looked up again only when the handle differs from the previous
                    // letter's; the null check forces a lookup on the first letter.
                    if ((physical_font == null) || (current_font_handle != letter.LetterFontHandle))
                    {
                        ILogicalFont font = rc.getFont(letter.LetterFontHandle);
                        physical_font = rc.getPhysicalFontFromLogicalFont(rc, font);
                        current_font_handle = letter.LetterFontHandle;
                    }

                    // Letters whose physical font is not an IUnicodeFont are left out. Each kept
                    // letter is translated to the font's code and expanded to text by
                    // CharUtils.expandcharCode, ready to sit inside <...>.
                    if ((physical_font != null) && (physical_font is IUnicodeFont))
                    {
                        int cp = (( IUnicodeFont )physical_font).translate(letter);
                        destination_string.Append(CharUtils.expandcharCode(cp));
                    }
                }
            }

            return destination_string;
        }
    

        /// <summary>
        /// Builds the body of a (...) literal string. Letters above 127 become a backslash and
        /// their octal code, so 'é' (233) gives \351. Parentheses and backslashes are escaped, so
        /// a(b gives a\(b. All other letters are copied as they are.
        /// </summary>
        public StringBuilder escapeTextInPlaceNonUnicode( ExtendedList<object> source_letters)
        {
            StringBuilder destination_string = new StringBuilder();
            for (int j = 0; j < source_letters.size(); j++)
            {
                FLetter letter = (FLetter )source_letters.getAt( j );
                char ch = (char )letter.CodePoint;
                if (ch > 127)
                {
                    // This is a hack to get around: http://www.bugzilla.org/show_bug.cgi?id=64406
                    // which means I should be using an Arial font with Wingdings chars (or whatever)
                    // rather than using the same font as the existing text.
                    string octal = Convert.ToString(ch, 8);
                    destination_string.Append('\\').Append(octal);
                }
                else if ((ch == '(') || (ch == ')') || (ch == '\\'))
                {
                    destination_string.Append('\\').Append(ch);
                }
                else
                {
                    destination_string.Append(ch);
                }
            }
            return destination_string;
        }

        /// <summary>
        /// Fills _text_in_pdf_format with this run's share of the array. Take font size 10, letters
        /// A B C, and a total adjustment of 2500 on B, which is 250 after division: a non-Unicode
        /// run that is both first and last yields "[(A) -250(BC)]".
        /// </summary>
        private void escapeText(FRenderingContext rc,
			bool is_first,
			bool is_last,
			bool is_unicode_font)
		{
			_text_in_pdf_format = new StringBuilder();

			if (is_first)
			{
				_text_in_pdf_format.Append( "[" );
			}

            if (! ExtendedList<FLetter>.empty( m_letters))
			{
				ExtendedList<object> temp = new ExtendedList<object>();

				// First - build up a list of characters into a new list

				int [] ba_result = {0,0};
				int before_adjustment = 0;
				int after_adjustment = 0;
				int translations = 0;
				foreach (FLetter iv in m_letters)
				{
					this.getAdjustmentThousandsthsOfEM(
						iv,ba_result);
					// The previous letter's after value is carried into this letter's before
					// value.
					before_adjustment = ba_result[0] + after_adjustment;
					after_adjustment = ba_result[1];

					// A nonzero before value first closes the pending piece, then writes the
					// adjustment negated. In a PDF text array a positive number moves the next
					// glyph back, so a positive adjustment adds space.
					if (before_adjustment != 0)
					{
						if (! temp.empty())
						{
							StringBuilder temp2 = escapeTextInPlace( rc, temp);
							_text_in_pdf_format.Append(
								getStartDelimiter( is_unicode_font)).Append(
								temp2).Append(
								getEndDelimiter( is_unicode_font));
							temp.clear();
						}
						int running_adjust = before_adjustment;
						// Splits large adjustments into steps of at most 32000, so 70000 writes
						// -32000 -32000 -6000. Negative adjustments are written as a single
						// number.
						while (running_adjust > 32000)
						{
							_text_in_pdf_format.Append(" -32000");
							running_adjust -= 32000;
						}
						_text_in_pdf_format.Append(" ")
							.Append(-running_adjust);
						translations++;
					}

					// The letter starts or extends the next piece, after any adjustment written
					// for it.
					temp.push_back(iv);
				}

				// Flushes the last piece; without this, the letters after the final adjustment
				// would be lost.
				if (! temp.empty())
				{
				    StringBuilder temp2 = escapeTextInPlace( rc, temp);

					_text_in_pdf_format.Append(
						getStartDelimiter( is_unicode_font)).Append(
						temp2).Append(
						getEndDelimiter( is_unicode_font));
				}
			}

			if (is_last)
			{
				_text_in_pdf_format.Append( "]" );
			}
		}
		 

		/// <summary>
		/// Get the left (0) or right (1) adjustment, not the actual letter kerning, from the letter.
		/// If zero for both, don't kern anything
		/// </summary>
		public void getAdjustmentThousandsthsOfEM( FLetter letter, int[] beforeAfter)
		{
			// Divides the letter's total adjustment by the font size and truncates, so 6100 at
			// size 12 gives 508. Only slot 0 is written. A null letter or a zero font size leaves
			// the array as it was.
			if (letter == null || CachedFontSize == 0)
			{
				return;
			}

			int iva = letter.getTotalAdjustment();

		    beforeAfter[0] = (int)(iva/CachedFontSize);
		}

        /// <summary>
        /// Secondary and tertiary keys exposed through IHasSubPriority: creation order first, then
        /// the start edge.
        /// </summary>
        public int getSubPriority()
        {
            return this.SubPriority;
        }

        public int getSubSubPriority()
        {
            return this.allocation_offset_start_edge;
        }

		public ILogicalFont getLogicalFont( FRenderingContext rc)
		{
			ILogicalFont font = rc.getFont( this.fontHandle);
			return font;
		}

        /// <summary>
        /// Unicode fonts get hex strings in &lt;&gt;, other fonts get literal strings in (). The
        /// delimiters must agree with the escaping that escapeTextInPlace chooses.
        /// </summary>
        public string getStartDelimiter( bool is_unicode_font)
        {
            if (is_unicode_font)
            {
                return "<";
            }
            return "(";
        }

        public string getEndDelimiter( bool is_unicode_font)
        {
            if (is_unicode_font)
            {
                return ">";
            }
            return ")";
        }

        public bool isEmpty()
        {
            return ((m_letters == null) || (m_letters.size() == 0));
        }

		/// <summary>
		/// A run with no letters, whether null or empty, counts as whitespace, and non-breaking
		/// spaces count as whitespace too.
		/// </summary>
		public bool ContainsOnlyWhitespace()
		{
		    if (this.m_letters == null)
		    {
		        return true;
            }

            foreach (FLetter let in this.m_letters)
		    {
                if (! (let.getIsWhiteSpace() || let.getIsNonBreakingSpace()))
                {
                    return false;
                }
		    }
		    return true;
		}

		/// <summary>
		/// Adds each logical font the letters use, with the font as both key and value so repeats
		/// collapse. A lookup is made only when a letter's handle differs from the previous
		/// letter's.
		/// </summary>
		public virtual void getFonts( FRenderingContext rc, ExtendedMap<object,object> putHere)
		{
		    if (ExtendedList<FLetter>.empty(m_letters))
			{
				return;
			}

		    int last_handle = FONT_HANDLE_UNASSIGNED;

            foreach (FLetter iv in m_letters)
			{
				if (FONT_HANDLE_UNASSIGNED == last_handle || last_handle != iv.LetterFontHandle)
				{
					last_handle = iv.LetterFontHandle;
					ILogicalFontRO font = rc.getFont( iv.LetterFontHandle);
					if (font != null)
					{
						putHere[font] = font;
					}
				}
			}
		}

		/// <summary>
		/// Uses the first letter's handle rather than the fontHandle field. It sets the physical
		/// font and the cached size on the text state, and returns whether the logical font is a
		/// BoldFontShim, the same flag it passes to setFont.
		/// </summary>
		public bool establishFont(FRenderingContext rc, FTextState pts)
		{
			ILogicalFont lf = rc.getFont( this.getFirstFontHandle());
			IPhysicalFont pf = rc.getPhysicalFontFromLogicalFont(rc, lf);

			bool is_bold = (lf != null) && (lf is BoldFontShim);

			pts.setFont( rc, pf, this.CachedFontSize, is_bold);

			return is_bold;

		}

		/// <summary>
		/// Same as the overload above, but with the handle supplied by the caller.
		/// </summary>
		public bool establishFont(FRenderingContext rc, FTextState pts, int fontHandle)
		{
			ILogicalFont lf = rc.getFont(fontHandle);
			IPhysicalFont pf = rc.getPhysicalFontFromLogicalFont(rc, lf);

			bool is_bold = (lf != null) && (lf is BoldFontShim);

			pts.setFont(rc, pf, this.CachedFontSize, is_bold);

			return is_bold;

		}

        /// <summary>
        /// Sets the fill colour only for a colour that is non-null and not transparent, and reports
        /// whether it did; otherwise the text state keeps its previous colour.
        /// </summary>
        public bool establishColor(FRenderingContext rc, FTextState pts)
        {
            bool ret = false;

			if ((this.color != null) && (! this.color.getIsTransparent()))
            {
                pts.setNonStrokingColor(rc, this.color);
                ret = true;
            }

            return ret;
        }

        public FOColour getColor()
        {
            return this.color;
        }

        public bool writeAsPDF(FRenderingContext rc,
			FTextState pts, bool is_first, bool isLast, FRun prevWord)
		{
		    return writeAsPDF(rc, pts, is_first, isLast, prevWord, false);
		}

        /// <summary>
        /// Returns true when a positioning step, either a text move or a gap offset, was written. A
        /// run with no letters writes nothing.
        /// </summary>
        public bool writeAsPDF(FRenderingContext rc,
			FTextState pts, bool is_first, bool isLast, FRun prevWord, bool inverted)
        {
            bool move_done = false;

            bool is_unicode_font = getUsesUnicodeFont(rc);

            if (is_first && isLast && ExtendedList<FLetter>.empty( m_letters))
            {
                return move_done;
            }

            if (! ExtendedList<FLetter>.empty( m_letters))
            {
                FLetter first = m_letters.first();

                // A negative adjustment on the first letter is clamped to zero for the starting
                // move.
                int start_kerning = Math.Max(0, first.getTotalAdjustment());

                // Coordinates are scaled by 0.001: a start edge of 36000 with no kerning and an
                // ascender of 9000 moves to (36, -9).
                if (is_first)
                {
                    // OK, just move to the start, and add any start kerning into the x value
                    pts.textMoveTo(rc, (allocation_offset_start_edge + start_kerning) * 0.001f,
                        (float) (-ascender * 0.001f), inverted);
                    move_done = true;
                }
                else if (prevWord != null)
                {
                    // OK, so this is not the first word
                    float end_of_last_word =
                        (prevWord.allocation_offset_start_edge +
                         prevWord.RunAllocationIPD);
                    // The gap is measured from the end of the previous run and converted to
                    // thousandths of an em. A previous start of 10000 with width 20000 ends at
                    // 30000, so a start of 33000 at size 12 gives 250. When this is not the first
                    // run and there is no previous run, no positioning is written.
                    float offset = allocation_offset_start_edge - end_of_last_word;
                    if ((this.CachedFontSize != 0) && ((offset != 0)))
                    {
                        offset = offset/this.CachedFontSize;
                    }

                    // Gaps beyond plus or minus 32000 are written in 32000 steps, and the
                    // remainder follows.
                    if (offset > 0f)
                    {
                        while (offset > 32000)
                        {
                            pts.offsetBetweenWords(rc, 32000f);
                            offset -= 32000;
                        }
                    }
                    else if (offset < 0f)
                    {
                        while (offset < -32000)
                        {
                            pts.offsetBetweenWords(rc, -32000f);
                            offset += 32000;
                        }
                    }

                    pts.offsetBetweenWords(rc, offset);

                    move_done = true;
                }

                escapeText(rc, is_first, isLast, is_unicode_font);

                rc.write(_text_in_pdf_format);
                // Only the last run finishes the array, calling outputKerned after its closing
                // bracket.
                if (isLast)
                {
                    pts.outputKerned(rc);
                }
            }

            return move_done;
        }

		public virtual int getFirstFontHandle()
		{
			if (ExtendedList<FLetter>.empty(m_letters))
			{
			    return FONT_HANDLE_UNASSIGNED;
			}
			return m_letters.first().LetterFontHandle;
		}

        /// <summary>
        /// True only when both runs share the start edge, transform dy, creating line object, font
        /// size, font handle, baseline shift and colour (two null colours count as equal), the
        /// other run is neither a diacritic nor x-offset, and this run is not justified. Once the
        /// start edges match, both TransformToStartOfRun values must be non-null.
        /// </summary>
        public bool GetHasSameFontandFontSizeandYAndHasZeroRotation(FRun other)
        {
            if (null == other)
                return false;

            if (other.allocation_offset_start_edge
                != this.allocation_offset_start_edge)
                return false;

            if (other.TransformToStartOfRun.dy
                != this.TransformToStartOfRun.dy)
                return false;

            if (other.creating_line_object_number
                != creating_line_object_number)
                return false;

            if (other.bIsADiacritic)
                return false;

            if (other.bHasXOffset)
                return false;

            if (other.CachedFontSize != this.CachedFontSize)
                return false;

            if (other.fontHandle != this.fontHandle)
                return false;

            if (other.baseline_shift != this.baseline_shift)
                return false;

            if (this.color != null ||
                other.color != null)
            {
                if (this.color == null)
                    return false;

                if (other.color == null)
                    return false;

                if (!this.color.Equals(other.color))
                    return false;
            }

            if (justified)
                return false;

            return true;
        }

		/// <summary>
		/// Draws the decorations named by the three decoration strings, each across the run's width
		/// from its start edge. The drawing happens inside a saved graphics state, so the
		/// translation to TransformToStartOfRun does not carry over to later output.
		/// </summary>
		public void writeUnderlinesAndStrikeThrough(
			FRenderingContext rc,
			FTextState pts)
		{
		    bool underline = false;
		    bool strike_through = false;
		    bool overline = false;

            if ("underline".Equals(this.decoration_underline))
            {
                underline = true;
            }

            if ("overline" == this.decoration_overline)
            {
                overline = true;
            }

            if ("line-through".Equals(this.decoration_linethrough))
            {
                strike_through = true;
            }

            if (! (underline || overline || strike_through))
            {
                return;
            }

			// Thicknesses and offsets start from fixed defaults and are replaced by the logical
			// font's metrics, scaled by the font size, when the font supplies them.
			int ut = 0;
			int uo = 0;
			int ot = 0;
			int oo = 0;
			int st = 0;
			int so = 0;

			ILogicalFont lf = rc.getFont(getFirstFontHandle());

			if (underline)
			{
                // Source of default values for underlines and strikethrough
                // http://www.adobe.com/devnet/font/pdfs/5176.CFF.pdf (Table 17 et al)
                // http://www.microsoft.com/typography/otspec/post.htm
				ut =200;

				if (lf != null)
				{
				    float tt = lf.getUnderlineThickness();
                    if (tt > 0)
                    {
                        // We got the thickness from the font_object;
                        ut = (int)(tt * this.CachedFontSize);
                    }
				}

                // Underlines are drawn between 0 and -95 by default
                // Original draw them between 500 and 400 which looks wrong
                // (text only 500 thousandths high so underline outside)
				uo =1200;

				if (lf != null)
                {
                    // The font's underline offset is negated and scaled, so an offset of -100 at
                    // size 12 gives 1200.
                    uo = (int) (-lf.getUnderlineOffset() * this.CachedFontSize);
                }
			}

			if (overline)
			{
                // Source of default values for underlines and strikethrough
                // http://www.adobe.com/devnet/font/pdfs/5176.CFF.pdf (Table 17 et al)
                // http://www.microsoft.com/typography/otspec/post.htm
				ot =200;

				if (lf != null)
				{
				    float tt = lf.getOverlineOffset();
                    if (tt > 0)
                    {
                        ot = (int)(tt * this.CachedFontSize);
                    }
				}

				oo = 0;

				if (lf != null)
                {
                    // When the font is known, the overline offset is the font size times -1000,
                    // for example -12000 at size 12.
                    oo = (int) (this.CachedFontSize * -1000);
                }
			}

			if (strike_through)
			{
                // Source of default values for underlines and strikethrough
                // http://www.adobe.com/devnet/font/pdfs/5176.CFF.pdf (Table 17 et al)
                // http://www.microsoft.com/typography/otspec/post.htm
				strike_through = true;

				st =100;
				// The default strikeout offset is 35% of the size in thousandths, so 3500 at size
				// 10. Both the thickness and the offset come from the font only when the font's
				// strikeout thickness is positive.
				so = (int)(this.CachedFontSize * 1000 * 0.35);

				if (lf != null)
				{
					float tt = lf.getStrikeoutThickness();
					if (tt > 0)
					{
						// We got the thickness from the font_object;
  					    st =(int)(tt * this.CachedFontSize);
						so = (int)(lf.getStrikeoutOffset() * this.CachedFontSize);
					}
				}
			}

			bool do_something = underline || strike_through || overline;

			if (
				do_something
			    && (m_letters != null) && m_letters.size() > 0)
			{
                // Save state to ensure clip is restored
                pts.pushGraphicsState( rc);
                pts.translate( rc, this.TransformToStartOfRun);

                int start_kerning = m_letters.first().getTotalAdjustment();

                // Strike-through, underline and overline are drawn in that order, each in the
                // run's colour with the ascender as the baseline.
                if (strike_through)
                {
                    FOColour c = this.color;
                    int baseline = this.ascender;
                    pts.handleStrikethrough(rc, baseline,
                        allocation_offset_start_edge,
                        CachedFontSize,
                        so,
                        RunAllocationIPD,
                        st,
                        c);
                }

                if (underline)
                {
                    FOColour c = this.color;
                    int baseline = this.ascender;
                    pts.handleUnderline(rc, baseline,
                        allocation_offset_start_edge,
                        uo,
                        RunAllocationIPD,
                        ut,
                        c);
                }

                if (overline)
                {
                    FOColour c = this.color;
                    int baseline = this.ascender;
                    pts.handleOverline(rc, baseline,
                        allocation_offset_start_edge,
                        oo,
                        RunAllocationIPD,
                        ot,
                        c);
                }

                pts.popGraphicsState( rc);
			}
		}
		 

		/// <summary>
		/// Local-space start point matching the first text move: x is the start edge and y is minus
		/// the ascender.
		/// </summary>
		public int getLocalSpaceStartOffset()
		{
			return this.allocation_offset_start_edge;
		}

		public int getLocalSpaceBeforeOffset()
		{
			return 0 - this.ascender;
		}

		public string getUid()
		{
			return uid;
		}

		public bool getSourceWasRoot()
		{
			return source_was_root;
		}
	}
}
