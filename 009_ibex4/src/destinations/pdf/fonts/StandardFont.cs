/*
 * PDF font for a standard Type 1 font; the base font name is copied from the logical font at
 * construction and returned unchanged.
 */
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts
{
	internal class StandardFont : Type1FontBase
	{
		private string _baseFont;

		public StandardFont(ibex4.fonts.generated.LogicalStandardFont logical)
            : base(logical)
		{
			_baseFont = logical.getBaseFont();
		}
		
		public override string getBaseFont()
		{
			return _baseFont;
		}
	}
}
