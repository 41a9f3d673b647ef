using System;
using ibex4.bidi;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.utils.helpers;
using ibex4.collections;
using ibex4.logical;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.writers;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	// Constructed with a synthetic anglicised '\n' when the white-space character is encountered.
	internal class PCDATA_LineBreak : WordBase, IPDFWritable
	{
		public PCDATA_LineBreak( FRenderingContext rc, float fontSize, FLogicalPage page) : base(rc, fontSize, page){}
		public PCDATA_LineBreak( FRenderingContext rc) : base(rc) { }
		public override bool getShouldCreateTextObject(FRenderingContext rc)
		{
			return false;
		}
		public override IPDFWriter getWriter()
		{
			return WriterFactory.wordWriter;
		}
	    public override bool getNaturalLanguageBreaksKeepWithNext() {
			return false;
		}
		public override bool getNaturalLanguageBreaksKeepWithPrev() {
			return false;
		}
	}
	/// <summary>
	/// Shows the current page number; its text is set when page content is updated.
	/// </summary>
	internal class FOPageNumber : FOBaseForNumbering
	{
		internal FOPageNumber( FRenderingContext rc) : base(rc)
		{
			this.setHasDynamicContent(true);
		}
        public override string getDescriptionForErrorMessages()
        {
			return "page-number";
        }
    }
	/// <summary>
	/// Shows the build-independent version text instead of a page number, so it does not depend on
	/// the page.
	/// </summary>
	internal class IbexVersion : FOPageNumber
	{
		internal IbexVersion(FRenderingContext rc) : base(rc)
		{
			this.setHasDynamicContent(true);
		}
		public override string getDescriptionForErrorMessages()
		{
			return "version";
		}
        public override void UpdateDynamicContent(FRenderingContext rc)
        {
			this.setTextFromNumber(ibex4.versioning.XVersion.GetBuildIndependentVersion());

		}
    }
	internal abstract class FOBaseForNumbering : FPCDATA, AnObjectNeedingNumberFormats
	{
		public FOBaseForNumbering(FRenderingContext rc) : base(rc)
		{
			this.setHasDynamicContent(true);
		}
		public FOBaseForNumbering( FRenderingContext rc, float fontSize, FLogicalPage page) : base(rc, fontSize, page)
		{
			this.setHasDynamicContent(true);
		}
		public override bool getIsWhitespace()
		{
			return false;
		}
		protected void setTextFromNumber(FRenderingContext rc, FLogicalPageNum number)
		{
			this.setTextFromNumber(rc, number.Value);
		}
		protected void setTextFromNumber(FRenderingContext rc, int number)
		{
			// Precedence for format: the node's own value, then the containing page sequence, then
			// the default "1".
			String format = "1";
			if (this.GetHasPropertyNotInherited(Ids.FORMAT))
			{
				format = this.@get(Ids.FORMAT).getString(this);
			}
			else
			{
				FOPageSequence page_sequence = this.getContainingPageSequence();
				if (page_sequence != null)
					format = page_sequence.@get(Ids.FORMAT).getString(page_sequence);
			}
			String formatted = IntHelper.FormatNumberMaybeRoman(rc, format, number);
			this.setTextFromNumber(formatted);
		}
		public void resolve(FRenderingContext rc, FLogicalPageNum logicalPageNumber){
			this.setTextFromNumber(rc, logicalPageNumber);
			// Once resolved to a given page, later updates of dynamic content no longer change the
			// text.
			this.setHasDynamicContent(false);
		}
		public override void UpdateDynamicContent(FRenderingContext rc)
		{
			FLogicalPage page = this.getContainingPage();
			// When the node is not yet on a page, the previous text is kept.
			if(page!=null)
			{
				this.setTextFromNumber(rc, page.getPageNumberLogical());
			}
		}
		protected void setTextFromNumber(string number)
		{
			if (number == null)
			{
				return;
			}
			// One resolver is shared by all characters so their bidi types are assigned as one
			// run.
			BidiTypeResolver bidiTypeResolver = new BidiTypeResolver();
			// create _word
			this.ClearLetters();
			for (int i = 0; i < StringHelper.length(number); i++)
			{
				this.appendCharacter(number[i], bidiTypeResolver); 
			}
		}
	    public override bool getNaturalLanguageBreaksKeepWithNext() {
			return false;
		}
		public override bool getNaturalLanguageBreaksKeepWithPrev() {
			return false;
		}
	}
	// .doc section 4.12.3 Closing a Formatting Object Area, early bird heads up:
	// ------------------------------
	// In wrapping text into lines, most formatting objects impose boundaries; 
	// the content of one formatting object must not end up on the same line as 
	// the content of an adjacent formatting object in the flow, unless one of 
	// the two is formatted as a space. In other words, a line break character 
	// at the end of the content of an fo:block whose producer is an 
	// fo:inline-container is obscured by the line break character 
	// at the end of the content of the fo:inline-container itself: 
	// only one line is output.If the fo:block's producer were an empty span, 
	// the line break in the text of the span would be honoured, 
	// but since there is no such text, no line is output (at least not 
	// on behalf of this fo:block).
	// ------------------------------
	// and see .doc section 4.12.4 Breaking a Line: line feed and carriage return
