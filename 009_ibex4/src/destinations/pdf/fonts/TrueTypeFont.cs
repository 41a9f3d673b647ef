/*
 * Abstract TrueType PDF font that marks itself /Subtype /TrueType, owns its own font descriptor
 * and records the /BaseFont name.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts
{
	internal abstract class TrueTypeFont: KernedFont
	{
		private string baseFont;
		private FontDescriptor _descriptor = new FontDescriptor();

		public FontDescriptor getDescriptor()
		{
			return _descriptor;
		}

		protected TrueTypeFont(LogicalFont logical):base(logical)
		{
			addEntry(Names.SUBTYPE, Names.TRUETYPE);
		}

		/// <summary>
		/// Caches the name so getBaseFont can return it; the name is null until this method is
		/// called.
		/// </summary>
		public virtual void setBaseFont(FRenderingContext rc, string s)
		{	
			addEntry( Names.NAME_BASEFONT, new ibex4.destinations.pdf.primitives.Name(s) );
			baseFont = s;
		}

		public override string getBaseFont()
		{
			return baseFont;
		}

		public void setEncoding(ibex4.destinations.pdf.primitives.Name s)
		{
			addEntry(Names.ENCODING, s);
		}
	}
}
