namespace ibex4.constants
{
	/// <summary>
	/// Border styles of XSL-FO/CSS; Styles.translate maps the words to them.
	/// </summary>
	internal enum EBorderStyle
	{
		None, Hidden, DOTTED, DASHED, SOLID, DOUBLE, GROOVE, RIDGE, INSET, OUTSET
	}
}
