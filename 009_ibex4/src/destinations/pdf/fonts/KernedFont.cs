/*
 * Abstract PDF font base that only passes the logical font on to PDFFont.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;

namespace ibex4.destinations.pdf.fonts
{
	internal abstract class KernedFont: PDFFont
	{
		public KernedFont(LogicalFont logical):base(logical)
		{
			
		}
			
	}
}