internal class PCDATA_WordBreak : PCDATA_WordBreakBase, IExtractable
	{
		/// <summary>
		/// The number of collapsed spaces; the width grows in proportion to it.
		/// </summary>
		public int space_count = 1;
		private TriState _needsToBeWritten;
		public PCDATA_WordBreak(FRenderingContext rc, float _fs, FLogicalPage page) : base(rc, _fs, page)
		{
		}
		
		public PCDATA_WordBreak(FRenderingContext rc) : base(rc)
		{
		}
        public override bool getShouldCreateTextObject(FRenderingContext rc)
        {
			// The text-decoration check is cached; the font and PDF/UA checks below are repeated
			// on each call unless the cache is already true.
			if (this._needsToBeWritten == TriState.not_yet_evaluated)
			{
				string text_decoration = this.@get(Ids.TEXT_DECORATION_UNDERLINE).getString(this);
				if ("underline".Equals(text_decoration))
				{
					this._needsToBeWritten = TriState.tru;
				}
				else
				{
					text_decoration = this.@get(Ids.TEXT_DECORATION_OVERLINE).getString(this); 
					if ("overline".Equals(text_decoration))
					{
						this._needsToBeWritten = TriState.tru;
					}
					else
					{
						text_decoration = this.@get(Ids.TEXT_DECORATION_LINE_THROUGH).getString(this);
						if ("line-through".Equals(text_decoration))
						{
							this._needsToBeWritten = TriState.tru;
						}
						else
						{
							this._needsToBeWritten = TriState.flse;
						}
					}
				}
			}
			if (this._needsToBeWritten != TriState.tru)
			{
				// A space in a symbol font is written out, since it may carry a visible glyph.
				if (rc != null)
				{
					ILogicalFont font = rc.getFont(this.Fonts.MainFontHandle);
					if (font != null)
					{
						if (font.getIsSymbol())
						{
							this._needsToBeWritten = TriState.tru;
						}
					}
				}
				if (rc != null && rc.CreatingPDFUA()) // See 3.7.3 of the PDF/UA Standard.
				{ 
					// The PDF/UA result is returned without being cached, so it can change with
					// the settings.
					if (rc.Settings.PDFUA_OutputSpacesToPDF) 
					{
						return true;
					}
				}
			}
			if (this._needsToBeWritten == TriState.tru)
			{
				return true;
			}
			return false;
		}
		public override int recalculateWidth()
		{
			base.recalculateWidth();
			// For example, a single space 250 mps wide with space_count 3 gives 750.
			this.allocation_ipd *= this.space_count;
			return this.allocation_ipd;
		}

		public override bool getNaturalLanguageBreaksKeepWithNext()
		{
			return false;
		}
		public override bool getNaturalLanguageBreaksKeepWithPrev()
		{
			return false;
		}
	}
	/// <summary>
	/// Zero-width characters are never written and never contribute any text to extraction.
	/// </summary>
	internal class PCDATA_ZeroWidthElement: PCDATA_WordBreak
	{
		public PCDATA_ZeroWidthElement(FRenderingContext rc) : base(rc) { }
		public override int recalculateWidth()
		{
			this.allocation_ipd = 0;
			return this.allocation_ipd;
		}
		public override bool getShouldCreateTextObject(FRenderingContext rc)
		{
			return false;
		}
		public override string extractTextFromChildElements()
		{
			return "";
		}
	}
	internal class PCDATA_WordJoiner : PCDATA_ZeroWidthElement
	{
		public PCDATA_WordJoiner(FRenderingContext rc) : base(rc) { }
		/// <summary>
		/// Unlike a zero-width space, a word joiner is not whitespace, so it does not give a break
		/// opportunity.
		/// </summary>
		public override bool getIsWhitespace() { return false; }
	}
	internal class PCDATA_ZeroWidthSpace : PCDATA_ZeroWidthElement
	{
		public PCDATA_ZeroWidthSpace(FRenderingContext rc) : base(rc) { }
	}
	internal class PCDATA_BidiControlCode : PCDATA_ZeroWidthElement
	{
		public PCDATA_BidiControlCode(FRenderingContext rc) : base(rc) { }
		/// <summary>
		/// Forces bidi processing on the line even when it has no other right-to-left text.
		/// </summary>
		public override bool getRequiresBidiOrShaping()
		{
			return true;
		}
		public override bool getIsWhitespace() 
		{
			return false; 
		}
	}
}
