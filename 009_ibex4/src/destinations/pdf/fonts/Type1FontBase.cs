using ibex4.interfaces;

namespace ibex4.destinations.pdf.fonts
{
	/// <summary>
	/// Base of the simple Type 1 font dictionaries: the standard fonts, known only by name, and
	/// embedded Type 1 files.
	/// </summary>
	internal abstract class Type1FontBase : PDFFont
	{
		protected Type1FontBase(ILogicalFont logical)
			: base(logical)
		{
		}
	}
}
