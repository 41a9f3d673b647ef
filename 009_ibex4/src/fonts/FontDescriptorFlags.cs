namespace ibex4.fonts;

/// <summary>
/// http://partners.adobe.com/public/developer/en/pdf/PDFReference.pdf (pdf 1.7) Section 5.7.1
/// </summary>
class FontDescriptorFlags
{
	/// <summary>
	///     FixedPitch
	/// </summary>
	public static readonly int FLAGS_FIXEDWIDTH = 1;

	/// <summary>
	///     serif
	/// </summary>
	public static readonly int FLAGS_SERIF = 2;

	/// <summary>
	///     symbolic font
	/// </summary>
	public static readonly int FLAGS_SYMBOLIC = 4;

	/// <summary>
	///     script font, uses a different range to nonsymbolic LATIN
	/// </summary>
	public static readonly int FLAGS_SCRIPT = 8;

	/// <summary>
	///     latin upperecase glyphs are all roman, (i.e. do not differ from smallcase characters)
	/// </summary>
	public static readonly int FLAGS_ABOBEROMAN = 32;

	/// <summary>
	///     italics
	/// </summary>
	public static readonly int FLAGS_ITALIC = 64;

	/// <summary>
	///     CSS text-transform: capitalize
	/// </summary>
	public static readonly int FLAGS_ALLCAPS = 1 << 17;

	/// <summary>
	///     CSS text-transform: capitalize, smallcase characters->glyphs are upper-case glyphs but 10% smaller
	/// </summary>
	public static readonly int FLAGS_SMALLCAPS = 1 << 18;

	/// <summary>
	/// Like the other flags this value is a single power of two, so it sets one bit when
	/// OR-ed into a flags word.
	/// </summary>
	public static readonly int FLAGS_FORCEBOLDATSMALLSIZES = 1 << 18;
}
