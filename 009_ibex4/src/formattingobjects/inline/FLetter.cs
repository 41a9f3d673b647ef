/*
 * Records one character as it passes through text layout: its code point and bidi type, its glyph,
 * font, size and stretch, and the integer adjustments from kerning, letter spacing, compression,
 * alignment and shaping that move it away from its natural glyph width. getWidth and
 * getTotalAdjustment sum those adjustments. The predicates classify the code point for whitespace,
 * non-breaking and line-wrapping decisions. Letters can be duplicated with the copy constructor or
 * with Clone, and the two carry over different fields.
 */
using ibex4.constants;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.svg.nodes;

namespace ibex4.formattingobjects.inline
{
	internal class FLetter : System.ICloneable
	{
		public int GlyphIndex;
		public int DiacriticYAdjust;
		public bool bHarfbuzzDiacriticYAdjustApplies;
		public int CodePoint;
		public int GlyphWidth;
		public int Kerning;
		public int letterspacing;
		public int compression;
		public int Alignment;
        public float stretch = 1;
        public EBidiType BidiType;
		public int LetterFontHandle;
		public bool bHarfbuzzIndexIsValid;
        public bool bHarfbuzzAdvanceApplies;
        public int HarfbuzzAdvance;
        public int HarfbuzzXOffset;
        public bool HarfbuzzXOffsetApplies;
        public int HarfbuzzXCumulative;
        public bool bHarfbuzzKerningApplies;
        public float FontSize;
		public bool notdef;
		public bool suppressed;
		public FInlineLevelNode OriginalWord;
		public TSpanNode original_tspan;

        public FLetter()
        {
        }

        public FLetter(int inc_code_point, EBidiType inc_bidi_type)
		{
			this.CodePoint = inc_code_point;
			this.BidiType = inc_bidi_type;
		}
		
		//copy Constructor
		public FLetter(FLetter other)
		{
			// Copies every value field but not OriginalWord or original_tspan, which stay null in
			// the copy; Clone keeps those references.
			this.GlyphIndex = other.GlyphIndex;
			this.CodePoint = other.CodePoint;
			this.GlyphWidth = other.GlyphWidth;
			this.Kerning = other.Kerning;
			this.DiacriticYAdjust = other.DiacriticYAdjust;
            this.bHarfbuzzDiacriticYAdjustApplies = other.bHarfbuzzDiacriticYAdjustApplies;
            this.bHarfbuzzAdvanceApplies = other.bHarfbuzzAdvanceApplies;
            this.HarfbuzzAdvance = other.HarfbuzzAdvance;
            this.HarfbuzzXOffset = other.HarfbuzzXOffset;
            this.HarfbuzzXOffsetApplies = other.HarfbuzzXOffsetApplies;
            this.HarfbuzzXCumulative = other.HarfbuzzXCumulative;
            this.bHarfbuzzIndexIsValid = other.bHarfbuzzIndexIsValid;
            this.bHarfbuzzKerningApplies = other.bHarfbuzzKerningApplies;
			this.letterspacing = other.letterspacing;
			this.compression = other.compression;
			this.Alignment = other.Alignment;
			this.BidiType = other.BidiType;
			this.LetterFontHandle = other.LetterFontHandle;
			this.FontSize = other.FontSize;
			this.stretch = other.stretch;
			this.notdef = other.notdef;
			this.suppressed = other.suppressed;
		}

		public object Clone()
		{
			// MemberwiseClone copies every field, so OriginalWord and original_tspan end up shared
			// with the source instead of duplicated.
			return (FLetter)this.MemberwiseClone();
		}

        public int getWidth()
		{
			// Natural glyph width plus all four adjustments, e.g. GlyphWidth 600, Kerning -20,
			// letterspacing 10, compression 0 and Alignment 5 give 595; getTotalAdjustment returns
			// the same sum without the glyph width, here -5.
			return GlyphWidth + Kerning + letterspacing + compression + Alignment;
		}

		public int getTotalAdjustment()
		{
			return Kerning + letterspacing + compression + Alignment;
		}

		public bool getIsWhiteSpace()
		{
			// Both an ordinary space (32) and a zero-width space (8203) count as whitespace; the
			// non-breaking space (160) does not, and is tested separately below.
			return CodePoint == 32 || CodePoint == 8203;
		}

		public bool getIsNonBreakingSpace()
		{
			return CodePoint == 160;
		}

        public void transform(eTextTransform effect)
        {

            // Only uppercase and lowercase change the code point; any other transform value leaves
            // it as it is.
            if (eTextTransform.uppercase == effect)
            {
                CodePoint = ibex4.utils.helpers.StringHelper.getUppercaseCharacter(CodePoint);
            }
            else if (eTextTransform.lowercase == effect)
            {
                CodePoint = ibex4.utils.helpers.StringHelper.getLowercaseCharacter(CodePoint);
            }
            
        }

        public int getUnicodeSurrogatedCodePoint()
		{
			return CodePoint;
		}

		public bool get_is_korean()
		{
			// Returns true when the code point lies in any of the inclusive ranges below, checked
			// in turn; e.g. 44032 matches the first test, while 65 matches none and falls through
			// to false.
			if ((CodePoint >= 44032 & CodePoint <= 55215))
			{
				return true;
			}
			if ((CodePoint >= 19968 & CodePoint <= 40959))
			{
				return true;
			}
			if ((CodePoint >= 13312 & CodePoint <= 19903))
			{
				return true;
			}
			if ((CodePoint >= 131072 & CodePoint <= 173791))
			{
				return true;
			}
			if ((CodePoint >= 173824 & CodePoint <= 177983))
			{
				return true;
			}
			if ((CodePoint >= 178240 & CodePoint <= 178207))
			{
				return true;
			}
			if ((CodePoint >= 63744 & CodePoint <= 64255))
			{
				return true;
			}
			if ((CodePoint >= 11904 & CodePoint <= 12031))
			{
				return true;
			}
			if ((CodePoint >= 12288 & CodePoint <= 12351))
			{
				return true;
			}
			if ((CodePoint >= 12736 & CodePoint <= 12783))
			{
				return true;
			}
			if ((CodePoint >= 12272 & CodePoint <= 12287))
			{
				return true;
			}
			return false;
		}
	}
}
